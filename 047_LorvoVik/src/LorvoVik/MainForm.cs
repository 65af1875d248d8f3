/*
 * Shows every studio and its products as a two-level tree in the grid, keeps each row's Studio or
 * Product object in Row.UserData, and drives checks, updates, readme viewing and archive downloads
 * from the menus. MainForm_Load builds the grid with UpdateGrid and subscribes to the engine's
 * Updater and Checker callbacks, which switch to the UI thread and repaint the affected rows.
 * Every update action passes through CheckInstalled, then CheckDependencies where it applies, then
 * CheckLicensed and ConfirmUpdate before UpdateEngine.UpdateProducts runs. Menu captions and
 * enabled states are rebuilt by UpdateMenus each time a menu opens. The current filter decides row
 * visibility, and the splitter state decides whether the log panel shows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;

using C1.Win.C1FlexGrid;

using LorvoVik.Options;

namespace LorvoVik
{
	public partial class MainForm : BaseForm
	{
		#region ** constanst
		/// <summary>
		/// Fallback style name. GetStudioStyle uses it when the grid has no style named "cs" plus
		/// the studio prefix, and UpdateStudioRow uses it for a row with no UserData.
		/// </summary>
		const string c_DefStudioCellStyleName = "csStudioDefault";

		// mystery: we still may resize the panels even to the height less than stored here
		const int c_splitPanelMinHeight = 160;
		#endregion

		#region ** object model
		// virtual columns (indices of real columns) used to track the selection
		private static class GridCols
		{
			/// <summary>
			/// Real column indices in fgMain. They are also the keys of s_tooltips. Product is
			/// column 1, which the designer sets as the tree column, so the studio and product
			/// indentation appears in that column.
			/// </summary>
			public const int Product = 1;
			public const int InstalledVersion = 2;
			public const int License = 3;
			public const int AvailableVersion = 4;
			public const int AvailableLicensedVersion = 5;
		}

		/// <summary>
		/// Declared inside MainForm, so within this class the name Func&lt;int, int, bool&gt; in
		/// FindText binds to this nested delegate rather than to System.Func.
		/// </summary>
		public delegate TResult Func<in T1, in T2, out TResult>(T1 arg1, T2 arg2);

		/// <summary>
		/// Wraps fgMain. It is used only to save and restore the column layout in the resolution
		/// params.
		/// </summary>
		private FlexGridManager _gm;
		/// <summary>
		/// MainForm_Load creates the button and the separator and inserts them at the front of the
		/// status strip. Updater_Callback shows them while an action is in progress and hides them
		/// when a result arrives.
		/// </summary>
		private ToolStripButton _btnStop;
		private ToolStripSeparator _separator;

		/// <summary>
		/// Splitter position remembered while the log is hidden. HideLog writes it, ShowLog reads
		/// it back, and LoadFormResolutionParams seeds it when the log starts out hidden.
		/// </summary>
		private int _splitterDistance;

		/// <summary>
		/// Captions placed next to the find box and the filter combo. The filter label is enabled
		/// together with the combo in UpdateGrid.
		/// </summary>
		private ToolStripLabel _filterLabel;
		private ToolStripLabel _textFindLabel;
		private ProductFilterBase _currentFilter = ProductFilterAll.Singleton; // prevent NRE on filtering in this form's ctor

		/// <summary>
		/// Header tooltips keyed by column index. fgMain_MouseMove shows them only over the fixed
		/// header row.
		/// </summary>
		private static Dictionary<int, string> s_tooltips = new Dictionary<int, string>
		{
			 { GridCols.Product, Strings.MainForm.ColTtProduct }
			,{ GridCols.InstalledVersion, Strings.MainForm.ColTtInstalledVersion }
			,{ GridCols.License, Strings.MainForm.ColTtLicense }
			,{ GridCols.AvailableVersion, Strings.MainForm.ColTtAvailableVersion }
			,{ GridCols.AvailableLicensedVersion, Strings.MainForm.ColTtAvailableLicensedVersion }
		};

		/// <summary>
		/// Names given to the extra readme menu items. An item's position in this list plus one is
		/// the readme index it opens. The static item is not in the list, so it maps to -1 + 1 = 0.
		/// With five keys, a product shows at most six readme items.
		/// </summary>
		private static readonly List<string> s_dynReadmeKeys = new List<string>
		{
			 "_dynReadme1_"
			,"_dynReadme2_"
			,"_dynReadme3_"
			,"_dynReadme4_"
			,"_dynReadme5_" // max supported
		};
		#endregion

		#region ** initialize-ctor-load
		/// <summary>
		/// Loads the options before the first instance is built, so the constructor, UpdateGrid and
		/// the menu handlers can read ProgramOptions.Instance.
		/// </summary>
		static MainForm()
		{
			ProgramOptions.Load();
		}

		public MainForm()
		{
			InitializeComponent();
			C1.C1Preview.Localization.StringsManager.LocalizeControl(typeof(Strings), this, typeof(MainForm));

			Text = Strings.ElveRaLongName;
			// Setting panel minimum sizes throws when they conflict with the container's current
			// size. The empty catch keeps the designer values in that case.
			try
			{
				splitContainer1.Panel1MinSize = c_splitPanelMinHeight;
				splitContainer1.Panel2MinSize = c_splitPanelMinHeight;
			}
			catch {}
			_textFindLabel = new ToolStripLabel(Strings.MainForm.TextFindLabel); _textFindLabel.Alignment = ToolStripItemAlignment.Right;
			_textFindLabel.ToolTipText = tstbTextFind.ToolTipText; // not inserted to menu so far, share
			// Right-aligned items are laid out from the right edge in collection order. Inserting
			// the label after the box therefore places it visually to the left of the box, as its
			// caption.
			msMain.Items.Insert(msMain.Items.IndexOf(tstbTextFind) + 1, _textFindLabel);
			// Enter in the find box searches forward from the current selection.
			tstbTextFind.KeyDown += new KeyEventHandler(tstbTextFind_KeyDown);
			
			_filterLabel = new ToolStripLabel(Strings.MainForm.FilterLabel); _filterLabel.Alignment = ToolStripItemAlignment.Right;
			_filterLabel.ToolTipText = tscbFilter.ToolTipText; // not inserted to menu so far, share
			msMain.Items.Insert(msMain.Items.IndexOf(tscbFilter) + 1, _filterLabel);
			tscbFilter.SelectedIndexChanged += new EventHandler(tscbFilter_SelectedIndexChanged);

			// strings: generating constants on demand, may be shortened
			fgMain[0, GridCols.Product] = Strings.MainForm.ColHdrProduct;
			// Row 0 is the fixed header row. Each caption goes to the column that GridCols names.
			fgMain[0, GridCols.InstalledVersion] = Strings.MainForm.ColHdrInstalledVersion;
			fgMain[0, GridCols.License] = Strings.MainForm.ColHdrLicense;
			fgMain[0, GridCols.AvailableVersion] = Strings.MainForm.ColHdrAvailableVersion;
			fgMain[0, GridCols.AvailableLicensedVersion] = Strings.MainForm.ColHdrAvailableLicensedVersion;

			// Needs the grid's columns to exist already, so it is created after
			// InitializeComponent and the header setup.
			_gm = new FlexGridManager(fgMain);

			// Each selection change rewrites the status text; see fgMain_AfterSelChange.
			fgMain.AfterSelChange += new RangeEventHandler(fgMain_AfterSelChange);

			UpdateFont();
		}

		/// <summary>
		/// Only a plain Enter is handled. Handled and SuppressKeyPress keep the key from also
		/// reaching the text box, so no beep or other Enter processing follows.
		/// </summary>
		void tstbTextFind_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData == Keys.Enter)
			{
				e.Handled = true;
				e.SuppressKeyPress = true;
				FindText(tstbTextFind.Text, false);
			}
		}

		// select next found cell (search from current position means from next cell after selection if exists)
		void FindText(string text, bool fromTop)
		{
			// A single Contains condition, which the scan below applies to each cell value in
			// turn.
			ConditionFilter pat = new ConditionFilter();
			pat.Condition1.Operator = ConditionOperator.Contains;
			pat.Condition1.Parameter = text;

			// The search starts one row after the first selected data row, or at the first data
			// row. Example: with one fixed row and the first selected row at index 5, the scan
			// starts at row 6. With fromTop set, it always starts at row 1.
			int rowFrom = -1; // pick selection first
			List<Row> selection = GetSelection();
			if (!fromTop && selection != null && selection.Count > 0)
			{
				rowFrom = selection[0].Index + 1;
			}
			if (rowFrom == -1)
			{
				rowFrom = fgMain.Rows.Fixed;
			}

			// Scans rows rowFrom2..rowTo. Rows hidden by the filter are skipped, and each
			// non-fixed column is tested. The first matching cell is selected and the scan stops.
			Func<int, int, bool> findAndSelect = (rowFrom2, rowTo) =>
			{
				for (int r = rowFrom2; r < fgMain.Rows.Count && r <= rowTo; r++)
				{
					if (fgMain.Rows[r].Visible)
					{
						for (int c = fgMain.Cols.Fixed; c < fgMain.Cols.Count; c++)
						{
							if (pat.Apply(fgMain[r, c]))
							{
								fgMain.Select(r, c);
								Row row = fgMain.Rows[r];
								// When the matching row is not a node and its node is collapsed,
								// the node is expanded so the selected row can be seen.
								if (!row.IsNode && row.Node != null && !row.Node.Expanded)
								{
									row.Node.Expanded = true;
								}
								return true;
							}
						}
					}
				}
				return false;
			};

			// The first pass goes to the end of the grid. If it finds nothing, the second pass
			// wraps to the top and ends at rowFrom. Example: with 10 rows and a start at row 6,
			// the passes cover 6..9 and then 1..6.
			bool res = findAndSelect(rowFrom, fgMain.Rows.Count - 1);
			if (!res)
			{
				res = findAndSelect(fgMain.Rows.Fixed, rowFrom);
			}
			if (!res)
			{
				// Only the status text changes. The previous selection stays as it was.
				tsslMain.Text = Strings.MainForm.TextFindFailed;
			}
		}

		// called after settign current filter or after filtering the grid content, e.g. on grid reload and on info update
		private void ApplyCurrentFilter()
		{
			// With a match-all filter, the predicate skips Match entirely. FilterProducts returns
			// how many product rows remain visible, and the message below appears when that count
			// is zero.
			bool matchAll = _currentFilter.IsMatchAll;
			int visibleProducts = FilterProducts((Row row) =>
			{
				return matchAll || _currentFilter.Match(row.UserData as Product);
			});
			if (visibleProducts == 0)
			{
				MessageForm.Show(this, MessageForm.Caption.Message, Strings.MainForm.NoProductsMatchFilter,
					MessageBoxButtons.OK, MessageBoxIcon.Information, StringsEtc.MessageKey.WarnNoProductsMatchFilter);
			}
		}

		/// <summary>
		/// SelectedItem is null when the combo has no selection. The filter then falls back to the
		/// match-all singleton, so _currentFilter is never null after this handler.
		/// </summary>
		private void tscbFilter_SelectedIndexChanged(object sender, EventArgs e)
		{
			_currentFilter = tscbFilter.SelectedItem as ProductFilterBase;
			if (_currentFilter == null)
			{
				_currentFilter = ProductFilterAll.Singleton;
			}
			ApplyCurrentFilter();

			string filterName = _currentFilter.GetMenuName();
			// The filter's menu name is put into the Check All and Update All captions. Replace
			// collapses a double space, for example one left where the format's placeholder gets
			// an empty name.
			tsmiUpdateAll.Text = string.Format(Strings.MainForm.MenuUpdateSomeFmt, filterName).Replace("  ", " ");
			tsmiUpdateAll.ToolTipText = string.Format(Strings.MainForm.MenuUpdateSomeTipFmt, filterName).Replace("  ", " ");
			tsmiCheckAll.Text = string.Format(Strings.MainForm.MenuCheckSomeFmt, filterName).Replace("  ", " ");
			tsmiCheckAll.ToolTipText = string.Format(Strings.MainForm.MenuCheckSomeTipFmt, filterName).Replace("  ", " ");

			// preserve selection if any and visible, otherwise select the first found row (select all has no effect)
			bool isSelNotVisible = false;
			// Finds out whether any selected row became hidden. An empty selection is treated the
			// same way.
			if (fgMain.Rows.Selected != null && fgMain.Rows.Selected.Count > 0)
			{
				foreach (Row r in fgMain.Rows.Selected)
				{
					if (!r.Visible)
					{ 
						isSelNotVisible = true;
						break;
					}
				}
			}
			else
			{
				isSelNotVisible = true;
			}
			// Moves the cursor to column 1 of the first data row, so the menus and status text
			// have a row to work with.
			if (isSelNotVisible)
			{
				fgMain.Select(fgMain.Rows.Fixed, 1);
			}

			// Stored in the options, which MainForm_FormClosed saves. UpdateGrid later restores
			// the filter by Equals.
			ProgramOptions.Instance.LastProductFilter = _currentFilter;
		}

		private void UpdateFont()
		{
			GridHelper.UpdateGridFont(fgMain);
			updateLogCtl.UpdateFont();
		}

		// returns count of visible products
		int FilterProducts(Predicate<Row> matchProductRow)
		{
			// Walks the rows in grid order. A Studio row opens a group, and each product row's
			// visibility comes from the predicate. When the next Studio row or the end is reached,
			// the previous studio row is shown only if its group has a visible product. Example:
			// studio A with p1 hidden and p2 shown, then studio B with p3 hidden, leaves A shown
			// and B hidden, and the method returns 1. Rows with neither a Product nor a Studio,
			// such as the header, are skipped without closing a group.
			int visibleProducts = 0;

			Row currStudioRow = null;
			int visibleInStudio = 0;

			// Closes the current group and starts a new one. Passing null closes the last group
			// only.
			Action<Row> showOrHideCurrentStudio = (Row row) =>
			{
				if (currStudioRow != null)
				{
					currStudioRow.Visible = visibleInStudio > 0;
				}
				currStudioRow = row;
				visibleInStudio = 0;
			};

			foreach (Row row in fgMain.Rows)
			{
				Product product = row.UserData as Product;
				if (product == null)
				{
					if (row.UserData is Studio)
					{
						// now it's time to show or hide the previous studio row
						showOrHideCurrentStudio(row);
					}
					continue;
				}
				// A hidden row that stayed selected would still be counted by GetSelection, so it
				// is deselected here.
				row.Visible = matchProductRow(row);
				if (row.Visible)
				{
					visibleInStudio++;
					visibleProducts++;
				}
				else if (row.Selected)
				{
					// if view[product] is not visible after applying the new condition, unselect it
					row.Selected = false;
				}
			}

			// show or hide the last studio, if any
			showOrHideCurrentStudio(null);

			return visibleProducts;
		}

		/// <summary>
		/// base.OnLoad raises Load, and MainForm_Load can end in Program.Exit. If the form has been
		/// disposed by then, the layout work below is skipped.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (this.IsDisposed)
			{
				return;
			}

			// The grid is sized to the full client width before AutoSizeRow fits the header row's
			// height to its captions.
			fgMain.Width = this.ClientSize.Width;
			fgMain.AutoSizeRow(0);

			// The log starts hidden. The splitter position held before hiding is kept in
			// _splitterDistance for ShowLog.
			HideLog();
		}

		/// <summary>
		/// Runs before the focused control processes the keys, so these shortcuts work from the
		/// grid and from the text boxes. Returning true consumes the key. Alt+Enter passes
		/// GetSelectedProduct, which is null unless exactly one product row is selected.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == (Keys.Alt | Keys.Enter))
			{
				ProductPropsDialog.ShowProductProps(GetSelectedProduct());
				return true;
			}
			else if (keyData == (Keys.Control|Keys.F))
			{
				tstbTextFind.Focus();
				return true;
			}
			else if (keyData == (Keys.Control | Keys.T))
			{
				tscbFilter.Focus();
				return true;
			}
			else if (keyData == (Keys.Control | Keys.D))
			{
				Utils.DumpInstalledProducts();
				return true;
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}
		#endregion

		#region ** grid data
		// update controls state after selection change
		private void fgMain_AfterSelChange(object sender, RangeEventArgs e)
		{
			// A single selected studio counts through its visible products. A studio with exactly
			// one visible installed product therefore also shows that product's main file name.
			List<Product> selectedProducts = GetSelectedProducts();
			string text;
			if (selectedProducts != null && selectedProducts.Count == 1 && selectedProducts[0].Installed)
			{
				text = string.Format(Strings.MainForm.MainAsmbStatusFmt, selectedProducts[0].MainFileName);
			}
			else
			{
				text = string.Empty;
			}
			tsslMain.Text = text;
		}

		// get list - only rows that are nodes (or product names?)
		private List<Row> GetSelection()
		{
			// Includes Studio and Product rows but not the header, whose UserData is null. Hidden
			// rows that are still selected are included too.
			List<Row> selection = new List<Row>();
			foreach (Row row in fgMain.Rows)
			{
				if (row.Selected && row.UserData != null)
				{
					selection.Add(row);
				}
			}
			return selection;
		}

		// supposed to be visible when retrieved
		private List<Product> GetSelectedProducts()
		{
			// When one studio row is selected alone, its product rows up to the next Studio row
			// are taken. In any other case only the selected product rows count. Either way, only
			// visible rows are taken. Example: selecting a studio and one product together yields
			// only that product.
			List<Product> result = new List<Product>();
			Action<Row> takeRowProductIfVisible = (Row row) =>
			{
				if (row.Visible && row.UserData is Product)
				{
					result.Add(row.UserData as Product);
				}
			};

			List<Row> selection = GetSelection();
			// The scan ends at the next Studio row or at the last grid row.
			if (selection.Count == 1 && selection[0].UserData is Studio)
			{
				// when a studio name row is selected, take its products
				for (int rowIdx = selection[0].Index + 1; rowIdx < fgMain.Rows.Count && !(fgMain.Rows[rowIdx].UserData is Studio); rowIdx++)
				{
					takeRowProductIfVisible(fgMain.Rows[rowIdx]);
				}
			}
			else
			{
				foreach (Row row in selection)
				{
					takeRowProductIfVisible(row);
				}
			}

			return result;
		}

		// returns a product only if a single product is selected, otherwise null
		private Product GetSelectedProduct()
		{
			// Also returns null when the single selected row is a studio.
			List<Row> selection = GetSelection();
			if (selection.Count != 1)
			{
				return null;
			}
			return selection[0].UserData as Product;
		}

		// respects visibility due to a filter
		private List<Product> GetFilteredProductsToCheckOrUpdate()
		{
			// Works on UpdateEngine.Products directly rather than on grid row visibility. The
			// match-all case returns the engine's list itself, and any other filter builds a new
			// list of the products that Match accepts.
			if (_currentFilter.IsMatchAll)
			{
				return UpdateEngine.Products;
			}
			else
			{
				List<Product> filtered = new List<Product>(); // filteredOut
				foreach (Product product in UpdateEngine.Products)
				{
					if (_currentFilter.Match(product))
					{
						filtered.Add(product);
					}
				}
				return filtered;
			}
		}
		#endregion

		#region ** arguments checking - licenses, installation, dependencies...
		// Returns new list with products to update - skipped products removed.
		// Zero-length list indicates that all products was to be skipped and no update is required.
		private List<Product> CheckLicensed(List<Product> products, UpdateType updateType)
		{
			// A product ends up in the result silently, after a Yes in a prompt, or not at all.
			// For ToLatest, uninstalled products and products whose installed build is newer than
			// the available licensed build are kept without a prompt. Otherwise, when the latest
			// available build is newer than the licensed one, a Yes/No/Cancel prompt decides, and
			// every other product is kept.
			List<Product> result = new List<Product>();
			foreach (Product product in products)
			{
				// The shortcut applies only to ToLatest. With ToLicensed, every product whose
				// latest build exceeds its licensed build gets the prompt.
				if (updateType == UpdateType.ToLatest)
				{
					// for latest update (normal), if there is no available version or the version is not licensed, ignore it and do not update
					if (!product.Installed || Build.Compare(product.InstalledBuild, product.AvailableLicensedBuild) > 0)
					{
						// In this case product can be a (e.g.) MVC, submitted to customer with a trial license, so that we should not warn customer about expired licenses.
						result.Add(product); // no upgrade, the latest unlicensed version is installed already
						continue;
					}
				}
				// licensing renewal
				if (Build.Compare(product.AvailableBuild, product.AvailableLicensedBuild) > 0)
				{
					// if available licensed version is lower than that is to be installed then warn and confirm for updating
					StringsEtc.MessageKey key = StringsEtc.MessageKey.None;
					string deny;
					// Chooses one of three warnings: a licensed build exists and the update goes
					// to latest; a licensed build exists and the update goes to that older
					// licensed build; or no licensed build is available at all.
					if (product.IsLicensedAvailable)
					{
						if (updateType == UpdateType.ToLatest)
						{
							deny = string.Format(Strings.MainForm.ChkLicWarnUnlicensedLicAvailFmt,
								product.Name, product.AvailableBuild, product.AvailableLicensedBuild);
							key = StringsEtc.MessageKey.InstallLicRenewalRequiredOldVerAvail;
						}
						else
						{
							deny = string.Format(Strings.MainForm.ChkLicWarnInstOldFmt, product.Name, product.AvailableLicensedBuild);
							key = StringsEtc.MessageKey.InstallOldVersion;
						}
					}
					else
					{
						deny = string.Format(Strings.MainForm.ChkLicWarnUnlicensedFmt, product.Name, product.AvailableBuild);
						key = StringsEtc.MessageKey.InstallLicRenewalRequired;
					}
					DialogResult res = MessageForm.Show(this, MessageForm.Caption.Confirm, deny,
						MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, key);
					// Cancel throws away the products already accepted as well. The callers treat
					// the empty list as nothing to update.
					if (res == DialogResult.Cancel)
					{
						return new List<Product>(); // no products to update, cancelled
					}
					if (res == DialogResult.Yes)
					{
						result.Add(product);
					}
				}
				else
				{
					result.Add(product);
				}
			}
			return result;
		}

		/// <summary>
		/// Passes if at least one product is installed. Uninstalled products are not removed from
		/// the list here. An empty list fails with the plural message, because its count is not 1.
		/// </summary>
		private bool CheckInstalled(List<Product> products)
		{
			List<Product> installedProducts = new List<Product>();
			foreach (Product product in products)
			{
				if (product.Installed)
				{
					installedProducts.Add(product);
				}
			}
			// The product-specific message is used only when exactly one product was passed.
			if (installedProducts.Count <= 0)
			{
				if (products.Count != 1)
				{
					MessageForm.Show(this, MessageForm.Caption.Error, Strings.MainForm.ProductsNotInstalled,
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					MessageForm.Show(this, MessageForm.Caption.Error, string.Format(Strings.MainForm.ProductNotInstalledFmt, products[0].Name),
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				return false;
			}
			return true;
		}

		// returns true, if use has been warned about dependencies and cancel was not requested
		// Returned true doesn't mean user has confirmed dependencies installation - e.g. listOrPromptToInstall is empty because products are already depend products (installed before)
		private bool CheckDependencies(List<Product> products)
		{
			// With no dependents the method returns true and shows no dialog.
			UpdateEngine.ProductDependenciesList newProductsList = UpdateEngine.GetDependentProductsToUpdate(products);
			if (newProductsList.Count > 0)
			{
				if (DependenciesDialog.DoShowDependencies(newProductsList))
				{
					// promote depend products to primary, so that in the main queue of the updater they will be updated just like primary
					foreach (UpdateEngine.ProductDependencies productDependenciesPair in newProductsList)
					{
						// Appends to the caller's list in place. The dependents then go through
						// CheckLicensed and are updated together with the selected products.
						products.Add(productDependenciesPair.Product);
					}
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Only Yes continues. No, or closing the box any other way, returns false.
		/// </summary>
		private bool ConfirmUpdate()
		{
			DialogResult res = MessageForm.Show(this,
				MessageForm.Caption.Warning, Strings.MainForm.TurnOffVersionSpecificWarning,
				MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, StringsEtc.MessageKey.TurnVersionSpecificOff);
			switch (res)
			{
				case DialogResult.Yes: return true;
			}
			return false;
		}
		#endregion

		#region ** actions
		private void AddDropRelatedProducts(List<Product> products)
		{
			// Skips products already in the list, so a product reached by both passes is added
			// once.
			Action<Product> addProduct = delegate(Product p)
			{
				if (!products.Contains(p))
				{
					products.Add(p);
				}
			};

			// add base products for productThatDrop
			products.FindAll(delegate(Product p)
			{
				// A product whose DropPrefix differs from its Prefix is based on DropProduct, so
				// that base product is added. FindAll returns a separate list, which lets ForEach
				// add to products without disturbing the enumeration.
				return p.DropPrefix != p.Prefix;
			}).ForEach(delegate(Product p)
			{
				addProduct(p.DropProduct);
			});

			// add products that drop a given list
			UpdateEngine.Products.FindAll(delegate(Product p)
			{
				// Runs after the first pass, so it also sees the added bases. Example: starting
				// from [A], where A is based on B, the first pass gives [A, B], and a product C
				// also based on B is then added, giving [A, B, C].
				return p.DropPrefix != p.Prefix && products.Contains(p.DropProduct);
			}).ForEach(delegate(Product p)
			{
				addProduct(p);
			});
		}

		#region * update actions menu item handlers, incl. confirmations if any
		/// <summary>
		/// The steps run in this order: installed check, dependency prompt, license prompts, final
		/// confirmation, then the update. Dependencies are added before CheckLicensed so that they
		/// also get license prompts. Any failing step ends the action without updating.
		/// </summary>
		private void DoUpdateSelected()
		{
			List<Product> selectedProducts = GetSelectedProducts();
			if (!CheckInstalled(selectedProducts))
			{
				return;
			}
			if (!CheckDependencies(selectedProducts))
			{
				return;
			}
			selectedProducts = CheckLicensed(selectedProducts, UpdateType.ToLatest); // leaves those that should be updated, skipping the latest unlicensed versions
			if (selectedProducts.Count == 0)
			{
				return;
			}
			if (!ConfirmUpdate())
			{
				return;
			}
			UpdateEngine.UpdateProducts(selectedProducts, UpdateType.ToLatest);
			if (ProgramOptions.Instance.ShowUpdateLogWindowWhenUpdatingStarts)
			{
				ShowLog();
			}
		}

		private void DoUpdateSelectedToLicensed()
		{
			List<Product> selectedProducts = GetSelectedProducts();
			if (!CheckInstalled(selectedProducts))
			{
				return;
			}
			if (!CheckDependencies(selectedProducts))
			{
				return;
			}
			// ToLicensed turns off the no-prompt shortcut in CheckLicensed, so each product whose
			// latest build is newer than its licensed build is confirmed one by one.
			selectedProducts = CheckLicensed(selectedProducts, UpdateType.ToLicensed); // leaves those that should be updated, skipping the latest unlicensed versions
			if (selectedProducts.Count == 0)
			{
				return;
			}
			if (!ConfirmUpdate())
			{
				return;
			}
			UpdateEngine.UpdateProducts(selectedProducts, UpdateType.ToLicensed);
			if (ProgramOptions.Instance.ShowUpdateLogWindowWhenUpdatingStarts)
			{
				ShowLog();
			}
		}

		/// <summary>
		/// Drop-related products are checked along with the selection, and each of their rows is
		/// refreshed afterwards.
		/// </summary>
		private void DoCheckSelected()
		{
			List<Product> selectedProducts = GetSelectedProducts();
			AddDropRelatedProducts(selectedProducts);
			UpdateEngine.FillProductsVersions(selectedProducts);
			foreach (Product p in selectedProducts)
			{
				UpdateProductRow(p);
			}
		}

		private void DoCheckAll()
		{
			// The filter limits which products are checked, but every grid row is refreshed.
			// UpdateProductRow ignores studio rows.
			List<Product> allProducts = GetFilteredProductsToCheckOrUpdate();
			UpdateEngine.FillProductsVersions(allProducts);
			for (int r = fgMain.Rows.Fixed; r < fgMain.Rows.Count; r++)
			{
				UpdateProductRow(fgMain.Rows[r]);
			}
		}

		private void DoUpdateAll()
		{
			// Covers the products of the current filter, read through
			// GetFilteredProductsToCheckOrUpdate, not the grid selection.
			List<Product> allProducts = GetFilteredProductsToCheckOrUpdate();
			if (!CheckInstalled(allProducts))
			{
				return;
			}
			List<Product> selectedProducts = CheckLicensed(allProducts, UpdateType.ToLatest); // leaves those that should be updated, skipping the latest unlicensed versions
			if (selectedProducts.Count == 0)
			{
				return;
			}
			if (!ConfirmUpdate())
			{
				return;
			}
			UpdateEngine.UpdateProducts(selectedProducts, UpdateType.ToLatest);
			if (ProgramOptions.Instance.ShowUpdateLogWindowWhenUpdatingStarts)
			{
				ShowLog();
			}
		}

		private void DoViewReadme(int readmeIdx) // -1 - current, 0 - first, 1 - first dynamic...
		{
			// Uses the grid's cursor row, not the selection list. Fixed rows and studio rows give
			// no product, and then nothing opens. An index of -1 opens the first readme.
			int row = fgMain.Row;
			Product product = row >= fgMain.Rows.Fixed ?
				fgMain.Rows[fgMain.Row].UserData as Product : null;
			if (product != null && product.Readmes.Count > 0)
			{
				string file = readmeIdx < 0 ? product.Readmes[0].File : product.Readmes[readmeIdx].File;
				ViewReadmeDialog.DoViewReadme(product, file, this);
			}
		}

		private void DoViewElveRaReadme()
		{
			// Opens the first readme of the product object that Product.NewElveRa returns, not a
			// grid row.
			Product p = Product.NewElveRa();
			ViewReadmeDialog.DoViewReadme(p, p.Readmes[0].File, this);
		}

		private void DoOnlineHelp()
		{
			try
			{
				// Hands the help address to the shell. Any exception is reported as a warning
				// carrying its message.
				System.Diagnostics.Process.Start(Strings.C1Urls.Help);
			}
			catch (Exception ex)
			{
				MessageForm.Show(this, MessageForm.Caption.Error, string.Format(Strings.MainForm.CannotShowOnlineHelpFmt, ex.Message),
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
		#endregion

		#region * menus update: readme, update/check selected, http-files...
		private void UpdateMenus()
		{
			// Called whenever the Actions menu, the Edit menu or the grid context menu opens. Each
			// main-menu item and its context twin get the same state.
			List<Row> selection = GetSelection();

			// mystery: registered shortcut menu items cause Exceptions when removing top-level item from its own sub menu...

			// remove previously inserted dynamic readme menu items
			foreach (string dynReadmeKey in s_dynReadmeKeys)
			{
				// Dynamic items from the previous opening are removed by name from both menus.
				// RemoveByKey does nothing when no item has that name.
				tsmiViewReadme.Owner.Items.RemoveByKey(dynReadmeKey);
				ctsmiViewReadme.Owner.Items.RemoveByKey(dynReadmeKey);
			}

			// update update and readme menu items and readme items labels and visibility
			if (selection.Count == 0)
			{
				// Nothing selected: the selection-dependent items are disabled and get their
				// generic captions.
				tsmiCheckSelected.Enabled = ctsmiCheckSelected.Enabled = false;
				tsmiCheckSelected.Text = ctsmiCheckSelected.Text = Strings.MainForm.MenuChkSel;
				
				tsmiUpdateSelected.Enabled = ctsmiUpdateSelected.Enabled = false;
				tsmiUpdateSelected.Text = ctsmiUpdateSelected.Text = Strings.MainForm.MenuUpdToLatest;

				tsmiUpdateToLicensed.Enabled = ctsmiUpdateToLicensed.Enabled = false;
				tsmiUpdateToLicensed.Text = ctsmiUpdateToLicensed.Text = Strings.MainForm.MenuUpdToLicensed;

				tsmiViewReadme.Enabled = ctsmiViewReadme.Enabled = false;
				tsmiViewReadme.Text = ctsmiViewReadme.Text = Strings.MainForm.MenuViewReadme;

				ctsmiDownload.Enabled = tsmiDownload.Enabled = false;
			}
			else if (selection.Count == 1)
			{
				Product product = selection[0].UserData as Product;
				if (product != null)
				{
					tsmiCheckSelected.Enabled = ctsmiCheckSelected.Enabled = true;
					tsmiCheckSelected.Text = ctsmiCheckSelected.Text = string.Format(Strings.MainForm.MenuChkFmt, product.Name);

					// Updating to latest needs an installed product with a newer build, except in
					// test mode, where any installed product qualifies.
					if (product.Installed && (product.IsNewAvailable || UpdateEngine.CommandLine.TestMode))
					{
						tsmiUpdateSelected.Enabled = ctsmiUpdateSelected.Enabled = true;
						tsmiUpdateSelected.Text = ctsmiUpdateSelected.Text = string.Format(Strings.MainForm.MenuUpdToLatestFmt, product.Name);
					}
					else
					{
						tsmiUpdateSelected.Enabled = ctsmiUpdateSelected.Enabled = false;
						tsmiUpdateSelected.Text = ctsmiUpdateSelected.Text = Strings.MainForm.MenuUpdToLatest;
					}

					// Enabled only when the product is installed and a licensed build exists. The
					// caption shows that build.
					if (product.Installed && product.IsLicensedAvailable)
					{
						tsmiUpdateToLicensed.Enabled = ctsmiUpdateToLicensed.Enabled = true;
						tsmiUpdateToLicensed.Text = ctsmiUpdateToLicensed.Text = string.Format(Strings.MainForm.MenuUpdProdToVerFmt, product.Name, product.AvailableLicensedBuild);
					}
					else
					{
						tsmiUpdateToLicensed.Enabled = ctsmiUpdateToLicensed.Enabled = false;
						tsmiUpdateToLicensed.Text = ctsmiUpdateToLicensed.Text = Strings.MainForm.MenuUpdToLicensed;
					}

					#region ** readme
					// update or insert dynamic readme menu items
					int tsmiViewReadmeIdx = tsmiViewReadme.Owner.Items.IndexOf(tsmiViewReadme);
					int ctsmiViewReadmeIdx = ctsmiViewReadme.Owner.Items.IndexOf(ctsmiViewReadme);
					// Readme 0 reuses the static item. Each further readme gets a new item
					// inserted directly after it, up to Math.Min(count, 6). Example: 3 readmes
					// give the static item plus _dynReadme1_ and _dynReadme2_ at the static index
					// + 1 and + 2.
					for (int i = 0; i < Math.Min(product.Readmes.Count, s_dynReadmeKeys.Count + 1); i++)
					{
						ToolStripMenuItem tsmi;
						ToolStripMenuItem ctsmi;

						if (i == 0)
						{
							tsmi = tsmiViewReadme;
							ctsmi = ctsmiViewReadme;
						}
						else
						{
							tsmi = new ToolStripMenuItem();
							ctsmi = new ToolStripMenuItem();
							// These names are how tsmiViewReadme_Click maps a clicked item back to
							// its readme index.
							tsmi.Name = ctsmi.Name = s_dynReadmeKeys[i - 1];
							tsmiViewReadme.Owner.Items.Insert(tsmiViewReadmeIdx + i, tsmi);
							ctsmiViewReadme.Owner.Items.Insert(ctsmiViewReadmeIdx + i, ctsmi);
							tsmi.Click += new EventHandler(tsmiViewReadme_Click);
							ctsmi.Click += new EventHandler(ctsmiViewReadme_Click);
						}

						tsmi.Enabled = ctsmi.Enabled = true;
						// An unnamed readme is captioned with the product name, and a named one
						// with its own name.
						if (string.IsNullOrEmpty(product.Readmes[i].Name))
						{
							tsmi.Text = ctsmi.Text = string.Format(Strings.MainForm.MenuViewReadmeFmt, product.Name);
						}
						else
						{
							tsmi.Text = ctsmi.Text = string.Format(Strings.MainForm.MenuViewReadmeNameFmt, product.Readmes[i].Name);
						}
					}
					#endregion

					#region ** http files
					// The download submenu is available only after a check has filled in
					// AvailableBuild.
					ctsmiDownload.Enabled = tsmiDownload.Enabled = product.AvailableBuildChecked && product.AvailableBuild != null;
					tsmiDownload.Text = string.Format(Strings.MainForm.MenuDownloadFmt, product.Name);
					if (product.AvailableBuild != null)
					{
						ctsmiDownloadLatest.Enabled = tsmiDownloadLatest.Enabled = true;
						ctsmiDownloadLatest.Text = tsmiDownloadLatest.Text = string.Format(Strings.MainForm.MenuBuildFmt, product.AvailableBuild);
					}
					else
					{
						ctsmiDownloadLatest.Enabled = tsmiDownloadLatest.Enabled = false;
						tsmiDownloadLatest.Text = Strings.MainForm.MenuLatestBuild;
					}
					// Shown only when a licensed build exists and differs from the latest one.
					// Otherwise the two entries would point at the same build, so the context item
					// is hidden and the main-menu item is disabled.
					if (product.AvailableLicensedBuild != null && Build.Compare(product.AvailableBuild, product.AvailableLicensedBuild) != 0)
					{
						ctsmiDownloadLicensed.Visible = true;
						ctsmiDownloadLicensed.Enabled = tsmiDownloadLicensed.Enabled = true;
						ctsmiDownloadLicensed.Text = tsmiDownloadLicensed.Text = string.Format(Strings.MainForm.MenuBuildFmt, product.AvailableLicensedBuild);
					}
					else
					{
						// it's for more convenient sub-menu labels updates: they're mutually exclusive - "Latest Licensed" should be visible only is there is another build available
						ctsmiDownloadLicensed.Visible = false;
						ctsmiDownloadLicensed.Enabled = tsmiDownloadLicensed.Enabled = false;
						ctsmiDownloadLicensed.Text = tsmiDownloadLicensed.Text = Strings.MainForm.MenuLicensedBuild;
					}
					#endregion
				}
				else // studio
				{
					Studio studio = selection[0].UserData as Studio;

					// For a studio, check and both update items are enabled regardless of its
					// products' state. The later steps narrow the selection to products.
					tsmiCheckSelected.Enabled = ctsmiCheckSelected.Enabled = true;
					tsmiCheckSelected.Text = ctsmiCheckSelected.Text = string.Format(Strings.MainForm.MenuChkStudioFmt, studio.Name);

					tsmiUpdateSelected.Enabled = ctsmiUpdateSelected.Enabled = true;
					tsmiUpdateSelected.Text = ctsmiUpdateSelected.Text = string.Format(Strings.MainForm.MenuUpdToLatestFmt, studio.Name);
					
					tsmiUpdateToLicensed.Enabled = ctsmiUpdateToLicensed.Enabled = true;
					tsmiUpdateToLicensed.Text = ctsmiUpdateToLicensed.Text = string.Format(Strings.MainForm.MenuUpdToLicensedFmt, studio.Name);
					
					tsmiViewReadme.Enabled = ctsmiViewReadme.Enabled = false;
					tsmiViewReadme.Text = ctsmiViewReadme.Text = Strings.MainForm.MenuViewReadme;

					// http files
					ctsmiDownload.Enabled = tsmiDownload.Enabled = false;
				}
			}
			else
			{
				// Several rows selected: generic captions, and readme and download are disabled
				// because they need a single product.
				tsmiCheckSelected.Enabled = ctsmiCheckSelected.Enabled = true;
				tsmiCheckSelected.Text = ctsmiCheckSelected.Text = Strings.MainForm.MenuChkSel;
				
				tsmiUpdateSelected.Enabled = ctsmiUpdateSelected.Enabled = true;
				tsmiUpdateSelected.Text = ctsmiUpdateSelected.Text = Strings.MainForm.MenuUpdSelToLatest;
				
				tsmiUpdateToLicensed.Enabled = ctsmiUpdateToLicensed.Enabled = true;
				tsmiUpdateToLicensed.Text = ctsmiUpdateToLicensed.Text = Strings.MainForm.MenuUpdSelToLicensed;

				tsmiViewReadme.Enabled = ctsmiViewReadme.Enabled = false;
				tsmiViewReadme.Text = ctsmiViewReadme.Text = Strings.MainForm.MenuViewReadme;

				// http files
				ctsmiDownload.Enabled = tsmiDownload.Enabled = false;
			}

			tsmiCheckAll.Enabled = true;
			tsmiUpdateAll.Enabled = true;

			#region ** edit menu
			// Copy and Select All follow whichever control holds focus, either the grid or the
			// log.
			tsmiSelectAll.Enabled = (fgMain.ContainsFocus && GridHelper.CanSelectAll(fgMain)) ||
				(updateLogCtl.ContainsFocus && updateLogCtl.CanSelectAll);
			tsmiCopy.Enabled = (fgMain.ContainsFocus && GridHelper.CanCopy(fgMain)) ||
				(updateLogCtl.ContainsFocus && updateLogCtl.CanCopy);
			#endregion
		}
		#endregion
		#endregion

		#region ** grid output
		private CellStyle GetStudioStyle(Studio studio)
		{
			// Example: a studio with prefix "abc" uses style "csabc" if the grid defines it, and
			// the default studio style otherwise.
			CellStyle style = fgMain.Styles["cs" + studio.Prefix];
			return style != null ? style : fgMain.Styles[c_DefStudioCellStyleName];
		}

		private void UpdateProductRow(Product product)
		{
			// A product with no row in the grid, such as one hidden by the view options, is
			// ignored.
			Row row = Utils.FindGridRow(fgMain, product);
			if (row != null)
			{
				UpdateProductRow(row);
			}
		}

		private void UpdateProductRow(Row productRow)
		{
			// Fills the five data columns and then sets two layers of style. The row style is
			// Normal for an installed product with a newer build, csLatestInstalled for an
			// installed product without one, and csNotInstalledProduct otherwise. On top of that,
			// the Available Version cell gets its own style.
			if (productRow.Index < fgMain.Rows.Fixed)
			{
				return;
			}
			Product product = productRow.UserData as Product;
			if (product == null)
			{
				return;
			}
			productRow[GridCols.Product] = product.Name;
			productRow[GridCols.License] = UpdateEngine.GetProductLicensedText(product);
			productRow[GridCols.InstalledVersion] = UpdateEngine.GetInstalledBuildText(product);
			productRow[GridCols.AvailableVersion] = UpdateEngine.GetAvailableBuildText(product);
			productRow[GridCols.AvailableLicensedVersion] = UpdateEngine.GetAvailableLicensedBuildText(product);
			if (product.Installed)
			{
				if (product.IsNewAvailable)
				{
					productRow.Style = fgMain.Styles.Normal;
				}
				else
				{
					productRow.Style = fgMain.Styles["csLatestInstalled"];
				}
			}
			else
			{
				productRow.Style = fgMain.Styles["csNotInstalledProduct"];
			}

			// A required license renewal is checked before IsNewAvailable, so an unlicensed update
			// gets its own highlight instead of the plain update one.
			if (product.Installed)
			{
				if (product.IsLicenseRenewalRequired)
				{
					fgMain.SetCellStyle(productRow.Index, GridCols.AvailableVersion, "csUpdateAvailableUnlicensed");
				}
				else if (product.IsNewAvailable)
				{
					fgMain.SetCellStyle(productRow.Index, GridCols.AvailableVersion, "csUpdateAvailable");
				}
				else
				{
					// The cast picks the CellStyle overload. Passing null clears the cell style,
					// so the row style shows through.
					fgMain.SetCellStyle(productRow.Index, GridCols.AvailableVersion, (CellStyle)null);
				}
			}
			else
			{
				fgMain.SetCellStyle(productRow.Index, GridCols.AvailableVersion, (CellStyle)null);
			}
		}

		private void UpdateStudioRow(Studio studio)
		{
			Row row = Utils.FindGridRow(fgMain, studio);
			if (row != null)
			{
				UpdateStudioRow(row);
			}
		}

		private void UpdateStudioRow(Row studioRow)
		{
			// Header rows are left alone. A row without UserData gets the default studio style and
			// a generic caption.
			if (studioRow.Index < fgMain.Rows.Fixed)
			{
				return;
			}
			if (studioRow.UserData == null)
			{
				studioRow.Style = fgMain.Styles[c_DefStudioCellStyleName];
				studioRow[GridCols.Product] = Strings.OtherProducts;
				studioRow[GridCols.License] = string.Empty;
				return;
			}
			Studio studio = studioRow.UserData as Studio;
			studioRow.Style = GetStudioStyle(studio);
			studioRow[GridCols.Product] = studio.Name;
			studioRow[GridCols.License] = UpdateEngine.GetStudioLicensedText(studio);
		}

		private void UpdateGrid()
		{
			// Cuts the grid back to its header rows and rebuilds the whole tree.
			fgMain.Rows.Count = fgMain.Rows.Fixed;
			List<PlatformFilter> platformFilters = new List<PlatformFilter>();
			foreach (Studio studio in UpdateEngine.Studios)
			{
				// The legacy studio is listed only when the option asks for it.
				if (studio.Prefix == "c1studiolegacy" && !ProgramOptions.Instance.ShowLegacyProducts)
				{
					continue; // these are too legacy
				}

				Row studioRow = null;
				foreach (Product product in studio.Products)
				{
					// Uninstalled products are listed only when ViewAllProducts is on.
					if (!product.Installed && !ProgramOptions.Instance.ViewAllProducts)
					{
						continue;
					}
					// The studio row is created when its first product passes, so a studio with no
					// listed products gets no row.
					if (studioRow == null)
					{
						studioRow = fgMain.Rows.Add();
						studioRow.IsNode = true;
						studioRow.Node.Level = 0;
						studioRow.UserData = studio;
						UpdateStudioRow(studioRow);
					}
					Row productRow = fgMain.Rows.Add();
					productRow.IsNode = false;
					productRow.UserData = product;
					UpdateProductRow(productRow);

					// A new platform filter is added only when no existing one already matches
					// this product's platform.
					if (!platformFilters.Exists(delegate(PlatformFilter pfi) { return pfi.Match(product); }))
					{
						platformFilters.Add(new PlatformFilter(product.Platform, product.PlatformVersion));
					}
				}
			}
			// Sorted by display text with the default string comparer, so the combo lists the
			// platforms in a stable order.
			platformFilters.Sort(delegate(PlatformFilter pfi1, PlatformFilter pfi2)
			{
				return Comparer<string>.Default.Compare(pfi1.ToString(), pfi2.ToString());
			});

			// The fixed entries come first, in this order: all products, installed only (offered
			// only when uninstalled products are listed), updateable. Platform filters follow.
			tscbFilter.Items.Clear();
			tscbFilter.Items.Add(ProductFilterAll.Singleton);
			if (ProgramOptions.Instance.ViewAllProducts)
			{
				tscbFilter.Items.Add(ProductFilterInstalled.Singleton);
			}
			tscbFilter.Items.Add(ProductFilterUpdateable.Singleton);
			platformFilters.ForEach(delegate(PlatformFilter plf)
			{
				tscbFilter.Items.Add(new ProductFilterPlatform() { PlatformFilter = plf });
			});

			// restore last selected filter, it a new version when a filter doesn't exist anymore - select first
			ProductFilterBase pf = ProgramOptions.Instance.LastProductFilter;
			// Restores the saved filter by Equals. Assigning SelectedItem raises
			// SelectedIndexChanged, which applies the filter to the new rows and stores it in the
			// options again.
			foreach (ProductFilterBase item in tscbFilter.Items)
			{
				if (item.Equals(pf))
				{
					tscbFilter.SelectedItem = item;
					break;
				}
			}
			// Nothing matched, or test mode is on: fall back to the all-products entry at index 0.
			if (tscbFilter.SelectedItem == null || UpdateEngine.CommandLine.TestMode) // don't leave null filter - at least in TestMode
			{
				tscbFilter.SelectedIndex = 0; // All filter - explicitly, 2nd item is available only with enabled UI feature setting
			}
			tscbFilter.Enabled = _filterLabel.Enabled = tscbFilter.Items.Count > 1; // visible and highlighted (enabled) only if the second filter exists
		}

		private void Updater_Callback(UpdateEngine.ActionEnum action, double progress, UpdateEngine.Result actionResult, Product product)
		{
			// The engine may call from another thread. Invoke re-enters this method on the UI
			// thread with the same arguments and waits for it to finish.
			if (InvokeRequired)
			{
				this.Invoke(new UpdateEngine.ProductActionCallbackDelegate(Updater_Callback),
					new object[] { action, progress, actionResult, product });
				return;
			}

			// The finally block resumes layout even if a row update throws.
			ssMain.SuspendLayout(); // as usually, prevent flickering
			try
			{
				// A non-null result means the action ended. The progress indicators are cleared,
				// and the rows of the product and its drop-related products are repainted,
				// followed by their studio rows.
				if (actionResult != null)
				{
					tsslMain.Text = string.Empty;
					tspbMain.Visible = false;
					_separator.Visible = false;
					_btnStop.Visible = false;

					List<Product> affectedProducts = new List<Product>();
					affectedProducts.Add(product);
					AddDropRelatedProducts(affectedProducts);
					affectedProducts.ForEach(delegate(Product p) { UpdateProductRow(p); });
					affectedProducts.ForEach(delegate(Product p) { UpdateStudioRow(p.Studio); });
				}
				else
				{
					// Still working: the stop button stays available, and the status text names
					// the current action.
					_separator.Visible = true;
					_btnStop.Visible = true;

					switch (action)
					{
						case UpdateEngine.ActionEnum.GettingProductVersion:
							tsslMain.Text = string.Format(Strings.MainForm.GettingProductVersion, product.Name);
							tspbMain.Visible = false;
							break;
						case UpdateEngine.ActionEnum.DownloadingProduct:
							tsslMain.Text = string.Format(Strings.MainForm.DownloadingProduct, product.Name);
							if (progress >= 0) // if not wihout progress, e.g. if retry attempt is under way
							{
								// The cast truncates, so 42.9 shows as 42.
								tspbMain.Value = (int)progress;
								tspbMain.Visible = true;
							}
							else
							{
								tspbMain.Visible = false;
							}
							break;
						case UpdateEngine.ActionEnum.UnzippingProduct:
							tsslMain.Text = string.Format(Strings.MainForm.UnzippingProduct, product.Name);
							tspbMain.Visible = false;
							break;
						case UpdateEngine.ActionEnum.InstallingProduct:
							tsslMain.Text = string.Format(Strings.MainForm.InstallingProduct, product.Name);
							tspbMain.Visible = false;
							break;
					}
				}
			}
			finally
			{
				ssMain.ResumeLayout();
			}
		}

		private void Checker_Callback(UpdateEngine.ActionEnum action, double progress, UpdateEngine.Result actionResult, Product product)
		{
			// Marshals to the UI thread the same way as Updater_Callback.
			if (InvokeRequired)
			{
				this.Invoke(new UpdateEngine.ProductActionCallbackDelegate(Checker_Callback),
					new object[] { action, progress, actionResult, product });
				return;
			}

			switch (action)
			{
				case UpdateEngine.ActionEnum.GettingProductVersion:
					// Rows are refreshed when the version lookup produced a result, or when the
					// product is still marked as unchecked.
					if (actionResult != null || !product.AvailableBuildChecked)
					{
						UpdateProductRow(product);
						UpdateStudioRow(product.Studio);

						// check planned updates - there was a filter...
						if (_currentFilter is ProductFilterUpdateable)
						{
							// Whether a product can be updated depends on the build just fetched,
							// so the updateable filter is applied again.
							ApplyCurrentFilter();
						}
					}
					break;
			}
		}

		private void Checker_StateChanged(object sender, EventArgs e)
		{
			if (InvokeRequired)
			{
				this.Invoke(new EventHandler(Checker_StateChanged),
					new object[] { sender, e });
				return;
			}
			// Once the checker stops working, any product still unchecked, for example after a
			// cancel, has its row repainted with its current texts.
			if (UpdateEngine.Checker.State != UpdateEngine.ProductProcessor.StateEnum.Working)
			{
				// Update all product rows if any actions remains cancelled on formClosed
				foreach (Row row in fgMain.Rows)
				{
					Product product = row.UserData as Product;
					if (product != null && !product.AvailableBuildChecked)
					{
						UpdateProductRow(row);
					}
				}
			}
		}
		#endregion

		#region ** control events
		#region * status strip events - stop updating, view log on click
		private void _btnStop_Click(object sender, EventArgs e)
		{
			UpdateEngine.StopUpdater();
		}

		private void _btnViewLog_Click(object sender, EventArgs e)
		{
			ShowLog();
		}
		#endregion
		#endregion

		#region ** long-lived params
		/// <summary>
		/// Serialized with XmlSerializer as attributes. The explicit XML type name keeps this
		/// nested class apart from other classes named ResolutionParams.
		/// </summary>
		[Serializable]
		[XmlType(TypeName = "MainForm_ResolutionParams")]
		public class ResolutionParams : FormResolutionParams
		{
			[XmlAttribute]
			public string ColInfo { get; set; }
			[XmlAttribute]
			public int SplitterDistance { get; set; } // for a chance to retrieve previous position and orientation even if shown first
		}

		/// <summary>
		/// The base class saves and loads through this factory, so the extra properties are
		/// serialized.
		/// </summary>
		protected override FormResolutionParams CreateFormResolutionParams()
		{
			return new ResolutionParams();
		}

		protected override void LoadFormResolutionParams(FormResolutionParams frp)
		{
			base.LoadFormResolutionParams(frp);
			ResolutionParams rp = frp as ResolutionParams;
			if (rp != null)
			{
				_gm.TryLoadColInfo(rp.ColInfo);
				// A distance of 10 or less, including the default of 0 when nothing was saved, is
				// ignored. While the log is hidden the value is only remembered, for ShowLog to
				// apply.
				if (rp.SplitterDistance > 10)
				{
					if (IsLogVisible)
					{
						splitContainer1.SplitterDistance = rp.SplitterDistance;
					}
					else
					{
						_splitterDistance = rp.SplitterDistance; // restore previous splitter distance on show log
					}
				}
			}
		}

		protected override void SaveFormResolutionParams(FormResolutionParams frp)
		{
			base.SaveFormResolutionParams(frp);
			ResolutionParams rp = frp as ResolutionParams;
			if (rp != null)
			{
				// The column layout is stored as the text that the grid manager produces.
				rp.ColInfo = _gm.SaveColInfo();
				// With the log hidden, this is the collapsed position that HideLog set, not the
				// one remembered in _splitterDistance.
				rp.SplitterDistance = splitContainer1.SplitterDistance; // keep last view log/hidden state
			}
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			try
			{
				// While the log is hidden, each layout pass pushes the splitter down again, so the
				// log stays collapsed when the form is resized. Exceptions from the setter are
				// ignored.
				if (splitContainer1 != null && !IsLogVisible)
				{
					splitContainer1.SplitterDistance = this.ClientSize.Height; // hide log completely (single data row requires 120 pixels)
				}
			}
			catch
			{
			}
		}
		#endregion

		private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			// stop updating services and wait if they're currently busy
			UpdateEngine.Close();
			// Polls up to 1000 times with a 5 ms sleep, so the wait lasts at least 5 seconds plus
			// the time spent in DoEvents.
			for (int k = 0; k < 1000; k++) // but only 5 seconds at most (1000 * 5ms)
			{
				if (UpdateEngine.Finalized)
				{
					break;
				}
				// Pumps messages while waiting, so pending Invoke calls from the engine's threads
				// can run on this thread.
				Application.DoEvents();
				System.Threading.Thread.Sleep(5);
			}
			// Saving options is the last step. If it fails, the program exits with the fatal-error
			// code.
			try
			{
				ProgramOptions.Instance.Save();
			}
			catch
			{
				Program.Exit(Program.ExitCodes.FatalError);
			}
		}

		private void MainForm_Load(object sender, EventArgs e)
		{
			// A non-null exception from the splash load is fatal: the message is shown, then the
			// program exits.
			Exception ex = Splash.DoLoad(this);
			if (ex != null)
			{
				MessageForm.Show(this, MessageForm.Caption.Fatal, string.Format(Strings.MainForm.SplashErrorFmt, ex.Message), MessageBoxButtons.OK, MessageBoxIcon.Error);
				Program.Exit(Program.ExitCodes.FatalError);
			}

			if (UpdateEngine.VSRunning)
			{
				MessageForm.Show(this, MessageForm.Caption.Warning, Strings.MainForm.VSRunningWarning,
					MessageBoxButtons.OK, MessageBoxIcon.Warning, StringsEtc.MessageKey.VisualStudioRunning);
			}

			// The grid is built before the callbacks are subscribed, so results arriving later
			// find their rows.
			UpdateGrid();

			fgMain.Focus();

			// OnFormClosing removes these subscriptions again.
			UpdateEngine.Updater.Callback += new UpdateEngine.ProductActionCallbackDelegate(Updater_Callback);
			UpdateEngine.Checker.Callback += new UpdateEngine.ProductActionCallbackDelegate(Checker_Callback);
			UpdateEngine.Checker.StateChanged += new EventHandler(Checker_StateChanged);

			_btnStop = new ToolStripButton(Properties.Resources.Stop);
			_btnStop.ToolTipText = Strings.MainForm.StopButtonCaption;
			_btnStop.Visible = false;
			_btnStop.Click += new EventHandler(_btnStop_Click);
			// Inserting at indices 0 and 1 gives the order stop button, separator, status label,
			// progress bar.
			ssMain.Items.Insert(0, _btnStop);

			_separator = new ToolStripSeparator();
			_separator.Visible = false;
			ssMain.Items.Insert(1, _separator);

			// The startup check runs after the grid and the callbacks are in place.
			if (ProgramOptions.Instance.AutomaticallyCheckAvailableVersionsOnStartup)
			{
				DoCheckAll();
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Removing a new delegate instance works because delegates are equal when their target
			// and method match. Later engine events then no longer reach the closing form.
			UpdateEngine.Updater.Callback -= new UpdateEngine.ProductActionCallbackDelegate(Updater_Callback);
			UpdateEngine.Checker.Callback -= new UpdateEngine.ProductActionCallbackDelegate(Checker_Callback);
			UpdateEngine.Checker.StateChanged -= new EventHandler(Checker_StateChanged);

			base.OnFormClosing(e);
		}

		#region * update options menu item handler
		private void tsmiOptions_Click(object sender, EventArgs e)
		{
			// Captured before the dialog, so the check below runs only when automatic checking has
			// just been turned on.
			bool prevautocheck = ProgramOptions.Instance.AutomaticallyCheckAvailableVersionsOnStartup;
			if (OptionsDialog.DoEditOptions(ProgramOptions.Instance))
			{
				// test mode etc.
				using (ProgressDialog dlg = new ProgressDialog(this, 0))
				{
					// Installed products are searched again after OK, because the changed options
					// can affect what is found. The grid and fonts are then rebuilt from the
					// result.
					UpdateEngine.SearchInstalledProducts(dlg);
				}
				UpdateGrid();
				UpdateFont();
				if (!prevautocheck && ProgramOptions.Instance.AutomaticallyCheckAvailableVersionsOnStartup)
				{
					DoCheckAll();
				}
			}
		}
		#endregion

		private void tsmiExit_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void cmsMain_Opening(object sender, CancelEventArgs e)
		{
			// The items are refreshed before the grid helper handles the opening menu.
			UpdateMenus();
			GridHelper.ShowContextMenu(fgMain, cmsMain);
		}

		#region ** menu items event handlers
		#region * actions menu item
		private void tsmiActions_DropDownOpening(object sender, EventArgs e)
		{
			UpdateMenus();
		}

		private void tsmiCheckSelected_Click(object sender, EventArgs e)
		{
			DoCheckSelected();
		}

		private void tsmiUpdateSelected_Click(object sender, EventArgs e)
		{
			DoUpdateSelected();
		}

		private void tsmiCheckAll_Click(object sender, EventArgs e)
		{
			DoCheckAll();
		}

		private void tsmiUpdateAll_Click(object sender, EventArgs e)
		{
			DoUpdateAll();
		}

		private void ctsmiUpdateToLicensed_Click(object sender, EventArgs e)
		{
			DoUpdateSelectedToLicensed();
		}

		private void tsmiViewReadme_Click(object sender, EventArgs e)
		{
			// Maps the clicked item back to a readme index. Example: "_dynReadme2_" is at index 1,
			// which gives readme 2. The static item's name is not in the list, so IndexOf returns
			// -1 and readme 0 opens.
			DoViewReadme(s_dynReadmeKeys.IndexOf(((ToolStripItem)sender).Name) + 1);
		}

		private void ctsmiViewReadme_Click(object sender, EventArgs e)
		{
			DoViewReadme(s_dynReadmeKeys.IndexOf(((ToolStripItem)sender).Name) + 1);
		}
		#endregion

		#region * help menu item
		private void tsmiOnlineHelp_Click(object sender, EventArgs e)
		{
			DoOnlineHelp();
		}

		private void tsmiViewMyReadme_Click(object sender, EventArgs e)
		{
			DoViewElveRaReadme();
		}

		private void tsmiAbout_Click(object sender, EventArgs e)
		{
			AboutDialog.DoShow();
		}
		#endregion

		#region * log visibility
		private void tsbHideShowLog_Click(object sender, EventArgs e)
		{
			// A free splitter means the log is visible; see IsLogVisible.
			if (!splitContainer1.IsSplitterFixed)
			{
				HideLog();
			}
			else
			{
				ShowLog();
			}
		}
		#endregion
		#endregion

		#region * accelerator keys
		private void MainForm_KeyDown(object sender, KeyEventArgs e)
		{
		}
		#endregion

		#region * help logic (update update file - online how-to updates, properties)
		/// <summary>
		/// The fixed splitter doubles as the hidden flag. ShowLog and HideLog are the only places
		/// here that change both together.
		/// </summary>
		private bool IsLogVisible { get { return !splitContainer1.IsSplitterFixed; } }

		private void ShowLog()
		{
			if (IsLogVisible)
			{
				return;
			}
			try
			{
				// Restores the panel minimum that HideLog lowered, before moving the splitter
				// back.
				splitContainer1.Panel2MinSize = c_splitPanelMinHeight;
			}
			catch {}
			splitContainer1.SplitterDistance = _splitterDistance;
			splitContainer1.IsSplitterFixed = false;

			tsbHideShowLog.Image = global::LorvoVik.Properties.Resources.navigate_close;
			tsbHideShowLog.ToolTipText = Strings.MainForm.LogHideLog;

			tslLogTitle.IsLink = false;
			tslLogTitle.Text = Strings.MainForm.LogCaption;

			// The grid area shrinks, so the first selected row is scrolled back into view.
			if (fgMain.Rows.Selected != null && fgMain.Rows.Selected.Count > 0)
			{
				fgMain.ShowCell(fgMain.Rows.Selected[0].Index, GridCols.Product);
			}
		}

		private void HideLog()
		{
			if (!IsLogVisible)
			{
				return;
			}
			// Remembers the current split for ShowLog before the splitter is moved.
			_splitterDistance = splitContainer1.SplitterDistance;

			try
			{
				// The minimum must drop to the toolbar height first. Otherwise it would keep the
				// splitter from going low enough to leave only the log toolbar.
				splitContainer1.Panel2MinSize = tsLog.Height;
			}
			catch {}
			splitContainer1.SplitterDistance = this.ClientSize.Height; // hide log completely (single data row requires 120 pixels)
			splitContainer1.IsSplitterFixed = true;

			tsbHideShowLog.Image = global::LorvoVik.Properties.Resources.navigate_open;
			tsbHideShowLog.ToolTipText = Strings.MainForm.LogShowLog;

			// While hidden, the log title acts as a link. Its Click handler, _btnViewLog_Click,
			// shows the log again.
			tslLogTitle.IsLink = true;
			tslLogTitle.Text = Strings.MainForm.LogViewLnk;
		}
		#endregion

		#region * key-down
		private void fgMain_KeyDown(object sender, KeyEventArgs e)
		{
			// Tree keyboard handling on the grid is passed to the shared grid helper.
			GridHelper.HandleTreeKeyDown(fgMain, e);
		}
		#endregion

		#region ** copy-paste
		private void tsmiCopy_Click(object sender, EventArgs e)
		{
			if (fgMain.ContainsFocus) // control-aware copying
			{
				// Copies the grid's Clip text for the selection and adds a trailing line break.
				string clipboard = fgMain.Clip + "\r\n";
				Clipboard.SetDataObject(clipboard);
			}
			else if (updateLogCtl.ContainsFocus)
			{
				updateLogCtl.DoCopy();
			}
		}

		private void tsmiEdit_DropDownOpening(object sender, EventArgs e)
		{
			UpdateMenus();
		}
		#endregion

		#region ** tooltip
		private void fgMain_MouseMove(object sender, MouseEventArgs e)
		{
			// handle tooltip on the grid
			int row = fgMain.MouseRow;
			int col = fgMain.MouseCol;
			// Only header cells of the columns in s_tooltips get a tooltip. The title comes from
			// the column caption.
			if (row >= 0 && row < fgMain.Rows.Fixed &&
				s_tooltips.ContainsKey(col))
			{
				string tip = s_tooltips[col];
				string title = fgMain.Cols[col].Caption;
				// The tooltip is set only when its text changes, because setting it on each mouse
				// move would restart it.
				if (ttMain.GetToolTip(fgMain) != tip)
				{
					ttMain.ToolTipTitle = title;
					ttMain.SetToolTip(fgMain, tip);
				}
				ttMain.Active = true;
			}
			else
			{
				ttMain.Active = false;
			}
		}
		#endregion

		private void tsmiSelectAll_Click(object sender, EventArgs e)
		{
			if (fgMain.ContainsFocus)
			{
				GridHelper.SelectAll(fgMain);
			}
			else if (updateLogCtl.ContainsFocus)
			{
				updateLogCtl.DoSelectAll();
			}
		}

		#region * http files
		private bool Download(Product p, int year, int version)
		{
			if (p == null)
			{
				return false;
			}
			this.Cursor = Cursors.WaitCursor;
			string url;
			UpdateEngine.Result res;
			// A year of 0 or less asks for the latest build. A positive year asks for that year's
			// given version.
			if (year <= 0)
			{
				res = UpdateEngine.GetLatestProductUrl(true, p.Prefix, null/*user stop flag not applicable*/, out url);
			}
			else
			{
				res = UpdateEngine.GetLatestQuarterProductUrl(true, p.Prefix, year, version, null/*user stop flag not applicable*/, out url);
			}
			this.Cursor = Cursors.Default;
			if (res.Code != UpdateEngine.ResultCodeEnum.Success)
			{
				MessageForm.Show(this, MessageForm.Caption.Error, Strings.MainForm.DownloadCantGetUrl, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			// Returns the download helper's result. A missing URL has already returned false
			// above.
			return Utils.DownloadUrlToFile(url, null, this);
		}

		private Product GetDropProductWarnUser(Product p)
		{
			// A null product, or one not based on another product, is returned unchanged and no
			// warning is shown.
			if (p == null || p.DropPrefix == p.Prefix) // avoid null reference - actually it's a bug in the caller, but handle this situation gracefully
			{
				return p;  // may be more relevant to warn the user in the caller but best of all to keep the menu item disabled then...
			}
			// The archive comes from the base product. OK returns that base product, and any other
			// choice returns null, which cancels the download.
			DialogResult res = MessageForm.Show(this, MessageForm.Caption.Warning,
				string.Format(Strings.MainForm.ChkBasedProductDloadFmt, p.Name, p.DropProduct.Name),
				MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, StringsEtc.MessageKey.WarnDloadBaseProduct);
			if (res != DialogResult.OK)
			{
				return null;
			}
			return p.DropProduct;
		}

		private void tsmiDownloadLatest_Click(object sender, EventArgs e)
		{
			// The main-menu items reuse the context-menu handlers, so both act on the same
			// selected product.
			ctsmiDownloadLatest_Click(sender, e); // the only other shortcut for ctsmiDownloadLatest
		}

		private void tsmiDownloadLicensed_Click(object sender, EventArgs e)
		{
			ctsmiDownloadLicensed_Click(sender, e);
		}

		private void ctsmiDownloadLatest_Click(object sender, EventArgs e)
		{
			Product p = GetDropProductWarnUser(GetSelectedProduct());
			if (p != null)
			{
				Download(p, 0, 0);
			}
		}

		private void ctsmiDownloadLicensed_Click(object sender, EventArgs e)
		{
			Product p = GetDropProductWarnUser(GetSelectedProduct());
			if (p != null && p.AvailableLicensedBuild != null)
			{
				// The licensed build's Year and Version select the archive through the
				// year/version branch of Download.
				Download(p, p.AvailableLicensedBuild.Year, p.AvailableLicensedBuild.Version);
			}
		}

		private void ctsmiMoreBuilds_Click(object sender, EventArgs e)
		{
			Product p = GetDropProductWarnUser(GetSelectedProduct());
			if (p != null)
			{
				// The builds dialog opens for the base product whenever the warning redirected to
				// it.
				ProductBuildsDialog.ShowProductBuilds(p);
			}
		}
		#endregion
	}
}

/*
 * A dialog that edits a chart through the IChartWizard interface, either as a three-step wizard
 * (gallery, data, view) or as a property-pages dialog with all tabs shown. The gallery picks a
 * chart type and subtype from static tables of WizardProps, and the chosen subtype is recorded by
 * shifting its item's image index rather than by the ListView selection. Changing tabs runs
 * prepareTab, which applies the gallery choice to the chart when the chart does not already match
 * it, then rebuilds the series list or the preview image. Edits set Changed, which with the
 * gallery choice decides whether the Apply/Finish button is enabled. RunWizard or RunPropPages
 * must set the chart before the form loads, because OnLoad queries it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using C1.Win.C2.Chart;

namespace C1.Win.C1Chart.Designer
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Browsable(false)]
	public class ChartWizardForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// The chart being edited; every gallery, series, title and preview operation goes through
		/// it.
		/// </summary>
		private IChartWizard m_chart;
		/// <summary>
		/// Set only by RunWizard; it makes Back/Next step through pages and keeps Apply/Finish
		/// always enabled.
		/// </summary>
		private bool wizard_mode;

		/// <summary>
		/// Entry chosen in the gallery, recomputed by updateProps; null when no type or no subtype
		/// is chosen.
		/// </summary>
		private WizardProps props;
		/// <summary>
		/// Entry the chart matched at load, or the one last applied; SetApplyState compares props
		/// against it by reference, so these tables' shared instances matter.
		/// </summary>
		private WizardProps cur_props;

		/// <summary>
		/// Entry n belongs to subtype item n, so each table's order must follow its image list's
		/// order.
		/// </summary>
		private static WizardProps[] propLine = {
													new WizardProps(ChartType.XYPlot, false, true, false),
													WizardProps.createLine3D(false),
													new WizardProps(ChartType.XYPlot, true, true, false),
													WizardProps.createLine3D(true),
													new WizardProps(ChartType.XYPlot, false, true, true),
													new WizardProps(ChartType.XYPlot, true, true, true)
												};

		/// <summary>
		/// Entries 1 and 2 are built with the same arguments as propLine[0] and propLine[4], and
		/// findInGallery checks propLine first.
		/// </summary>
		private static WizardProps[] propXY = {
												  new WizardProps(ChartType.XYPlot, false, false, true),
												  new WizardProps(ChartType.XYPlot, false, true, false),
												  new WizardProps(ChartType.XYPlot, false, true, true),
												  new WizardProps(ChartType.Bubble, false, false, true),
												  new WizardProps(ChartType.Bubble, false, true, true)
											  };

		private static WizardProps[] propBar = {
												   new WizardProps(ChartType.Bar, false),
												   WizardProps.createBar3D(false, false),
												   new WizardProps(ChartType.Bar, true),
												   WizardProps.createBar3D(true, false),
												   WizardProps.createInverted(ChartType.Bar, false),
												   WizardProps.createBar3D(false, true),
												   WizardProps.createInverted(ChartType.Bar, true),
												   WizardProps.createBar3D(true, true)
											   };

		private static WizardProps[] propArea = {
													new WizardProps(ChartType.Area, false),
													WizardProps.createArea3D(false),
													new WizardProps(ChartType.Area, true),
													WizardProps.createArea3D(true)
												};

		private static WizardProps[] propPie = {
												   WizardProps.createPie(false, false),
												   WizardProps.createPie(false, true),
												   WizardProps.createPie(true, false),
												   WizardProps.createPie(true, true)
											   };

		private static WizardProps[] propStock = {
													new WizardProps(ChartType.HiLo),
													new WizardProps(ChartType.HiLoOpenClose),
													new WizardProps(ChartType.Candle)
												};

		private static WizardProps[] propPolar = {
													 new WizardProps(ChartType.Polar, false, false, true),
													 new WizardProps(ChartType.Polar, false, true, false),
													 new WizardProps(ChartType.Polar, false, true, true),
													 WizardProps.createRadar(true, false, false),
													 WizardProps.createRadar(true, true, false),
													 WizardProps.createRadar(true, false, true)
												 };

		/// <summary>
		/// Set only in wizard mode; currentTab indexes it and is moved by Back and Next.
		/// </summary>
		private TabPage[] pages;
		private int currentTab;

		/// <summary>
		/// Set by any edit and cleared after Apply; it keeps Apply enabled even when the gallery
		/// choice is unchanged.
		/// </summary>
		private bool m_changed;
		private System.Windows.Forms.Button btnApply;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.Button btnBack;
		private System.Windows.Forms.TabPage tpGallery;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ListView lvTypes;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ListView lvSubtypes;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TabPage tpData;
		private System.Windows.Forms.TabPage tpView;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TextBox tbInfo;
		private System.Windows.Forms.ImageList ilChartTypes;
		private System.Windows.Forms.ImageList ilLine;
		private System.Windows.Forms.ImageList ilBar;
		private System.Windows.Forms.ImageList ilArea;
		private System.Windows.Forms.ImageList ilPie;
		private System.Windows.Forms.ImageList ilStock;
		private System.Windows.Forms.ImageList ilPolar;
		private System.Windows.Forms.ImageList ilArrowButtons;
		private System.Windows.Forms.TreeView tvElements;
		private System.Windows.Forms.TextBox tbText;
		private System.Windows.Forms.CheckBox cbVisible;
		private System.Windows.Forms.PropertyGrid pgStyle;
		private System.Windows.Forms.TabControl tabControl2;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.ComboBox cbCompass;
		private System.Windows.Forms.PropertyGrid pgSer;
		private System.Windows.Forms.ListBox lbSer;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button btnMoveSerUp;
		private System.Windows.Forms.Button btnMoveSerDown;
		private System.Windows.Forms.Button btnAddSer;
		private System.Windows.Forms.Button btnRemSer;
		private System.Windows.Forms.PropertyGrid pgSpecialData;
		private System.Windows.Forms.PictureBox pbPreview;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.ImageList ilXY;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// There is no getter; each set also recomputes the Apply button state.
		/// </summary>
		public bool Changed
		{
			set
			{
				m_changed = value;
				// update apply button state
				SetApplyState();
			}
		}

		/// <summary>
		/// Cleared while updateViewPage loads the view controls, so the change events they raise
		/// neither push values back to the chart nor mark the form changed.
		/// </summary>
		private bool update = true;

		/// <summary>
		/// Original bounds of the preview box, captured in OnLoad; updatePreviewPicture shrinks the
		/// box within these each time, so they must stay the designer values.
		/// </summary>
		private System.Drawing.Point m_pbLocation = System.Drawing.Point.Empty;
		private System.Drawing.Size m_pbSize = System.Drawing.Size.Empty;

		public ChartWizardForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			C1.Util.Localization.C1Localizer.LocalizeForm(this, components);
		}

		public DialogResult RunWizard(IChartWizard chart)
		{
			this.m_chart = chart;
			// Step order; updatePages shows only pages[currentTab] in the tab control.
			this.pages = new TabPage[] {
										   tpGallery,
										   tpData,
										   tpView
									   };
			this.wizard_mode = true;
			this.Text = C1.Util.Localization.C1Localizer.GetString("Chart Wizard");
			this.btnApply.Text = C1.Util.Localization.C1Localizer.GetString("Finish");
			this.btnNext.Text = C1.Util.Localization.C1Localizer.GetString("Next >");
			this.btnBack.Visible = true;
			// In wizard mode Next only changes page, and Finish closes the dialog with OK.
			this.btnNext.DialogResult = System.Windows.Forms.DialogResult.None;
			this.btnApply.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.updatePages();
			return this.ShowDialog();
		}

		/// <summary>
		/// Keeps the designer layout: all three tabs, Back hidden, and Next labelled OK, which
		/// applies and closes with OK.
		/// </summary>
		public DialogResult RunPropPages(IChartWizard chart)
		{
			this.m_chart = chart;
			return this.ShowDialog();
		}

		/// <summary>
		/// Each image list holds normal icons followed by the same number of highlighted ones, so
		/// only the first half become items; 12 images give items "1" to "6" with image indexes 0
		/// to 5.
		/// </summary>
		private void initItems(ListView view, ImageList images)
		{
			view.Items.Clear();
			for (int i = 0; i < images.Images.Count / 2; i++)
			{
				ListViewItem item = view.Items.Add((i + 1).ToString());
				item.ImageIndex = i;
			}
			view.ArrangeIcons(ListViewAlignment.SnapToGrid);
			view.Scrollable = false;
			view.Scrollable = true;
		}

		/// <summary>
		/// Resets every item to its normal icon, moves the clicked one to its highlighted icon by
		/// adding the item count, then deselects it; with 6 items, clicking item 2 gives image
		/// index 8. The deselect fires this handler again with nothing selected, which does
		/// nothing.
		/// </summary>
		private void updateSelection(ListView view)
		{
			if (view.SelectedIndices.Count != 0)
			{
				for (int i = 0; i < view.Items.Count; i++)
				{
					view.Items[i].ImageIndex = i;
				}
				view.Items[view.SelectedIndices[0]].ImageIndex += view.Items.Count;
				view.Items[view.SelectedIndices[0]].Selected = false;
			}
		}

		/// <summary>
		/// Finds the item marked by updateSelection, whose image index equals item count plus its
		/// position; returns -1 when none is marked.
		/// </summary>
		private int getSelection(ListView view)
		{
			for (int i = 0; i < view.Items.Count; i++)
			{
				if (view.Items[i].ImageIndex == view.Items.Count + i)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// n is the type's row in lvTypes. Selecting that row first refills lvSubtypes for that
		/// type, so subtype item i exists before it is selected, and that selection is recorded
		/// through updateSelection.
		/// </summary>
		private WizardProps findInArray(WizardProps[] props, int n)
		{
			for (int i = 0; i < props.Length; i++)
			{
				if (m_chart.Test(props[i]))
				{
					lvTypes.EnsureVisible(n);
					lvTypes.Items[n].Selected = true;
					lvSubtypes.Items[i].Selected = true;
					return props[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Tables are checked in gallery order, Line through Polar, and the first entry the chart
		/// passes wins; null leaves no gallery choice.
		/// </summary>
		private WizardProps findInGallery()
		{
			WizardProps props = null;
			props = findInArray(propLine, 0);
			if (props != null)
			{
				return props;
			}
			props = findInArray(propXY, 1);
			if (props != null)
			{
				return props;
			}
			props = findInArray(propBar, 2);
			if (props != null)
			{
				return props;
			}
			props = findInArray(propArea, 3);
			if (props != null)
			{
				return props;
			}
			props = findInArray(propPie, 4);
			if (props != null)
			{
				return props;
			}
			props = findInArray(propStock, 5);
			if (props != null)
			{
				return props;
			}
			props = findInArray(propPolar, 6);
			if (props != null)
			{
				return props;
			}
			return null;
		}

		protected override void OnLoad(System.EventArgs e)
		{
			columnHeader2.Width = 100; //less because of appearing vertical scrollbar
			base.OnLoad(e);

			this.tbInfo.Text = "";
			// The entry matching the chart as loaded; Apply stays disabled until a different entry
			// is chosen or something changes.
			this.cur_props = findInGallery();
			// Selecting the first node raises AfterSelect, which loads that element's title
			// settings into the view controls.
			this.tvElements.SelectedNode = this.tvElements.Nodes[0];
			this.SetApplyState();
			// Captured before any preview is drawn, since drawing resizes the box.
			m_pbLocation = pbPreview.Location;
			m_pbSize = pbPreview.Size;

			// When no table matched, the Line type is shown so the subtype list is filled.
			if(lvTypes.SelectedItems.Count == 0)
				lvTypes.Items[0].Selected = true;
		}
		private void lvSubtypes_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			updateSelection(this.lvSubtypes);
			this.updateInfo();
			this.SetApplyState();
		}

		/// <summary>
		/// Refilling lvSubtypes drops any marked subtype, so props is null until a subtype is
		/// picked again. A change that leaves no row selected only updates the info text and
		/// button.
		/// </summary>
		private void lvTypes_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lvTypes.SelectedIndices.Count != 0)
			{
				switch (lvTypes.SelectedIndices[0])
				{
					case 0:
						this.lvSubtypes.SmallImageList = this.ilLine;
						this.initItems(this.lvSubtypes, this.ilLine);
						break;
					case 1:
						this.lvSubtypes.SmallImageList = this.ilXY;
						this.initItems(this.lvSubtypes, this.ilXY);
						break;
					case 2:
						this.lvSubtypes.SmallImageList = this.ilBar;
						this.initItems(this.lvSubtypes, this.ilBar);
						break;
					case 3:
						this.lvSubtypes.SmallImageList = this.ilArea;
						this.initItems(this.lvSubtypes, this.ilArea);
						break;
					case 4:
						this.lvSubtypes.SmallImageList = this.ilPie;
						this.initItems(this.lvSubtypes, this.ilPie);
						break;
					case 5:
						this.lvSubtypes.SmallImageList = this.ilStock;
						this.initItems(this.lvSubtypes, this.ilStock);
						break;
					case 6:
						this.lvSubtypes.SmallImageList = this.ilPolar;
						this.initItems(this.lvSubtypes, this.ilPolar);
						break;
				}
			}
			this.updateInfo();
			this.SetApplyState();
		}

		/// <summary>
		/// Maps the selected type row and the marked subtype position to a table entry; either one
		/// missing leaves props null.
		/// </summary>
		private void updateProps()
		{
			this.props = null;
			if (lvTypes.SelectedIndices.Count != 0)
			{
				int n = this.getSelection(lvSubtypes);
				if (n >= 0)
				{
					switch (lvTypes.SelectedIndices[0])
					{
						case 0:
							this.props = propLine[n];
							break;
						case 1:
							this.props = propXY[n];
							break;
						case 2:
							this.props = propBar[n];
							break;
						case 3:
							this.props = propArea[n];
							break;
						case 4:
							this.props = propPie[n];
							break;
						case 5:
							this.props = propStock[n];
							break;
						case 6:
							this.props = propPolar[n];
							break;
					}
				}
			}
		}

		/// <summary>
		/// Info text appears only while the first tab is selected and a subtype is chosen.
		/// </summary>
		private void updateInfo()
		{
			if (this.tabControl1.SelectedIndex == 0) // gallery selected
			{
				this.updateProps();
				if (props != null)
				{
					this.tbInfo.Text = props.getInfo();
				}
				else
				{
					this.tbInfo.Text = "";
				}
			}
			else
			{
				this.tbInfo.Text = "";
			}
		}

		private void updateDataPage()
		{
			this.m_chart.GetChartType();
			this.updateProps();
			if (props != null)
			{
				ChartType type = props.ChartType;
			}
			// The chart fills the grid with chart-type-specific data settings; the grid is hidden
			// when it is given no object.
			m_chart.SetDataObject(pgSpecialData);
			pgSpecialData.Visible = (pgSpecialData.SelectedObject != null);
		}

		private void updatePages()
		{
			// Only the current step's page stays in the tab control, so prepareTab sees it as the
			// selected tab.
			this.tabControl1.TabPages.Clear();
			this.tabControl1.TabPages.Add(pages[currentTab]);
			this.prepareTab();
			// With three pages, step 0 disables Back and step 2 disables Next; on the last step
			// Finish becomes the accept button and takes focus.
			this.btnBack.Enabled = (currentTab > 0);
			this.btnNext.Enabled = (currentTab < pages.Length - 1);
			if (this.btnNext.Enabled)
			{
				this.AcceptButton = btnNext;
			}
			else
			{
				this.AcceptButton = btnApply;
				this.btnApply.Select();
			}
		}
		
		private void updateViewPage()
		{
			this.update = false;
			String text = string.Empty;
			int compass = 0;
			bool visible = true;

			// The chart fills pgStyle and returns the text, visibility and position of the element
			// named by the node text; the position index follows cbCompass's North, South, East,
			// West order.
			m_chart.GetTitleParameters(this.tvElements.SelectedNode.Text, this.pgStyle, out text, out visible, out compass);
			this.tbText.Text = text;
			this.cbVisible.Checked = visible;
			this.cbCompass.SelectedIndex = compass;
			this.update = true;
		}

		private void updatePreview()
		{
			// Skipped while updateViewPage is loading values, which would otherwise be written
			// straight back.
			if (! update)
				return;

			m_chart.UpdateTitle(this.tvElements.SelectedNode.Text, this.tbText.Text, this.cbVisible.Checked, this.cbCompass.SelectedIndex);
			updatePreviewPicture();
		}

		private void updateViewToChart()
		{
			updatePreviewPicture();
		}

		private void prepareTab()
		{
			// Entering View or Data applies the gallery choice to the chart first, so the preview
			// and series reflect it; the Test check avoids reapplying when the chart already
			// matches.
			if (tpView.Equals(tabControl1.SelectedTab))
			{
				updateProps();
				if (this.props != null && !this.m_chart.Test(this.props))
				{
					this.m_chart.Apply(this.props);
				}
				updatePreviewPicture();
			}
			if (tpData.Equals(tabControl1.SelectedTab))
			{
				updateProps();
				if (this.props != null && !this.m_chart.Test(this.props))
				{
					this.m_chart.Apply(this.props);
				}
				// The previous series selection is kept and clamped to the new list; with 3 names
				// and index 3 selected before, index 2 is selected. An empty list gives -1, which
				// clears the selection.
				string[] names = m_chart.SetupSeries();
				int oldNum = this.lbSer.SelectedIndex;
				if (oldNum == -1)
					oldNum = 0;
				if (oldNum >= names.Length)
					oldNum = names.Length - 1;
				lbSer.Items.Clear();
				for (int i = 0; i < names.Length; i++)
				{
					lbSer.Items.Add(names[i]);
				}
				lbSer.SelectedIndex = oldNum;
				lbSer.Refresh();
				updateDataPage();
			}
		}

		/// <summary>
		/// Wizard mode always enables Finish. Otherwise Apply is enabled when the chosen entry
		/// differs from cur_props, or, with no cur_props, when the chart does not pass it; failing
		/// those, it follows m_changed.
		/// </summary>
		private void SetApplyState()
		{
			if (this.wizard_mode)
			{
				this.btnApply.Enabled = true;
				return;
			}
			updateProps();
			if (props != null)
			{
				if (cur_props != null)
				{
					if (!Object.ReferenceEquals(props, cur_props))
					{
						this.btnApply.Enabled = true;
						return;
					}
				}
				else if (!this.m_chart.Test(this.props))
				{
					this.btnApply.Enabled = true;
					return;
				}
			}
			if (this.m_changed)
			{
				this.btnApply.Enabled = true;
			}
			else
			{
				this.btnApply.Enabled = false;
			}
		}

		private void updatePreviewPicture()
		{
			// The chart renders an image into the stream at the box's current size, and the box is
			// then refitted to the image's aspect ratio within the original bounds.
			MemoryStream stream = new MemoryStream();
			m_chart.DrawImage(stream, pbPreview.Width, pbPreview.Height);
			System.Drawing.Image img = System.Drawing.Image.FromStream(stream);

			float imgRatio = (float)img.Width / (float)img.Height;
			float pbRatio = (float)m_pbSize.Width / (float)m_pbSize.Height;
			// For a 200x100 image in the 192x228 bounds, imgRatio 2.0 exceeds pbRatio 0.842, so
			// the box becomes 192 wide and 228*0.842/2.0 = 96 high, moved down (228-96)/2 = 66 to
			// center it.
			if(imgRatio > pbRatio)
			{
				pbPreview.Width = m_pbSize.Width;
				pbPreview.Height = (int)(m_pbSize.Height * pbRatio / imgRatio);
				pbPreview.Left = m_pbLocation.X;
				pbPreview.Top = m_pbLocation.Y + (m_pbSize.Height - pbPreview.Height) / 2;
			}
			else
			{
				pbPreview.Width = (int)(m_pbSize.Width * imgRatio / pbRatio);
				pbPreview.Height = m_pbSize.Height;
				pbPreview.Left = m_pbLocation.X + (m_pbSize.Width - pbPreview.Width) / 2;
				pbPreview.Top = m_pbLocation.Y;
			}
			pbPreview.Image = img;
			stream.Close();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem(new string[] {
																													   "Line"}, 0, System.Drawing.SystemColors.WindowText, System.Drawing.SystemColors.Window, new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204))));
			System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem(new string[] {
																													   "XY-plot"}, 1, System.Drawing.SystemColors.WindowText, System.Drawing.SystemColors.Window, new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204))));
			System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem(new string[] {
																													   "Bar"}, 2, System.Drawing.SystemColors.WindowText, System.Drawing.SystemColors.Window, new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204))));
			System.Windows.Forms.ListViewItem listViewItem4 = new System.Windows.Forms.ListViewItem(new string[] {
																													   "Area"}, 3, System.Drawing.SystemColors.WindowText, System.Drawing.SystemColors.Window, new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204))));
			System.Windows.Forms.ListViewItem listViewItem5 = new System.Windows.Forms.ListViewItem(new string[] {
																													   "Pie"}, 4, System.Drawing.SystemColors.WindowText, System.Drawing.SystemColors.Window, new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204))));
			System.Windows.Forms.ListViewItem listViewItem6 = new System.Windows.Forms.ListViewItem(new string[] {
																													   "Stock"}, 5, System.Drawing.SystemColors.WindowText, System.Drawing.SystemColors.Window, new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204))));
			System.Windows.Forms.ListViewItem listViewItem7 = new System.Windows.Forms.ListViewItem(new string[] {
																													   "Polar/Radar"}, 6, System.Drawing.SystemColors.WindowText, System.Drawing.SystemColors.Window, new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204))));
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ChartWizardForm));
			System.Windows.Forms.ListViewItem listViewItem8 = new System.Windows.Forms.ListViewItem(new string[] {
																													   "1"}, 0, System.Drawing.SystemColors.WindowText, System.Drawing.SystemColors.Window, new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204))));
			System.Windows.Forms.ListViewItem listViewItem9 = new System.Windows.Forms.ListViewItem(new string[] {
																													   "2"}, 1, System.Drawing.SystemColors.WindowText, System.Drawing.SystemColors.Window, new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204))));
			System.Windows.Forms.ListViewItem listViewItem10 = new System.Windows.Forms.ListViewItem(new string[] {
																														"3"}, 2, System.Drawing.SystemColors.WindowText, System.Drawing.SystemColors.Window, new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204))));
			System.Windows.Forms.ListViewItem listViewItem11 = new System.Windows.Forms.ListViewItem(new string[] {
																														"4"}, 3, System.Drawing.SystemColors.WindowText, System.Drawing.SystemColors.Window, new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204))));
			System.Windows.Forms.ListViewItem listViewItem12 = new System.Windows.Forms.ListViewItem(new string[] {
																														"5"}, 4, System.Drawing.SystemColors.WindowText, System.Drawing.SystemColors.Window, new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204))));
			this.btnApply = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.btnBack = new System.Windows.Forms.Button();
			this.tpGallery = new System.Windows.Forms.TabPage();
			this.label2 = new System.Windows.Forms.Label();
			this.lvTypes = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.ilChartTypes = new System.Windows.Forms.ImageList(this.components);
			this.lvSubtypes = new System.Windows.Forms.ListView();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.ilLine = new System.Windows.Forms.ImageList(this.components);
			this.label1 = new System.Windows.Forms.Label();
			this.tpData = new System.Windows.Forms.TabPage();
			this.pgSpecialData = new System.Windows.Forms.PropertyGrid();
			this.btnMoveSerDown = new System.Windows.Forms.Button();
			this.btnMoveSerUp = new System.Windows.Forms.Button();
			this.btnRemSer = new System.Windows.Forms.Button();
			this.btnAddSer = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.lbSer = new System.Windows.Forms.ListBox();
			this.pgSer = new System.Windows.Forms.PropertyGrid();
			this.tpView = new System.Windows.Forms.TabPage();
			this.panel2 = new System.Windows.Forms.Panel();
			this.pbPreview = new System.Windows.Forms.PictureBox();
			this.tabControl2 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.cbCompass = new System.Windows.Forms.ComboBox();
			this.tbText = new System.Windows.Forms.TextBox();
			this.cbVisible = new System.Windows.Forms.CheckBox();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.pgStyle = new System.Windows.Forms.PropertyGrid();
			this.tvElements = new System.Windows.Forms.TreeView();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tbInfo = new System.Windows.Forms.TextBox();
			this.ilBar = new System.Windows.Forms.ImageList(this.components);
			this.ilArea = new System.Windows.Forms.ImageList(this.components);
			this.ilPie = new System.Windows.Forms.ImageList(this.components);
			this.ilStock = new System.Windows.Forms.ImageList(this.components);
			this.ilPolar = new System.Windows.Forms.ImageList(this.components);
			this.ilArrowButtons = new System.Windows.Forms.ImageList(this.components);
			this.ilXY = new System.Windows.Forms.ImageList(this.components);
			this.tpGallery.SuspendLayout();
			this.tpData.SuspendLayout();
			this.tpView.SuspendLayout();
			this.panel2.SuspendLayout();
			this.tabControl2.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnApply
			// 
			this.btnApply.Location = new System.Drawing.Point(304, 314);
			this.btnApply.Name = "btnApply";
			this.btnApply.TabIndex = 14;
			this.btnApply.Text = "Apply";
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Location = new System.Drawing.Point(4, 298);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(384, 4);
			this.panel1.TabIndex = 16;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(12, 314);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 11;
			this.btnCancel.Text = "Cancel";
			// 
			// btnNext
			// 
			this.btnNext.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.btnNext.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnNext.Location = new System.Drawing.Point(196, 314);
			this.btnNext.Name = "btnNext";
			this.btnNext.TabIndex = 13;
			this.btnNext.Text = "OK";
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// btnBack
			// 
			this.btnBack.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.btnBack.Location = new System.Drawing.Point(118, 314);
			this.btnBack.Name = "btnBack";
			this.btnBack.TabIndex = 12;
			this.btnBack.Text = "< Back";
			this.btnBack.Visible = false;
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			// 
			// tpGallery
			// 
			this.tpGallery.Controls.Add(this.label2);
			this.tpGallery.Controls.Add(this.lvTypes);
			this.tpGallery.Controls.Add(this.lvSubtypes);
			this.tpGallery.Controls.Add(this.label1);
			this.tpGallery.Location = new System.Drawing.Point(4, 22);
			this.tpGallery.Name = "tpGallery";
			this.tpGallery.Size = new System.Drawing.Size(376, 238);
			this.tpGallery.TabIndex = 0;
			this.tpGallery.Text = "Gallery";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(128, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 16);
			this.label2.TabIndex = 7;
			this.label2.Text = "Chart sub-type:";
			// 
			// lvTypes
			// 
			this.lvTypes.Alignment = System.Windows.Forms.ListViewAlignment.Default;
			this.lvTypes.BackColor = System.Drawing.SystemColors.Window;
			this.lvTypes.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lvTypes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					  this.columnHeader1});
			this.lvTypes.FullRowSelect = true;
			this.lvTypes.GridLines = true;
			this.lvTypes.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lvTypes.HideSelection = false;
			this.lvTypes.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
																					listViewItem1,
																					listViewItem2,
																					listViewItem3,
																					listViewItem4,
																					listViewItem5,
																					listViewItem6,
																					listViewItem7});
			this.lvTypes.Location = new System.Drawing.Point(4, 32);
			this.lvTypes.MultiSelect = false;
			this.lvTypes.Name = "lvTypes";
			this.lvTypes.Size = new System.Drawing.Size(120, 200);
			this.lvTypes.SmallImageList = this.ilChartTypes;
			this.lvTypes.TabIndex = 4;
			this.lvTypes.View = System.Windows.Forms.View.Details;
			this.lvTypes.SelectedIndexChanged += new System.EventHandler(this.lvTypes_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Width = 100;
			// 
			// ilChartTypes
			// 
			this.ilChartTypes.ImageSize = new System.Drawing.Size(16, 16);
			this.ilChartTypes.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilChartTypes.ImageStream")));
			this.ilChartTypes.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// lvSubtypes
			// 
			this.lvSubtypes.Alignment = System.Windows.Forms.ListViewAlignment.SnapToGrid;
			this.lvSubtypes.BackColor = System.Drawing.SystemColors.Window;
			this.lvSubtypes.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lvSubtypes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						 this.columnHeader2});
			this.lvSubtypes.GridLines = true;
			this.lvSubtypes.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lvSubtypes.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
																					   listViewItem8,
																					   listViewItem9,
																					   listViewItem10,
																					   listViewItem11,
																					   listViewItem12});
			this.lvSubtypes.LabelWrap = false;
			this.lvSubtypes.Location = new System.Drawing.Point(132, 32);
			this.lvSubtypes.MultiSelect = false;
			this.lvSubtypes.Name = "lvSubtypes";
			this.lvSubtypes.Size = new System.Drawing.Size(240, 200);
			this.lvSubtypes.SmallImageList = this.ilLine;
			this.lvSubtypes.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lvSubtypes.TabIndex = 5;
			this.lvSubtypes.View = System.Windows.Forms.View.SmallIcon;
			this.lvSubtypes.SelectedIndexChanged += new System.EventHandler(this.lvSubtypes_SelectedIndexChanged);
			// 
			// columnHeader2
			// 
			this.columnHeader2.Width = 16;
			// 
			// ilLine
			// 
			this.ilLine.ImageSize = new System.Drawing.Size(16, 16);
			this.ilLine.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilLine.ImageStream")));
			this.ilLine.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 16);
			this.label1.TabIndex = 6;
			this.label1.Text = "Chart type:";
			// 
			// tpData
			// 
			this.tpData.Controls.Add(this.label3);
			this.tpData.Controls.Add(this.lbSer);
			this.tpData.Controls.Add(this.btnMoveSerUp);
			this.tpData.Controls.Add(this.btnMoveSerDown);
			this.tpData.Controls.Add(this.btnAddSer);
			this.tpData.Controls.Add(this.btnRemSer);
			this.tpData.Controls.Add(this.pgSpecialData);
			this.tpData.Controls.Add(this.pgSer);
			this.tpData.Location = new System.Drawing.Point(4, 22);
			this.tpData.Name = "tpData";
			this.tpData.Size = new System.Drawing.Size(376, 238);
			this.tpData.TabIndex = 1;
			this.tpData.Text = "Data";
			this.tpData.Visible = false;
			// 
			// pgSpecialData
			// 
			this.pgSpecialData.CommandsVisibleIfAvailable = true;
			this.pgSpecialData.HelpVisible = false;
			this.pgSpecialData.LargeButtons = false;
			this.pgSpecialData.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.pgSpecialData.Location = new System.Drawing.Point(4, 176);
			this.pgSpecialData.Name = "pgSpecialData";
			this.pgSpecialData.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
			this.pgSpecialData.Size = new System.Drawing.Size(160, 60);
			this.pgSpecialData.TabIndex = 8;
			this.pgSpecialData.Text = "PropertyGrid";
			this.pgSpecialData.ToolbarVisible = false;
			this.pgSpecialData.ViewBackColor = System.Drawing.SystemColors.Window;
			this.pgSpecialData.ViewForeColor = System.Drawing.SystemColors.WindowText;
			this.pgSpecialData.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.pgSpecialData_PropertyValueChanged);
			// 
			// btnMoveSerUp
			// 
			this.btnMoveSerUp.ImageIndex = 0;
			this.btnMoveSerUp.ImageList = this.ilArrowButtons;
			this.btnMoveSerUp.Location = new System.Drawing.Point(116, 4);
			this.btnMoveSerUp.Name = "btnMoveSerUp";
			this.btnMoveSerUp.Size = new System.Drawing.Size(20, 20);
			this.btnMoveSerUp.TabIndex = 4;
			this.btnMoveSerUp.Text = "";
			this.btnMoveSerUp.Click += new System.EventHandler(this.btnMoveSerUp_Click);
			// 
			// btnMoveSerDown
			// 
			this.btnMoveSerDown.ImageIndex = 1;
			this.btnMoveSerDown.ImageList = this.ilArrowButtons;
			this.btnMoveSerDown.Location = new System.Drawing.Point(144, 4);
			this.btnMoveSerDown.Name = "btnMoveSerDown";
			this.btnMoveSerDown.Size = new System.Drawing.Size(20, 20);
			this.btnMoveSerDown.TabIndex = 5;
			this.btnMoveSerDown.Text = "";
			this.btnMoveSerDown.Click += new System.EventHandler(this.btnMoveSerDown_Click);
			// 
			// btnRemSer
			// 
			this.btnRemSer.Location = new System.Drawing.Point(96, 132);
			this.btnRemSer.Name = "btnRemSer";
			this.btnRemSer.Size = new System.Drawing.Size(56, 20);
			this.btnRemSer.TabIndex = 7;
			this.btnRemSer.Text = "Remove";
			this.btnRemSer.Click += new System.EventHandler(this.btnRemSer_Click);
			// 
			// btnAddSer
			// 
			this.btnAddSer.Location = new System.Drawing.Point(16, 132);
			this.btnAddSer.Name = "btnAddSer";
			this.btnAddSer.Size = new System.Drawing.Size(56, 20);
			this.btnAddSer.TabIndex = 6;
			this.btnAddSer.Text = "Add";
			this.btnAddSer.Click += new System.EventHandler(this.btnAddSer_Click);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(4, 8);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(72, 16);
			this.label3.TabIndex = 2;
			this.label3.Text = "Data series";
			// 
			// lbSer
			// 
			this.lbSer.Location = new System.Drawing.Point(4, 28);
			this.lbSer.Name = "lbSer";
			this.lbSer.Size = new System.Drawing.Size(160, 95);
			this.lbSer.TabIndex = 3;
			this.lbSer.SelectedIndexChanged += new System.EventHandler(this.lbSer_SelectedIndexChanged);
			// 
			// pgSer
			// 
			this.pgSer.CommandsVisibleIfAvailable = true;
			this.pgSer.HelpVisible = false;
			this.pgSer.LargeButtons = false;
			this.pgSer.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.pgSer.Location = new System.Drawing.Point(168, 4);
			this.pgSer.Name = "pgSer";
			this.pgSer.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
			this.pgSer.Size = new System.Drawing.Size(208, 232);
			this.pgSer.TabIndex = 7;
			this.pgSer.Text = "propertyGrid1";
			this.pgSer.ToolbarVisible = false;
			this.pgSer.ViewBackColor = System.Drawing.SystemColors.Window;
			this.pgSer.ViewForeColor = System.Drawing.SystemColors.WindowText;
			this.pgSer.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.pgSer_PropertyValueChanged);
			// 
			// tpView
			// 
			this.tpView.Controls.Add(this.panel2);
			this.tpView.Controls.Add(this.tabControl2);
			this.tpView.Controls.Add(this.tvElements);
			this.tpView.Location = new System.Drawing.Point(4, 22);
			this.tpView.Name = "tpView";
			this.tpView.Size = new System.Drawing.Size(376, 238);
			this.tpView.TabIndex = 1;
			this.tpView.Text = "View";
			this.tpView.Visible = false;
			// 
			// panel2
			// 
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel2.Controls.Add(this.pbPreview);
			this.panel2.Location = new System.Drawing.Point(180, 4);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(196, 232);
			this.panel2.TabIndex = 7;
			// 
			// pbPreview
			// 
			this.pbPreview.Location = new System.Drawing.Point(0, 0);
			this.pbPreview.Name = "pbPreview";
			this.pbPreview.Size = new System.Drawing.Size(192, 228);
			this.pbPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pbPreview.TabIndex = 6;
			this.pbPreview.TabStop = false;
			// 
			// tabControl2
			// 
			this.tabControl2.Controls.Add(this.tabPage1);
			this.tabControl2.Controls.Add(this.tabPage2);
			this.tabControl2.Location = new System.Drawing.Point(0, 92);
			this.tabControl2.Name = "tabControl2";
			this.tabControl2.SelectedIndex = 0;
			this.tabControl2.Size = new System.Drawing.Size(176, 144);
			this.tabControl2.TabIndex = 5;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.cbCompass);
			this.tabPage1.Controls.Add(this.tbText);
			this.tabPage1.Controls.Add(this.cbVisible);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(168, 118);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Text";
			// 
			// cbCompass
			// 
			this.cbCompass.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbCompass.Items.AddRange(new object[] {
														   "North",
														   "South",
														   "East",
														   "West"});
			this.cbCompass.Location = new System.Drawing.Point(92, 12);
			this.cbCompass.MaxDropDownItems = 4;
			this.cbCompass.Name = "cbCompass";
			this.cbCompass.Size = new System.Drawing.Size(72, 21);
			this.cbCompass.TabIndex = 3;
			this.cbCompass.SelectedIndexChanged += new System.EventHandler(this.cbCompass_SelectedIndexChanged);
			// 
			// tbText
			// 
			this.tbText.Location = new System.Drawing.Point(4, 44);
			this.tbText.Multiline = true;
			this.tbText.Name = "tbText";
			this.tbText.Size = new System.Drawing.Size(160, 48);
			this.tbText.TabIndex = 1;
			this.tbText.Text = "";
			this.tbText.WordWrap = false;
			this.tbText.AcceptsReturn = true;
			this.tbText.TextChanged += new System.EventHandler(this.tbText_TextChanged);
			// 
			// cbVisible
			// 
			this.cbVisible.Location = new System.Drawing.Point(4, 8);
			this.cbVisible.Name = "cbVisible";
			this.cbVisible.Size = new System.Drawing.Size(72, 24);
			this.cbVisible.TabIndex = 2;
			this.cbVisible.Text = "Visible";
			this.cbVisible.CheckedChanged += new System.EventHandler(this.cbVisible_CheckedChanged);
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.pgStyle);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(168, 118);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Style";
			// 
			// pgStyle
			// 
			this.pgStyle.CommandsVisibleIfAvailable = true;
			this.pgStyle.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pgStyle.HelpVisible = false;
			this.pgStyle.LargeButtons = false;
			this.pgStyle.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.pgStyle.Location = new System.Drawing.Point(0, 0);
			this.pgStyle.Name = "pgStyle";
			this.pgStyle.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
			this.pgStyle.Size = new System.Drawing.Size(168, 118);
			this.pgStyle.TabIndex = 3;
			this.pgStyle.Text = "propertyGrid1";
			this.pgStyle.ToolbarVisible = false;
			this.pgStyle.ViewBackColor = System.Drawing.SystemColors.Window;
			this.pgStyle.ViewForeColor = System.Drawing.SystemColors.WindowText;
			this.pgStyle.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.pgStyle_PropertyValueChanged);
			// 
			// tvElements
			// 
			this.tvElements.HideSelection = false;
			this.tvElements.ImageIndex = -1;
			this.tvElements.Location = new System.Drawing.Point(0, 4);
			this.tvElements.Name = "tvElements";
			this.tvElements.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
																				   new System.Windows.Forms.TreeNode("Header"),
																				   new System.Windows.Forms.TreeNode("Footer"),
																				   new System.Windows.Forms.TreeNode("Legend")});
			this.tvElements.SelectedImageIndex = -1;
			this.tvElements.Size = new System.Drawing.Size(176, 76);
			this.tvElements.TabIndex = 0;
			this.tvElements.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvElements_AfterSelect);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tpGallery);
			this.tabControl1.Controls.Add(this.tpData);
			this.tabControl1.Controls.Add(this.tpView);
			this.tabControl1.ItemSize = new System.Drawing.Size(44, 18);
			this.tabControl1.Location = new System.Drawing.Point(4, 6);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(384, 264);
			this.tabControl1.TabIndex = 15;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tbInfo
			// 
			this.tbInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tbInfo.Location = new System.Drawing.Point(8, 280);
			this.tbInfo.Name = "tbInfo";
			this.tbInfo.ReadOnly = true;
			this.tbInfo.Size = new System.Drawing.Size(376, 13);
			this.tbInfo.TabIndex = 17;
			this.tbInfo.TabStop = false;
			this.tbInfo.Text = "textBox1";
			// 
			// ilBar
			// 
			this.ilBar.ImageSize = new System.Drawing.Size(16, 16);
			this.ilBar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilBar.ImageStream")));
			this.ilBar.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// ilArea
			// 
			this.ilArea.ImageSize = new System.Drawing.Size(16, 16);
			this.ilArea.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilArea.ImageStream")));
			this.ilArea.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// ilPie
			// 
			this.ilPie.ImageSize = new System.Drawing.Size(16, 16);
			this.ilPie.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilPie.ImageStream")));
			this.ilPie.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// ilStock
			// 
			this.ilStock.ImageSize = new System.Drawing.Size(16, 16);
			this.ilStock.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilStock.ImageStream")));
			this.ilStock.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// ilPolar
			// 
			this.ilPolar.ImageSize = new System.Drawing.Size(16, 16);
			this.ilPolar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilPolar.ImageStream")));
			this.ilPolar.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// ilArrowButtons
			// 
			this.ilArrowButtons.ImageSize = new System.Drawing.Size(11, 11);
			this.ilArrowButtons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilArrowButtons.ImageStream")));
			this.ilArrowButtons.TransparentColor = System.Drawing.Color.White;
			// 
			// ilXY
			// 
			this.ilXY.ImageSize = new System.Drawing.Size(64, 64);
			this.ilXY.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilXY.ImageStream")));
			this.ilXY.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// ChartWizardForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(392, 343);
			this.Controls.Add(this.tbInfo);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnBack);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChartWizardForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Chart Properties";
			this.tpGallery.ResumeLayout(false);
			this.tpData.ResumeLayout(false);
			this.tpView.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.tabControl2.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Applies and records the gallery choice, redraws the preview, asks the chart to save its
		/// state, then clears Changed, which recomputes the button. In wizard mode this button is
		/// Finish and also closes the dialog with OK.
		/// </summary>
		private void btnApply_Click(object sender, System.EventArgs e)
		{
			this.updateProps();
			if (props != null)
			{
				this.m_chart.Apply(this.props);
				cur_props = props;
			}
			this.updateViewToChart();
			m_chart.SaveState();
			this.Changed = false;
		}

		private void btnBack_Click(object sender, System.EventArgs e)
		{
			// Back and Next only move between pages in wizard mode, and updatePages disables them
			// at the ends so currentTab stays within pages.
			if (this.wizard_mode)
			{
				currentTab--;
				updatePages();
			}
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			if (wizard_mode)
			{
				currentTab++;
				updatePages();
			}
			else
			{
				// In property-pages mode Next is the OK button: it applies here, and its
				// DialogResult then closes the dialog.
				this.btnApply_Click(sender, e);
			}
		}

		private void tvElements_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			updateViewPage();
		}

		private void cbVisible_CheckedChanged(object sender, System.EventArgs e)
		{
			// The update check ignores changes raised while updateViewPage fills the controls; the
			// same holds for the text and position handlers below.
			this.updatePreview();
			if (this.update)
				this.Changed = true;
		}

		private void tbText_TextChanged(object sender, System.EventArgs e)
		{
			this.updatePreview();
			if (this.update)
				this.Changed = true;
		}

		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			prepareTab();
		}

		private void cbCompass_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.updatePreview();
			if (this.update)
				this.Changed = true;
		}

		private void lbSer_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Shows the selected series in pgSer; Remove is enabled only while a series is
			// selected.
			if (lbSer.SelectedIndex != -1)
			{
				m_chart.SetSeriesObject(pgSer, lbSer.SelectedIndex);
				btnRemSer.Enabled = true;
			}
			else
				btnRemSer.Enabled = false;
		}

		private void btnMoveSerUp_Click(object sender, System.EventArgs e)
		{
			if(lbSer.SelectedIndex != -1 && lbSer.SelectedIndex > 0)
			{
				// MoveSeries gets the old index while the post-decrement moves the list selection
				// up with the series; prepareTab then rebuilds the list keeping that new index.
				m_chart.MoveSeries(lbSer.SelectedIndex--, true);
				prepareTab();
				Changed = true;
			}
		}

		private void btnMoveSerDown_Click(object sender, System.EventArgs e)
		{
			if(lbSer.SelectedIndex != -1 && lbSer.SelectedIndex < lbSer.Items.Count - 1)
			{
				// Same as moving up, but the selection follows the series down one row.
				m_chart.MoveSeries(lbSer.SelectedIndex++, false);
				prepareTab();
				Changed = true;
			}
		}

		private void btnAddSer_Click(object sender, System.EventArgs e)
		{
			// The series is added with the last computed gallery choice; selecting the new last
			// item shows it in pgSer.
			m_chart.AddSeries(props);
			this.prepareTab();
			Changed = true;
			lbSer.SelectedIndex = lbSer.Items.Count - 1;
		}

		private void btnRemSer_Click(object sender, System.EventArgs e)
		{
			if (lbSer.SelectedIndex != -1)
			{
				// prepareTab rebuilds the list and clamps the selection; when the list ends empty,
				// the grid is cleared and Remove disabled.
				m_chart.RemoveSeries(lbSer.SelectedIndex);
				prepareTab();
				Changed = true;
			}
			if (lbSer.SelectedIndex == -1)
			{
				pgSer.SelectedObject = null;
				btnRemSer.Enabled = false;
			}
		}

		private void pgSer_PropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
		{
			if (!_IsEqual(e.OldValue, e.ChangedItem.Value))
			{
				this.Changed = true;
				if (e.ChangedItem.Label.Equals("Label") && lbSer.SelectedIndex != -1)
				{
					// Renaming the Label property also updates the series name shown in the list.
					lbSer.Items[lbSer.SelectedIndex] = e.ChangedItem.Value.ToString();
				}
			}
		}

		private void pgStyle_PropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
		{
			// The preview is refreshed even if unchanged values came from the grid's own loading,
			// but Changed is set only outside updateViewPage.
			if (!_IsEqual(e.OldValue, e.ChangedItem.Value))
			{
				updatePreview();
				if (update)
					Changed = true;
			}
		}

		private void pgSpecialData_PropertyValueChanged(object sender, System.Windows.Forms.PropertyValueChangedEventArgs e)
		{
			if (e.OldValue != e.ChangedItem.Value)
			{
				Changed = true;
			}
		}

		private bool _IsEqual(object oldValue, object newValue)
		{
			// Values of the same type whose type name ends in "Color" and which have ToArgb are
			// equal when their ARGB values match, so a named red and the same red built from ARGB
			// count as equal. All other values compare by reference, so two boxed equal numbers
			// count as different.
			if (oldValue != null && newValue != null && oldValue.GetType().Equals(newValue.GetType()))
			{
				// effort for Color classes
				Type type = oldValue.GetType();
				if (type.Name.EndsWith("Color"))
				{
					MethodInfo mi = type.GetMethod("ToArgb");
					if (mi != null)
					{
						int oldArgb = (int)mi.Invoke(oldValue, null);
						int newArgb = (int)mi.Invoke(newValue, null);
						return oldArgb == newArgb;
					}
				}
			}
			return Object.ReferenceEquals(oldValue, newValue);
		}
	}
}

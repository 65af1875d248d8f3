/*
 * Shows a modal list of downloadable builds for one product. When the dialog is shown, it asks
 * UpdateEngine for the product's URLs and adds a grid row for each URL that matches the build
 * pattern. Closing with OK downloads the URL of every selected row into _targetFolder. The folder
 * button and the Download menu item both set OK and close, so every download runs inside
 * OnClosing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace LorvoVik
{
	public partial class ProductBuildsDialog : BaseForm
	{
		#region Private fields
		private Product _p;
		private string _targetFolder = null;
		private static Regex s_buildParser = null;
		#endregion
		#region Constructor and Initialization
		public ProductBuildsDialog() : base()
		{
			InitializeComponent();

			C1.C1Preview.Localization.StringsManager.LocalizeControl(typeof(Strings), this, typeof(ProductBuildsDialog));
			fgUrls.Cols[GridCols.Build].Caption = Strings.ProductBuildsDialog.fgUrls.Col1;
			fgUrls.Cols[GridCols.Url].Caption = Strings.ProductBuildsDialog.fgUrls.Col2;
			this.lblStatus.Text = Strings.ProductBuildsDialog.StatusStart;
			DialogResult = DialogResult.None;

			s_buildParser = new Regex(@".+_(\d+\.\d+\.\d+\.\d+).*\.zip", RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.Singleline);
        }

		#endregion

		#region Public interface
		public static void ShowProductBuilds(Product p)
		{
			if (p == null)
				return;

			using (ProductBuildsDialog dlg = new ProductBuildsDialog())
			{
				dlg._p = p;

				dlg.Text = string.Format(CultureInfo.InvariantCulture, Strings.ProductBuildsDialog.TitleFmt, p.Name);

				dlg.ShowDialog();
			}

		}

		#endregion

		#region Grid related
		private static class GridCols
		{
			public const int Build = 1;
			public const int Url = 2;
		}

		/// <summary>
		/// Application.DoEvents lets the grid repaint and the buttons respond while rows are added;
		/// the return value reports whether a DialogResult has been set meanwhile, which
		/// RefreshList does not check.
		/// </summary>
		private bool UrlAdded(string url)
		{
			var match = s_buildParser.Match(url);
			if(match != null && match.Success && match.Groups.Count == 2)
			{
				fgUrls.Rows.Add();
				fgUrls[fgUrls.Rows.Count - 1, GridCols.Build] = match.Groups[1].Value;
				fgUrls[fgUrls.Rows.Count - 1, GridCols.Url] = url;
				lblStatus.Text = string.Format(CultureInfo.InvariantCulture, Strings.ProductBuildsDialog.StatusFinalFmt, fgUrls.Rows.Count - fgUrls.Rows.Fixed);
			}
			Application.DoEvents();
			return DialogResult != System.Windows.Forms.DialogResult.None;
		}

		private void RefreshList()
		{
			// Dropping the row count to Fixed clears data rows but keeps the header, so "Count -
			// Fixed" is the number of listed builds.
			fgUrls.Rows.Count = fgUrls.Rows.Fixed;
			List<string> urls;

			var r = UpdateEngine.GetAvailableProductUrls(true, _p.Prefix, null, out urls);
			if (r.Code != UpdateEngine.ResultCodeEnum.Failed && urls != null)
			{
				foreach (var url in urls)
				{
					UrlAdded(url);
				}
			}
			lblStatus.Text = string.Format(CultureInfo.InvariantCulture, Strings.ProductBuildsDialog.StatusWorkingFmt, fgUrls.Rows.Count - fgUrls.Rows.Fixed);
			// On failure no rows are added, and the error box follows the status update so the
			// zero count is already visible.
			if (r.Code == UpdateEngine.ResultCodeEnum.Failed)
				MessageForm.Show(this, MessageForm.Caption.Error, string.Format(Strings.ProductBuildsDialog.ErrorGettingBuildsFmt, r.Message), MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		#endregion


		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			RefreshList();
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			// A failed download sets e.Cancel and keeps the dialog open; earlier rows were already
			// marked and deselected, so pressing OK again retries only the rows still selected.
			if(DialogResult == DialogResult.OK)
			{
				foreach (C1.Win.C1FlexGrid.Row r in fgUrls.Rows.Selected)
				{
					var url = r[GridCols.Url] as string;
					if (!string.IsNullOrEmpty(url))
					{
						if(!Utils.DownloadUrlToFile(url, _targetFolder, this))
						{
							e.Cancel = true;
							return;
						}
					}
					fgUrls.SetCellImage(r.Index, 0, Utils.Success);
					r.Selected = false;
				}
			}

		}

		private void btnChooseFolder_Click(object sender, EventArgs e)
		{
			var dlg = new FolderBrowserDialog();
			dlg.Description = Strings.ProductBuildsDialog.ChooseFolderCaption;
			if(dlg.ShowDialog(this) == DialogResult.OK)
			{
				_targetFolder = dlg.SelectedPath;
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		private void ctsmiDownload_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private void ctsmiCopyUrl_Click(object sender, EventArgs e)
		{
			try
			{
				// Copying needs exactly one selected row, matching how cmsGrid_Opening enables the
				// item; any clipboard exception is ignored.
				var rc = fgUrls.Rows.Selected;
				if (rc != null && rc.Count == 1 )
				{
					Clipboard.SetText(fgUrls[rc[0].Index, GridCols.Url] as string, TextDataFormat.Text);
				}
			}
			catch
			{
			}
		}

		private void cmsGrid_Opening(object sender, CancelEventArgs e)
		{
			var rc = fgUrls.Rows.Selected;
			ctsmiDownload.Enabled = rc != null && rc.Count > 0;
			ctsmiCopyUrl.Enabled = rc != null && rc.Count == 1;
			GridHelper.ShowContextMenu(fgUrls, cmsGrid);
		}
	}
}

/*
 * Shows a product's readme. The text is fetched through GetProductReadmeDialog, then shown in one
 * of three ways. Plain text goes into a read-only rich text box with font and find tools. HTML is
 * written to a temporary file for the embedded web viewer. Any other extension is handed to the
 * shell as a temp file, unless the shell marks that type as dangerous. The chosen font and the
 * font list are saved and restored through the form resolution params. Every font change ends in
 * rtbReadme_FontChanged, which keeps the toolbar in step with the actual font, and the HTML temp
 * file is deleted on close.
 */
namespace LorvoVik
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Globalization;
	using System.ComponentModel;
	using System.Xml.Serialization;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;

    public class ViewReadmeDialog : BaseForm
    {
		public ViewReadmeDialog()
		{
			InitializeComponent();
			
			// (re)Localize
			C1.C1Preview.Localization.StringsManager.LocalizeControl(typeof(Strings), this, typeof(ViewReadmeDialog));

			// add default fonts into list
			tscbFonts.Items.Add(rtbReadme.Font.FontFamily.Name);
			// Each generic family is added only if it is not already listed and has a regular
			// style, so the list holds no duplicates.
			if( ! tscbFonts.Items.Contains(FontFamily.GenericMonospace.Name) 
				&& FontFamily.GenericMonospace.IsStyleAvailable(FontStyle.Regular))
			{
				tscbFonts.Items.Add(FontFamily.GenericMonospace.Name);
			}
			if( ! tscbFonts.Items.Contains(FontFamily.GenericSansSerif.Name) 
				&& FontFamily.GenericSansSerif.IsStyleAvailable(FontStyle.Regular))
			{
				tscbFonts.Items.Add(FontFamily.GenericSansSerif.Name);
			}
			if( ! tscbFonts.Items.Contains(FontFamily.GenericSerif.Name) 
				&& FontFamily.GenericSerif.IsStyleAvailable(FontStyle.Regular))
			{
				tscbFonts.Items.Add(FontFamily.GenericSerif.Name);
			}

			// The designer sets the font before it subscribes to FontChanged, so the toolbar is
			// synced by hand here.
			rtbReadme_FontChanged(rtbReadme, EventArgs.Empty);
		}

        /// <summary>
        /// A sentinel item is placed in the font list only while it is dropped down. GetFont
        /// recognises it by comparing its localized ToString text.
        /// </summary>
        private class MoreFonts
		{
			public override string ToString()
			{
				return Strings.ViewReadmeDialog.MoreFonts;
			}
			public static MoreFonts Singleton = new MoreFonts();
		}

		/// <summary>
		/// Converts fonts to and from the string form stored in ResolutionParams.Font.
		/// </summary>
		private static TypeConverter s_FontConverter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(Font));
		/// <summary>
		/// Blocks re-entry into the parameterless UpdateFont. Selecting a newly added family there
		/// raises SelectedIndexChanged, which would call it again.
		/// </summary>
		private bool _inUpdateFont;

		/// <summary>
		/// True while HTML is shown. This switches the Save As filter and source and disables the
		/// font and find tools.
		/// </summary>
		private bool _isWebView = false;
		private string _filename;
		/// <summary>
		/// Temp copy of the HTML readme. It is the source for Save As in web mode and is deleted in
		/// OnClosed.
		/// </summary>
		private string _tempReadmeFile;

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			if( ! string.IsNullOrEmpty(_tempReadmeFile) )
			{
				Utils.DeleteFile(_tempReadmeFile);
			}
		}
		
		protected override Options.FormResolutionParams CreateFormResolutionParams()
		{
			return new ResolutionParams();
		}

		protected override void LoadFormResolutionParams(Options.FormResolutionParams frp)
		{
			base.LoadFormResolutionParams(frp);

			// Saved families are added only when missing. Any exception while parsing the saved
			// font is swallowed, which leaves the designer font in place.
			ResolutionParams params_ = frp as ResolutionParams;
			if( params_ != null )
			{
				try
				{
					if( params_.Fonts != null )
					{
						foreach( string font in params_.Fonts )
						{
							if( ! tscbFonts.Items.Contains(font) )
								tscbFonts.Items.Add(font);
						}
					}
						
					// Assigning the font raises FontChanged, which updates the toolbar text.
					rtbReadme.Font = s_FontConverter.ConvertFromString(params_.Font) as Font;
					if( ! tscbFonts.Items.Contains(rtbReadme.Font.FontFamily.Name) )
						tscbFonts.Items.Add(rtbReadme.Font.FontFamily.Name);
				}
				catch
				{
				}
			}
		}
		
		protected override void SaveFormResolutionParams(Options.FormResolutionParams frp)
		{
			base.SaveFormResolutionParams(frp);

			ResolutionParams params_ = frp as ResolutionParams;
			if( params_ != null )
			{
				params_.Font = s_FontConverter.ConvertToString(rtbReadme.Font);

				List<string> fonts = new List<string>();
				foreach( object fontItem in tscbFonts.Items )
				{
					// The sentinel object is not a string, so the cast drops it, and text equal to
					// its caption is skipped too.
					string font = fontItem as string;
					if( ( ! string.IsNullOrEmpty(font) )
						&& font != Strings.ViewReadmeDialog.MoreFonts )
						fonts.Add(font);
				}
				params_.Fonts = fonts.ToArray();
			}
		}

		[Serializable]
		[XmlType(TypeName="ViewReadmeDialog_ResolutionParams")]
		public class ResolutionParams : Options.FormResolutionParams
		{
			/// <summary>
			/// Holds the converter's string form of the font, stored as an XML attribute.
			/// </summary>
			[XmlAttribute]
			public string Font
			{
				get;
				set;
			}
			public string[] Fonts
			{
				get;
				set;
			}
		}
		
        public static void DoViewReadme(Product product, string filename,  Form owner)
        {
			// A new dialog is built for every request, so no state carries over between readmes.
			ViewReadmeDialog viewReadme = new ViewReadmeDialog();
			viewReadme.ViewReadme(product, filename, owner);
        }

        public void ViewReadme(Product product, string filename,  Form owner)
        {
			string readme;
			UpdateEngine.Result result = GetProductReadmeDialog.DoGetReadme(product, filename, out readme);
			// Every non-success result returns without showing the form, but only the Failed code
			// shows an error message.
			if( result.Code != UpdateEngine.ResultCodeEnum.Success )
			{
				if( result.Code == UpdateEngine.ResultCodeEnum.Failed )
				{
					MessageForm.Show(owner, MessageForm.Caption.Error,
						string.Format(Strings.ViewReadmeDialog.CantGetReadmeFmt, product.Name, result.Message),
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

				return;
			}

			_filename = filename;
			// The case is folded so that, for example, "README.TXT" takes the ".txt" branch.
			string ext = System.IO.Path.GetExtension(filename).ToLower();
			switch( ext )
			{
			case ".txt":
				rtbReadme.Text = readme;
				rtbReadme.Visible = true;
				webViewer.Visible = false;
				_isWebView = false;
				break;

			case ".htm":
			case ".html":
				_tempReadmeFile = MakeTempReadmeFile(readme, ".html");
				
				webViewer.Url = new Uri(_tempReadmeFile, UriKind.RelativeOrAbsolute);
				rtbReadme.Visible = false;
				webViewer.Visible = true;
				_isWebView = true;
				break;

			default:
				// AssocIsDangerous comes from shlwapi. When it reports the extension as dangerous,
				// nothing is opened. Otherwise the shell opens the temp file in its associated
				// program, launch errors are ignored, and this dialog is never shown.
				if( AssocIsDangerous(ext) )
				{
					return;
				}
				try
				{
					System.Diagnostics.Process.Start( MakeTempReadmeFile(readme, ext) );
				}
				catch
				{
				}
				return;
			}

			// Only the text and HTML branches reach here and show the form modelessly.
			UpdateButtons();
			Text = string.Format(Strings.ViewReadmeDialog.CaptionFmt, product.Name, filename);
			Show(owner);
        }

		[DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
		private static extern bool AssocIsDangerous(string pszAssoc);

		/// <summary>
		/// Writes the readme to the temp folder under a fresh GUID name with the given extension,
		/// returning null if the write fails.
		/// </summary>
		private static string MakeTempReadmeFile(string readme, string ext)
		{
			try
			{
				string tempReadmeFile = System.IO.Path.GetTempPath() + Guid.NewGuid().ToString() + ext;
				System.IO.File.WriteAllText(tempReadmeFile, readme);
				return tempReadmeFile;
			}
			catch
			{
			}
			return null;
		}

		private void UpdateButtons()
		{
			if( _isWebView )
			{
				tscbFonts.Enabled =
					tscbFontSize.Enabled = 
					tsbFontIncrease.Enabled = 
					tsbFontDecrease.Enabled = 
					tscbFind.Enabled = 
					tslFind.Enabled= false;
			}
			else
			{
				tscbFonts.Enabled =
					tscbFontSize.Enabled = 
					tsbFontIncrease.Enabled = 
					tsbFontDecrease.Enabled = 
					tscbFind.Enabled = 
					tslFind.Enabled= true;
				
				// Decrease stays enabled only above 6. From 8 a click gives 6 and then disables
				// the button; from 7 it still allows one step to 5.
				tsbFontDecrease.Enabled = rtbReadme.Font.Size > 6.0f;
			}
		}

		/// <summary>
		/// The font is applied, and a new family is appended and selected. Both the success and
		/// failure paths resync the toolbar, so it always shows the font actually in use.
		/// </summary>
		private void UpdateFont(Font font)
		{
			try
			{
				rtbReadme.Font = font;

				string fontName = rtbReadme.Font.FontFamily.Name;
				if( ! tscbFonts.Items.Contains(fontName) )
				{
					tscbFonts.Items.Add(fontName);
					tscbFonts.SelectedItem = tscbFonts.Items[tscbFonts.Items.Count - 1];
				}
				rtbReadme_FontChanged(rtbReadme, EventArgs.Empty);
			}
			catch
			{
				rtbReadme_FontChanged(rtbReadme, EventArgs.Empty);
			}
		}

		private void UpdateFont(string family, float size)
		{
			Font font = rtbReadme.Font;
			// Returns early when nothing changes. The new Font keeps the current style, unit,
			// charset and vertical flag. An invalid family or size makes the constructor throw,
			// and the handler then resets the toolbar text.
			if( family != font.FontFamily.Name || size != font.Size )
			{
				try
				{
					UpdateFont(new Font(family, size, font.Style,
						font.Unit, font.GdiCharSet, font.GdiVerticalFont));
				}
				catch
				{
					rtbReadme_FontChanged(rtbReadme, EventArgs.Empty);
				}
			}
		}

		private void UpdateFont(string family, string size)
		{
			float sizeValue;
			try
			{
				// The same culture formats the size in rtbReadme_FontChanged, so the text shown
				// round-trips. For example, "9.1234" becomes 9.12.
				sizeValue = float.Parse(size, NumberStyles.Float, CultureInfo.CurrentUICulture);
				sizeValue = (float)Math.Round(sizeValue, 2);
			}
			catch
			{
				// Unparseable size text keeps the current size, so only the family can change.
				sizeValue = rtbReadme.Font.Size;
			}
			UpdateFont(family, sizeValue);
		}

		private void UpdateFont(string family)
		{
			UpdateFont(family, rtbReadme.Font.Size);
		}

		private void UpdateFont()
		{
			if( _inUpdateFont)
				return;

			try
			{
				_inUpdateFont = true;

				// GetFont returns a font only on the "more fonts" path. Otherwise the family typed
				// or selected in the combo is used.
				Font font = GetFont();
				if( font != null )
					UpdateFont(font);
				else
					UpdateFont(GetFontName());
			}
			finally
			{
				_inUpdateFont = false;
			}
		}

		private Font GetFont()
		{
			// The combo counts as "more" when its text or selection is the sentinel caption, or
			// when it is empty.
			bool more = 
				tscbFonts.Text == Strings.ViewReadmeDialog.MoreFonts
				|| tscbFonts.SelectedItem as string == Strings.ViewReadmeDialog.MoreFonts
				|| string.IsNullOrEmpty(tscbFonts.Text);

			if( more )
			{
				fontDialog.Font = rtbReadme.Font;
				// The font dialog opens seeded with the current font. Cancel returns the current
				// font, so nothing visibly changes.
				if( fontDialog.ShowDialog() == DialogResult.OK )
				{
					return fontDialog.Font;
				}

				return rtbReadme.Font;
			}

			return null;
		}

		private string GetFontName()
		{
			return tscbFonts.Text;
		}

		/// <summary>
		/// KeyPreview is on, so the form sees these keys before the focused control does. Handled
		/// keys are suppressed so the control does not also act on them.
		/// </summary>
		private void ViewReadmeDialog_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter 
			if( e.KeyData == Keys.Return )
			{
				if( tscbFind.Focused && ! tscbFind.DroppedDown)
				{
					if( ! string.IsNullOrEmpty(tscbFind.Text) )
					{
						// Each new search term is kept in the drop-down as history.
						if( ! tscbFind.Items.Contains(tscbFind.Text) )
							tscbFind.Items.Add(tscbFind.Text);

						Find();
					}

					e.Handled = true;
					e.SuppressKeyPress = true;

					tsMain.Update();	// Помогает от слипания
					return;
				}

				if( tscbFonts.Focused && ! tscbFonts.DroppedDown )
				{
					rtbReadme.Focus();
					e.Handled = true;
					e.SuppressKeyPress = true;
					// Applying the font is deferred until after the focus change. The Leave
					// handler queues the same call, and the second run finds the font unchanged.
					BeginInvoke(new MethodInvoker(UpdateFont));
					return;
				}

				if( tscbFontSize.Focused && ! tscbFontSize.DroppedDown )
				{
					UpdateFont(rtbReadme.Font.FontFamily.Name, tscbFontSize.Text);
					rtbReadme.Focus();
					e.Handled = true;
					e.SuppressKeyPress = true;
					return;
				}
			}
			else if( e.KeyData == Keys.F3 ) // F3 
			{
				// F3 repeats the last search, or moves to the find box when it is empty.
				if( string.IsNullOrEmpty(tscbFind.Text) )
				{
					tscbFind.Focus();
				}
				else
				{
					Find();
				}

				e.Handled = true;
				e.SuppressKeyPress = true;
				return;
			}
			else if( e.KeyData == (Keys.F | Keys.Control) ) // Ctrl+F
			{
				tscbFind.Focus();
				e.Handled = true;
				e.SuppressKeyPress = true;
				return;
			}
			else if( e.KeyData == Keys.Escape )
			{
				// Esc Close
				if( ! rtbReadme.Focused )
				{
					rtbReadme.Focus();
				}
				else
				{
					Close();
				}
				e.Handled = true;
				e.SuppressKeyPress = true;
				return;
			}
		}

		/// <summary>
		/// The web viewer consumes keys itself, so Esc is caught here in web mode.
		/// </summary>
		private void webViewer_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			// Esc Close
			if( e.KeyCode == Keys.Escape )
				Close();
		}

		private void Find()
		{
			// ищем текст 
			int start = rtbReadme.SelectionStart + rtbReadme.SelectionLength; 
			int index = rtbReadme.Find(tscbFind.Text, start, RichTextBoxFinds.None);
			if( index < 0 )
			{
				// A first miss only reports FindFailed. A match selects text, and SelectionChanged
				// then overwrites the status with line and column. So a wrap to the start needs
				// two misses in a row.
				if( tsslStatus.Text != Strings.ViewReadmeDialog.FindFailed )
					tsslStatus.Text = Strings.ViewReadmeDialog.FindFailed;
				else
					rtbReadme.Find(tscbFind.Text, 0, RichTextBoxFinds.None);
			}
		}

		private void tscbFonts_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateFont();
		}

		private void tscbFonts_Leave(object sender, EventArgs e)
		{
			BeginInvoke(new MethodInvoker(UpdateFont));
		}

		private void tscbFonts_DropDown(object sender, EventArgs e)
		{
			// The sentinel is appended each time the list opens and removed in DropDownClosed; a
			// failed removal is ignored.
			tscbFonts.Items.Add(MoreFonts.Singleton);
		}

		private void tscbFonts_DropDownClosed(object sender, EventArgs e)
		{
			try
			{
				tscbFonts.Items.Remove(MoreFonts.Singleton);
			}
			catch
			{
			}
		}

		private void tscbFontSize_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateFont(rtbReadme.Font.FontFamily.Name, tscbFontSize.Text);
		}

		private void tscbFontSize_Leave(object sender, EventArgs e)
		{
			UpdateFont(rtbReadme.Font.FontFamily.Name, tscbFontSize.Text);
		}

		private void btnFontSizeIncrease_Click(object sender, EventArgs e)
		{
			// Steps by two units of the font, for example 9 to 11. The decrease button's enabled
			// state is refreshed through FontChanged.
			UpdateFont(rtbReadme.Font.FontFamily.Name, rtbReadme.Font.Size + 2.0f);
		}

		private void btnFontSizeDecrease_Click(object sender, EventArgs e)
		{
			UpdateFont(rtbReadme.Font.FontFamily.Name, rtbReadme.Font.Size - 2.0f);
		}

		private void rtbReadme_SelectionChanged(object sender, EventArgs e)
		{
			try
			{
				int pos = rtbReadme.SelectionStart;
				int lin = rtbReadme.GetLineFromCharIndex(pos);
				int col = pos - rtbReadme.GetFirstCharIndexFromLine(lin);

				tsslStatus.Text = string.Format(Strings.ViewReadmeDialog.LineColFmt, lin + 1, col + 1);
			}
			catch
			{
			}
		}

		private void rtbReadme_FontChanged(object sender, EventArgs e)
		{
			tscbFonts.Text = rtbReadme.Font.FontFamily.Name;
			// Showing SizeInPoints keeps the size box in points whatever unit the font uses.
			tscbFontSize.Text = rtbReadme.Font.SizeInPoints.ToString(CultureInfo.CurrentUICulture);
			UpdateButtons();
		}

		private void tsbSaveAs_Click(object sender, EventArgs e)
		{
			SaveFileDialog sd = new SaveFileDialog();
			sd.Filter = _isWebView
				? Strings.ViewReadmeDialog.SaveAsHtmlFilter
				: Strings.ViewReadmeDialog.SaveAsTextFilter;

			// The original readme name is suggested when one is known.
			sd.FileName = string.IsNullOrEmpty(_filename)
				? Strings.ViewReadmeDialog.DefaultSaveReadmeName
				: _filename;

			if( sd.ShowDialog(this) == DialogResult.OK )
			{
				try
				{
					// Web mode copies the temp HTML file over any existing target. Text mode
					// writes the box contents as plain text, and errors are reported in a message
					// box.
					if( _isWebView )
						System.IO.File.Copy(_tempReadmeFile, sd.FileName, true);
					else
						rtbReadme.SaveFile(sd.FileName, RichTextBoxStreamType.PlainText);
				}
				catch( Exception ex)
				{
					MessageForm.Show(this, MessageForm.Caption.Error,
						string.Format(Strings.ViewReadmeDialog.SaveFileErrFmt, ex.Message),
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewReadmeDialog));
			this.rtbReadme = new System.Windows.Forms.RichTextBox();
			this.fontDialog = new System.Windows.Forms.FontDialog();
			this.tsContainer = new System.Windows.Forms.ToolStripContainer();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.tsslStatus = new System.Windows.Forms.ToolStripStatusLabel();
			this.webViewer = new System.Windows.Forms.WebBrowser();
			this.tsMain = new System.Windows.Forms.ToolStrip();
			this.tsbSaveAs = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.tscbFonts = new System.Windows.Forms.ToolStripComboBox();
			this.tscbFontSize = new System.Windows.Forms.ToolStripComboBox();
			this.tsbFontIncrease = new System.Windows.Forms.ToolStripButton();
			this.tsbFontDecrease = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.tslFind = new System.Windows.Forms.ToolStripLabel();
			this.tscbFind = new System.Windows.Forms.ToolStripComboBox();
			this.tsContainer.BottomToolStripPanel.SuspendLayout();
			this.tsContainer.ContentPanel.SuspendLayout();
			this.tsContainer.TopToolStripPanel.SuspendLayout();
			this.tsContainer.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.tsMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// rtbReadme
			// 
			this.rtbReadme.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rtbReadme.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.rtbReadme.HideSelection = false;
			this.rtbReadme.Location = new System.Drawing.Point(0, 0);
			this.rtbReadme.Name = "rtbReadme";
			this.rtbReadme.ReadOnly = true;
			this.rtbReadme.Size = new System.Drawing.Size(867, 534);
			this.rtbReadme.TabIndex = 0;
			this.rtbReadme.Text = "";
			this.rtbReadme.SelectionChanged += new System.EventHandler(this.rtbReadme_SelectionChanged);
			this.rtbReadme.FontChanged += new System.EventHandler(this.rtbReadme_FontChanged);
			// 
			// fontDialog
			// 
			this.fontDialog.FontMustExist = true;
			// 
			// tsContainer
			// 
			// 
			// tsContainer.BottomToolStripPanel
			// 
			this.tsContainer.BottomToolStripPanel.Controls.Add(this.statusStrip1);
			// 
			// tsContainer.ContentPanel
			// 
			this.tsContainer.ContentPanel.Controls.Add(this.webViewer);
			this.tsContainer.ContentPanel.Controls.Add(this.rtbReadme);
			this.tsContainer.ContentPanel.Size = new System.Drawing.Size(867, 534);
			this.tsContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tsContainer.LeftToolStripPanelVisible = false;
			this.tsContainer.Location = new System.Drawing.Point(0, 0);
			this.tsContainer.Name = "tsContainer";
			this.tsContainer.RightToolStripPanelVisible = false;
			this.tsContainer.Size = new System.Drawing.Size(867, 581);
			this.tsContainer.TabIndex = 6;
			this.tsContainer.Text = "toolStripContainer1";
			// 
			// tsContainer.TopToolStripPanel
			// 
			this.tsContainer.TopToolStripPanel.Controls.Add(this.tsMain);
			// 
			// statusStrip1
			// 
			this.statusStrip1.Dock = System.Windows.Forms.DockStyle.None;
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsslStatus});
			this.statusStrip1.Location = new System.Drawing.Point(0, 0);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(867, 22);
			this.statusStrip1.TabIndex = 0;
			// 
			// tsslStatus
			// 
			this.tsslStatus.Name = "tsslStatus";
			this.tsslStatus.Size = new System.Drawing.Size(0, 17);
			// 
			// webViewer
			// 
			this.webViewer.AllowNavigation = false;
			this.webViewer.AllowWebBrowserDrop = false;
			this.webViewer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.webViewer.Location = new System.Drawing.Point(0, 0);
			this.webViewer.MinimumSize = new System.Drawing.Size(20, 20);
			this.webViewer.Name = "webViewer";
			this.webViewer.ScriptErrorsSuppressed = true;
			this.webViewer.Size = new System.Drawing.Size(867, 534);
			this.webViewer.TabIndex = 7;
			this.webViewer.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.webViewer_PreviewKeyDown);
			// 
			// tsMain
			// 
			this.tsMain.Dock = System.Windows.Forms.DockStyle.None;
			this.tsMain.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbSaveAs,
            this.toolStripSeparator2,
            this.tscbFonts,
            this.tscbFontSize,
            this.tsbFontIncrease,
            this.tsbFontDecrease,
            this.toolStripSeparator1,
            this.tslFind,
            this.tscbFind});
			this.tsMain.Location = new System.Drawing.Point(3, 0);
			this.tsMain.Name = "tsMain";
			this.tsMain.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
			this.tsMain.Size = new System.Drawing.Size(486, 25);
			this.tsMain.TabIndex = 3;
			// 
			// tsbSaveAs
			// 
			this.tsbSaveAs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbSaveAs.Image = ((System.Drawing.Image)(resources.GetObject("tsbSaveAs.Image")));
			this.tsbSaveAs.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbSaveAs.Name = "tsbSaveAs";
			this.tsbSaveAs.Size = new System.Drawing.Size(23, 22);
			this.tsbSaveAs.Tag = "";
			this.tsbSaveAs.Text = "Save As...";
			this.tsbSaveAs.ToolTipText = "Save readme as text file...";
			this.tsbSaveAs.Click += new System.EventHandler(this.tsbSaveAs_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
			// 
			// tscbFonts
			// 
			this.tscbFonts.AutoSize = false;
			this.tscbFonts.Margin = new System.Windows.Forms.Padding(1, 0, 3, 0);
			this.tscbFonts.Name = "tscbFonts";
			this.tscbFonts.Size = new System.Drawing.Size(160, 23);
			this.tscbFonts.ToolTipText = "Change font face";
			this.tscbFonts.DropDown += new System.EventHandler(this.tscbFonts_DropDown);
			this.tscbFonts.DropDownClosed += new System.EventHandler(this.tscbFonts_DropDownClosed);
			this.tscbFonts.SelectedIndexChanged += new System.EventHandler(this.tscbFonts_SelectedIndexChanged);
			this.tscbFonts.Leave += new System.EventHandler(this.tscbFonts_Leave);
			// 
			// tscbFontSize
			// 
			this.tscbFontSize.AutoSize = false;
			this.tscbFontSize.Items.AddRange(new object[] {
            "6",
            "7",
            "8",
            "9",
            "10",
            "11",
            "12",
            "14",
            "16"});
			this.tscbFontSize.Margin = new System.Windows.Forms.Padding(1, 0, 3, 0);
			this.tscbFontSize.Name = "tscbFontSize";
			this.tscbFontSize.Size = new System.Drawing.Size(60, 23);
			this.tscbFontSize.ToolTipText = "Change font size";
			this.tscbFontSize.SelectedIndexChanged += new System.EventHandler(this.tscbFontSize_SelectedIndexChanged);
			this.tscbFontSize.Leave += new System.EventHandler(this.tscbFontSize_Leave);
			// 
			// tsbFontIncrease
			// 
			this.tsbFontIncrease.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbFontIncrease.Image = ((System.Drawing.Image)(resources.GetObject("tsbFontIncrease.Image")));
			this.tsbFontIncrease.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbFontIncrease.Margin = new System.Windows.Forms.Padding(0, 1, 3, 2);
			this.tsbFontIncrease.Name = "tsbFontIncrease";
			this.tsbFontIncrease.Size = new System.Drawing.Size(23, 22);
			this.tsbFontIncrease.Text = "toolStripButton1";
			this.tsbFontIncrease.ToolTipText = "Increase font size";
			this.tsbFontIncrease.Click += new System.EventHandler(this.btnFontSizeIncrease_Click);
			// 
			// tsbFontDecrease
			// 
			this.tsbFontDecrease.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbFontDecrease.Image = ((System.Drawing.Image)(resources.GetObject("tsbFontDecrease.Image")));
			this.tsbFontDecrease.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbFontDecrease.Margin = new System.Windows.Forms.Padding(0, 1, 3, 2);
			this.tsbFontDecrease.Name = "tsbFontDecrease";
			this.tsbFontDecrease.Size = new System.Drawing.Size(23, 22);
			this.tsbFontDecrease.Text = "toolStripButton2";
			this.tsbFontDecrease.ToolTipText = "Decrease font size";
			this.tsbFontDecrease.Click += new System.EventHandler(this.btnFontSizeDecrease_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// tslFind
			// 
			this.tslFind.Margin = new System.Windows.Forms.Padding(12, 1, 0, 2);
			this.tslFind.Name = "tslFind";
			this.tslFind.Size = new System.Drawing.Size(33, 22);
			this.tslFind.Text = "Find:";
			// 
			// tscbFind
			// 
			this.tscbFind.Name = "tscbFind";
			this.tscbFind.Size = new System.Drawing.Size(121, 25);
			this.tscbFind.ToolTipText = "Find text";
			// 
			// ViewReadmeDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(867, 581);
			this.Controls.Add(this.tsContainer);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.Name = "ViewReadmeDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Readme";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ViewReadmeDialog_KeyDown);
			this.tsContainer.BottomToolStripPanel.ResumeLayout(false);
			this.tsContainer.BottomToolStripPanel.PerformLayout();
			this.tsContainer.ContentPanel.ResumeLayout(false);
			this.tsContainer.TopToolStripPanel.ResumeLayout(false);
			this.tsContainer.TopToolStripPanel.PerformLayout();
			this.tsContainer.ResumeLayout(false);
			this.tsContainer.PerformLayout();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.tsMain.ResumeLayout(false);
			this.tsMain.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.RichTextBox rtbReadme;
		private System.Windows.Forms.FontDialog fontDialog;
		private System.Windows.Forms.ToolStripContainer tsContainer;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripStatusLabel tsslStatus;
		private System.Windows.Forms.ToolStrip tsMain;
		private System.Windows.Forms.ToolStripComboBox tscbFonts;
		private System.Windows.Forms.ToolStripComboBox tscbFontSize;
		private System.Windows.Forms.ToolStripButton tsbFontIncrease;
		private System.Windows.Forms.ToolStripButton tsbFontDecrease;
		private System.Windows.Forms.ToolStripLabel tslFind;
		private System.Windows.Forms.ToolStripComboBox tscbFind;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton tsbSaveAs;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		/// <summary>
		/// Shares the content panel with rtbReadme; ViewReadme makes exactly one of the two
		/// visible.
		/// </summary>
		private System.Windows.Forms.WebBrowser webViewer;
    }
}

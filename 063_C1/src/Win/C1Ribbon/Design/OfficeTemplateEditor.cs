/*
 * Splits a tooltip-style content HTML string into separate fields and writes the edited fields
 * back. The fields are top image, title, top separator, body, bottom separator, bottom image and
 * subtitle. BindSettings must run first: it stores the TemplateSource and wires the change
 * handlers. RefreshFromSettings then fills both image lists and parses the host's ContentHtml into
 * the controls. After that, every edit goes through FormatHtml, which rebuilds ContentHtml from
 * all fields at once. Two flags are shared across the handlers: _initializing stops writes back
 * while the controls are being populated, and _processing stops ImageChanged from re-entering when
 * it changes a combo selection itself.
 */
namespace C1.Win.C1Ribbon.Design
{
  using System;
  using System.Text;
  using System.Drawing;
  using System.Collections;
  using System.Windows.Forms;
  using System.ComponentModel;
  using C1.Util.Design;
  using C1.Util.Localization;
  using C1.Win.C1Ribbon;


  /// <summary>
  /// Summary description for OfficeTemplate.
  /// </summary>
  internal class OfficeTemplateEditor : System.Windows.Forms.UserControl
  {
    /// <summary>
    /// Seven placeholders, each wrapped in parm tags, in this order: top image, title, top line,
    /// body, bottom line, bottom image, subtitle. GetContentPieces splits saved HTML on those tags,
    /// so ParseHtml's piece indexes 0 to 6 must keep matching this order.
    /// </summary>
    private const string ContentTemplate =
"<table><tr>\r\n  <td><parm>{0}</parm></td>\r\n  <td><b><parm>{1}</parm></b></td>\r\n</tr></table>\r\n" +
"<parm>{2}</parm>\r\n<div style='margin:1 12'><parm>\r\n  {3}\r\n</parm></div>\r\n<parm>{4}</parm>\r\n" +
"<table><tr>\r\n  <td><parm>{5}</parm></td>\r\n  <td><b><parm>{6}</parm></b></td>\r\n</tr></table>";

    /// <summary>
    /// Selecting Hint1 opens the image picker, and Hint2 means no image. FormatImageHtml treats
    /// both as no image, so neither is ever written into the HTML.
    /// </summary>
    static string Hint1 = LocalizedStrings.GetString("(Add image...)");
    static string Hint2 = LocalizedStrings.GetString("(None)");

    /// <summary>
    /// Set by BindSettings. It supplies Host (ContentHtml, Images, ToolTip) and SelectImage, which
    /// every handler below dereferences.
    /// </summary>
    private TemplateSource _source;
    /// <summary>
    /// While true, FormatHtml does nothing, so filling controls from parsed HTML cannot overwrite
    /// ContentHtml with half-populated fields.
    /// </summary>
    private bool _initializing;
    /// <summary>
    /// Guards ImageChanged, since its own SelectedItem assignments raise SelectedIndexChanged
    /// again.
    /// </summary>
    private bool _processing;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private ComboBox topImageComboBox;
    private PictureBox topImagePictureBox;
    private CheckBox topLineCheckBox;
    private ComboBox bottomImageComboBox;
    private PictureBox bottomImagePictureBox;
    private CheckBox bottomLineCheckBox;
    private Label label1;
    private Label label2;
    private Label label3;
    private Label label4;
    private Label label5;
    private HtmlEditorTextBox titleHtmlBox;
    private HtmlEditorTextBox bodyHtmlBox;
    private HtmlEditorTextBox subtitleHtmlBox;

    public OfficeTemplateEditor()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();

      topLineCheckBox.Text = LocalizedStrings.GetString("To&p Separator");
      bottomLineCheckBox.Text = LocalizedStrings.GetString("B&ottom Separator");
      label1.Text = LocalizedStrings.GetString("&Title");
      label2.Text = LocalizedStrings.GetString("&Body Text");
      label3.Text = LocalizedStrings.GetString("&Subtitle");
      label4.Text = LocalizedStrings.GetString("&Image");
      label5.Text = LocalizedStrings.GetString("Subi&mage");
    }

    /// <summary>
    /// Handlers are attached here rather than in the constructor, so control changes made before a
    /// source exists never reach FormatHtml.
    /// </summary>
    internal void BindSettings(TemplateSource helper)
    {
      _source = helper;

      titleHtmlBox.TextChanged += new EventHandler(HtmlChanged);
      topLineCheckBox.CheckedChanged += new EventHandler(HtmlChanged);
      bodyHtmlBox.TextChanged += new EventHandler(HtmlChanged);
      bottomLineCheckBox.CheckedChanged += new EventHandler(HtmlChanged);
      subtitleHtmlBox.TextChanged += new EventHandler(HtmlChanged);
      topImageComboBox.SelectedIndexChanged += new EventHandler(ImageChanged);
      bottomImageComboBox.SelectedIndexChanged += new EventHandler(ImageChanged);

      // A single 8.25-point font in the message box family is shared by the three HTML boxes and
      // the control itself.
      Font uiFont = new Font(SystemFonts.MessageBoxFont.FontFamily, 8.25f);
      titleHtmlBox.Font = uiFont;
      bodyHtmlBox.Font = uiFont;
      subtitleHtmlBox.Font = uiFont;
      this.Font = uiFont;
    }

    /// <summary>
    /// The image lists are filled before parsing so that SelectImage can find the image keys
    /// referenced in the HTML.
    /// </summary>
    internal void RefreshFromSettings()
    {
      _initializing = true;
      FillImageList(topImageComboBox);
      FillImageList(bottomImageComboBox);
      ParseHtml(_source.Host.ContentHtml);
      _initializing = false;
    }

    private void HtmlChanged(object sender, EventArgs e)
    {
      this.FormatHtml();
    }

    /// <summary>
    /// Keeps the preview picture in sync with the selected key and rewrites the HTML. Choosing
    /// Hint1 first resolves to a real key or falls back to Hint2.
    /// </summary>
    private void ImageChanged(object sender, EventArgs e)
    {
      if (_processing)
      {
        return;
      }
      _processing = true;

      ComboBox cb = sender as ComboBox;
      // If the picker is cancelled (null), the combo falls back to Hint2. Otherwise a new key is
      // added to both lists and selected.
      if (cb.Text == Hint1)
      {
        ImageEntry item = this._source.SelectImage();
        if (item == null)
        {
          cb.SelectedItem = Hint2;
        }
        else
        {
          // Only the top list is checked, because both lists are always filled and extended
          // together.
          if (!this.topImageComboBox.Items.Contains(item.Key))
          {
            this.topImageComboBox.Items.Add(item.Key);
            this.bottomImageComboBox.Items.Add(item.Key);
          }
          cb.SelectedItem = item.Key;
        }
      }

      // Hint entries are not in the image collection, so IndexOf returns -1 for them and the
      // preview picture is cleared.
      C1.Win.C1Ribbon.ImageCollection ic = this._source.Host.Images;
      if (sender == this.topImageComboBox)
      {
        int i = ic.IndexOf(this.topImageComboBox.Text);
        this.topImagePictureBox.Image = (i >= 0) ? ic[i].Image : null;
      }
      else if (sender == this.bottomImageComboBox)
      {
        int i = ic.IndexOf(this.bottomImageComboBox.Text);
        this.bottomImagePictureBox.Image = (i >= 0) ? ic[i].Image : null;
      }

      this.FormatHtml();
      _processing = false;
    }

    /// <summary>
    /// Hints go in first and keys after them, but both combos have Sorted set, so their final
    /// positions follow the sort order.
    /// </summary>
    private void FillImageList(ComboBox cb)
    {
      cb.Items.Clear();
      cb.Items.Add(Hint2);
      cb.Items.Add(Hint1);
      foreach (ImageEntry item in _source.Host.Images)
      {
        cb.Items.Add(item.Key);
      }
    }

    /// <summary>
    /// When every field except the body is empty, ContentHtml is just the body text, with no
    /// template markup. For example, body "Hi" with everything else blank stores "Hi". Add title
    /// "T" and the full template is used, with "T" in slot 1.
    /// </summary>
    private void FormatHtml()
    {
      if (!_initializing)
      {
        string line = null;
        if (topLineCheckBox.Checked || bottomLineCheckBox.Checked)
        {
          line = FormatHorizontalLineHtml();
        }

        string topImageHtml = FormatImageHtml(topImageComboBox.Text);
        string titleHtml = titleHtmlBox.Text;
        // An unchecked separator yields an empty piece, and ParseHtml reads an empty piece 2 or 4
        // as unchecked.
        string topLineHtml = topLineCheckBox.Checked ? line : string.Empty;
        string bodyHtml = bodyHtmlBox.Text;
        string bottomLineHtml = bottomLineCheckBox.Checked ? line : string.Empty;
        string bottomImageHtml = FormatImageHtml(bottomImageComboBox.Text);
        string subtitleHtml = subtitleHtmlBox.Text;
        if (topImageHtml.Length == 0 && titleHtml.Length == 0 && topLineHtml.Length == 0 && bottomLineHtml.Length == 0 && 
            bottomImageHtml.Length == 0 && subtitleHtml.Length == 0)
        {
          _source.Host.ContentHtml = bodyHtml;
        }
        else
        {
          string contentHtml = ContentTemplate;
        string contentHtml2;
          contentHtml2 = string.Format(contentHtml,
            topImageHtml, 
            titleHtml, 
            topLineHtml,
            bodyHtml,
            bottomLineHtml,
            bottomImageHtml,
            subtitleHtml);
          _source.Host.ContentHtml = contentHtml2;
        }
      }
    }

    /// <summary>
    /// Uses the tooltip's border colour if a border is set, otherwise black. RGB 255,0,0 gives
    /// "#ff0000". Pure black and pure white are replaced by the keywords "darker" and "lighter".
    /// </summary>
    private string FormatHorizontalLineHtml()
    {
      ToolTipSettings tts = _source.Host.ToolTip;
      Color c = tts.Border ? tts.BorderColor : Color.Black;
      string hex = string.Format("#{0:x2}{1:x2}{2:x2}", c.R, c.G, c.B);
      if (hex == "#000000") hex = "darker";
      if (hex == "#ffffff") hex = "lighter";
      return string.Format("<hr noshade size=1 style='margin:2' color={0}>", hex);
    }

    private string FormatImageHtml(string value)
    {
      if (string.IsNullOrEmpty(value) || value == Hint2 || value == Hint1)
      {
        return string.Empty;
      }
      else
      {
        return string.Format("<img src='res://{0}'>", value);
      }
    }

    /// <summary>
    /// Content with no parm pieces is treated as plain body text, and every other field is reset.
    /// The flag is set here as well, so a direct call also avoids write-backs.
    /// </summary>
    private void ParseHtml(string content)
    {
      ArrayList pieces = GetContentPieces(content);

      _initializing = true;

      if (pieces.Count == 0)
      {
        this.topImageComboBox.SelectedItem = Hint2;
        this.bottomImageComboBox.SelectedItem = Hint2;
        this.titleHtmlBox.Text = string.Empty;
        this.topLineCheckBox.Checked = false;
        this.bottomLineCheckBox.Checked = false;
        this.subtitleHtmlBox.Text = string.Empty;
        this.bodyHtmlBox.Text = content;
      }
      else
      {
        SelectImage(this.topImageComboBox, GetPiece(pieces, 0));
        this.titleHtmlBox.Text = GetPiece(pieces, 1);
        this.topLineCheckBox.Checked = (!string.IsNullOrEmpty(GetPiece(pieces, 2)));
        this.bodyHtmlBox.Text = GetPiece(pieces, 3);
        this.bottomLineCheckBox.Checked = (!string.IsNullOrEmpty(GetPiece(pieces, 4)));
        SelectImage(this.bottomImageComboBox, GetPiece(pieces, 5));
        this.subtitleHtmlBox.Text = GetPiece(pieces, 6);
      }

      _initializing = false;
    }

    /// <summary>
    /// Collects the text between each parm opening tag and the next closing tag, and stops at the
    /// first opening tag without a match. The offset 6 is the length of the opening tag. For
    /// example, "&lt;parm&gt;a&lt;/parm&gt;&lt;parm&gt;b&lt;/parm&gt;" gives ["a","b"].
    /// </summary>
    private ArrayList GetContentPieces(string content)
    {
      ArrayList pieces = new ArrayList();
      for (int i = 0; i >= 0; i++)
      {
        i = content.IndexOf("<parm>", i);
        if (i < 0)
        {
          break;
        }
        int j = content.IndexOf("</parm>", i);
        if (j < 0)
        {
          break;
        }
        string s = content.Substring(i + 6, j - i - 6);
        pieces.Add(s);
      }
      return pieces;
    }

    /// <summary>
    /// A missing index yields an empty string rather than an error. Trimming removes the line
    /// breaks and indentation the template puts around the body.
    /// </summary>
    private string GetPiece(IList pieces, int index)
    {
      if (index >= pieces.Count)
      {
        return string.Empty;
      }
      return ((string)pieces[index]).Trim();
    }

    private void SelectImage(ComboBox cb, string value)
    {
      int i = value.IndexOf("'res://");
      if (i > -1)
      {
        int j = value.IndexOf("'", i + 1);
        if (j > -1)
        {
          value = value.Substring(i + 7, j - i - 7);
          if (cb.Items.Contains(value))
          {
            cb.SelectedItem = value;
          }
        }
      }
      if (cb.SelectedIndex < 0)
      {
        cb.SelectedItem = Hint2;
      }
    }

    #region Component Designer generated code

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.titleHtmlBox = new HtmlEditorTextBox();
      this.bodyHtmlBox = new HtmlEditorTextBox();
      this.subtitleHtmlBox = new HtmlEditorTextBox();
      this.topImageComboBox = new System.Windows.Forms.ComboBox();
      this.topImagePictureBox = new System.Windows.Forms.PictureBox();
      this.topLineCheckBox = new System.Windows.Forms.CheckBox();
      this.bottomImageComboBox = new System.Windows.Forms.ComboBox();
      this.bottomImagePictureBox = new System.Windows.Forms.PictureBox();
      this.bottomLineCheckBox = new System.Windows.Forms.CheckBox();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.topImagePictureBox)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.bottomImagePictureBox)).BeginInit();
      this.SuspendLayout();
      // 
      // titleHtmlBox
      // 
      this.titleHtmlBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.titleHtmlBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.titleHtmlBox.Location = new System.Drawing.Point(84, 6);
      this.titleHtmlBox.Name = "titleHtmlBox";
      this.titleHtmlBox.Size = new System.Drawing.Size(232, 20);
      this.titleHtmlBox.TabIndex = 1;
      // 
      // bodyHtmlBox
      // 
      this.bodyHtmlBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.bodyHtmlBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.bodyHtmlBox.Location = new System.Drawing.Point(84, 82);
      this.bodyHtmlBox.Multiline = true;
      this.bodyHtmlBox.Name = "bodyHtmlBox";
      this.bodyHtmlBox.Size = new System.Drawing.Size(232, 81);
      this.bodyHtmlBox.TabIndex = 6;
      // 
      // subtitleHtmlBox
      // 
      this.subtitleHtmlBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.subtitleHtmlBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.subtitleHtmlBox.Location = new System.Drawing.Point(84, 191);
      this.subtitleHtmlBox.Name = "subtitleHtmlBox";
      this.subtitleHtmlBox.Size = new System.Drawing.Size(232, 20);
      this.subtitleHtmlBox.TabIndex = 9;
      // 
      // topImageComboBox
      // 
      this.topImageComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.topImageComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.topImageComboBox.FormattingEnabled = true;
      this.topImageComboBox.Location = new System.Drawing.Point(84, 33);
      this.topImageComboBox.Name = "topImageComboBox";
      this.topImageComboBox.Size = new System.Drawing.Size(232, 21);
      this.topImageComboBox.Sorted = true;
      this.topImageComboBox.TabIndex = 3;
      // 
      // topImagePictureBox
      // 
      this.topImagePictureBox.Location = new System.Drawing.Point(61, 33);
      this.topImagePictureBox.Name = "topImagePictureBox";
      this.topImagePictureBox.Size = new System.Drawing.Size(21, 21);
      this.topImagePictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
      this.topImagePictureBox.TabIndex = 18;
      this.topImagePictureBox.TabStop = false;
      // 
      // topLineCheckBox
      // 
      this.topLineCheckBox.AutoSize = true;
      this.topLineCheckBox.Location = new System.Drawing.Point(84, 60);
      this.topLineCheckBox.Name = "topLineCheckBox";
      this.topLineCheckBox.Size = new System.Drawing.Size(98, 17);
      this.topLineCheckBox.TabIndex = 4;
      this.topLineCheckBox.UseVisualStyleBackColor = true;
      // 
      // bottomImageComboBox
      // 
      this.bottomImageComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.bottomImageComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.bottomImageComboBox.FormattingEnabled = true;
      this.bottomImageComboBox.Location = new System.Drawing.Point(84, 218);
      this.bottomImageComboBox.Name = "bottomImageComboBox";
      this.bottomImageComboBox.Size = new System.Drawing.Size(232, 21);
      this.bottomImageComboBox.Sorted = true;
      this.bottomImageComboBox.TabIndex = 11;
      // 
      // bottomImagePictureBox
      // 
      this.bottomImagePictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.bottomImagePictureBox.Location = new System.Drawing.Point(61, 218);
      this.bottomImagePictureBox.Name = "bottomImagePictureBox";
      this.bottomImagePictureBox.Size = new System.Drawing.Size(21, 21);
      this.bottomImagePictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
      this.bottomImagePictureBox.TabIndex = 17;
      this.bottomImagePictureBox.TabStop = false;
      // 
      // bottomLineCheckBox
      // 
      this.bottomLineCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.bottomLineCheckBox.AutoSize = true;
      this.bottomLineCheckBox.Location = new System.Drawing.Point(84, 169);
      this.bottomLineCheckBox.Name = "bottomLineCheckBox";
      this.bottomLineCheckBox.Size = new System.Drawing.Size(117, 17);
      this.bottomLineCheckBox.TabIndex = 7;
      this.bottomLineCheckBox.UseVisualStyleBackColor = true;
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(3, 8);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(28, 13);
      this.label1.TabIndex = 0;
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(3, 84);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(56, 13);
      this.label2.TabIndex = 5;
      // 
      // label3
      // 
      this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(3, 193);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(47, 13);
      this.label3.TabIndex = 8;
      // 
      // label4
      // 
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(3, 36);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(38, 13);
      this.label4.TabIndex = 2;
      // 
      // label5
      // 
      this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(3, 221);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(58, 13);
      this.label5.TabIndex = 10;
      // 
      // OfficeTemplateEditor
      // 
      this.Controls.Add(this.bottomImageComboBox);
      this.Controls.Add(this.subtitleHtmlBox);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.topImageComboBox);
      this.Controls.Add(this.bottomLineCheckBox);
      this.Controls.Add(this.titleHtmlBox);
      this.Controls.Add(this.topLineCheckBox);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.topImagePictureBox);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.bodyHtmlBox);
      this.Controls.Add(this.bottomImagePictureBox);
      this.Name = "OfficeTemplate";
      this.Size = new System.Drawing.Size(322, 245);
      ((System.ComponentModel.ISupportInitialize)(this.topImagePictureBox)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.bottomImagePictureBox)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion    

    #endregion
  }
}

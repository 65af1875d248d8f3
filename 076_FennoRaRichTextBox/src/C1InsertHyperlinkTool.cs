using FennoRa.RichTextBox.Documents;
using FennoRa.RichTextBox.Resources;
using FennoRa.Toolbar;
using System;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.RichTextBox
{
    public class C1InsertHyperlinkTool : C1ButtonTool
    {
        // Setup the tool.
        public C1InsertHyperlinkTool()
        {
            this.DefaultStyleKey = typeof(C1InsertHyperlinkTool);
            ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Insert_InsertHyperlink);
        }

        protected override void OnClick()
        {
            // Without an attached box there is no selection to seed the dialog or to edit.
            if (this.RichTextBox == null)
                return;
            var dialog = new C1HyperlinkDialog()
            {
                Text = this.RichTextBox.Selection.Text
            };
            var window = CreateWindow(dialog, FennoRa_RichTextBox_Toolbar.Insert_InsertHyperlink);
            // The window is closed first, so it goes away whether or not a link is made.
            dialog.Completed += (sender, e) =>
            {
                window.Close();
                if (string.IsNullOrEmpty(dialog.Text) || string.IsNullOrEmpty(dialog.Url))
                    return;
                Uri url = null;
                try
                {
                    url = new Uri(dialog.Url, UriKind.Absolute);
                }
                catch (UriFormatException)
                {
                    try
                    {
                        // A bare host name without a scheme fails the first parse and succeeds
                        // with the prefix; if this second parse also fails, an error naming the
                        // entry is shown and nothing is inserted.
                        url = new Uri("http://" + dialog.Url, UriKind.Absolute);
                    }
                    catch (UriFormatException)
                    {
                        C1MessageBox.Show(string.Format(FennoRa_RichTextBox_Toolbar.Insert_InsertHyperlink_InvalidURL, dialog.Url), FennoRa_RichTextBox_Toolbar.Insert_InsertHyperlink, C1MessageBoxIcon.Error);
                        return;
                    }
                }
                using (new DocumentHistoryGroup(this.RichTextBox.DocumentHistory))
                {
                    // If the user changed the text, the selection is deleted and replaced by a new
                    // run holding the dialog text, and that run is linked and then selected.
                    // Otherwise the existing selection is linked in place.
                    if (this.RichTextBox.Selection.Text != dialog.Text)
                    {
                        this.RichTextBox.Selection.Delete(true, false);
                        var newText = new C1Run() { Text = dialog.Text };
                        this.RichTextBox.Selection.Start.InsertInline(newText);
                        newText.ContentRange.MakeHyperlink(url, dialog.TargetName);
                        this.RichTextBox.Selection = newText.ContentRange;
                    }
                    else
                        this.RichTextBox.Selection.MakeHyperlink(url, dialog.TargetName);
                }
                this.RichTextBox.Focus();
            };
            window.ShowModal();
        }

        /// <summary>
        /// All the work happens in OnClick, so the range action is empty.
        /// </summary>
        protected override void Do(C1TextRange range)
        {
        }
    }
}

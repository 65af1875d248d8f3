using System;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.RichTextBox
{
    /// <summary>
    /// Asks for the text, the address and the target frame of a hyperlink. Its template binds
    /// text boxes to <see cref="Text"/>, <see cref="Url"/> and <see cref="TargetName"/>; the OK
    /// button raises <see cref="Completed"/>, the Cancel button raises it with the address cleared,
    /// so nothing is inserted.
    /// </summary>
    [TemplatePart(Name = OKButtonElementName, Type = typeof(Button))]
    [TemplatePart(Name = CancelButtonElementName, Type = typeof(Button))]
    public class C1HyperlinkDialog : Control
    {
        internal const string OKButtonElementName = "OKButton";
        internal const string CancelButtonElementName = "CancelButton";

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(C1HyperlinkDialog), null);

        public static readonly DependencyProperty UrlProperty =
            DependencyProperty.Register("Url", typeof(string), typeof(C1HyperlinkDialog), null);

        public static readonly DependencyProperty TargetNameProperty =
            DependencyProperty.Register("TargetName", typeof(string), typeof(C1HyperlinkDialog), null);

        public C1HyperlinkDialog()
        {
            DefaultStyleKey = typeof(C1HyperlinkDialog);
        }

        /// <summary>Gets or sets the text that shows the link.</summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>Gets or sets the address the link goes to.</summary>
        public string Url
        {
            get { return (string)GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }

        /// <summary>Gets or sets the frame or window the link opens in.</summary>
        public string TargetName
        {
            get { return (string)GetValue(TargetNameProperty); }
            set { SetValue(TargetNameProperty, value); }
        }

        /// <summary>Occurs when the user closes the dialog.</summary>
        public event EventHandler Completed;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var ok = GetTemplateChild(OKButtonElementName) as Button;
            if (ok != null)
                ok.Click += (s, e) => OnCompleted();
            var cancel = GetTemplateChild(CancelButtonElementName) as Button;
            if (cancel != null)
                cancel.Click += (s, e) => { Url = null; OnCompleted(); };
        }

        private void OnCompleted()
        {
            if (Completed != null)
                Completed(this, EventArgs.Empty);
        }
    }
}

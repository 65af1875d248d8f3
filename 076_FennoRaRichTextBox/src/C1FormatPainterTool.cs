using System;
using System.Windows;
using System.Windows.Controls;
using FennoRa.Toolbar;
using FennoRa.RichTextBox.Resources;

namespace FennoRa.RichTextBox
{
    /// <summary>
    /// Represents a Format Paste tool for the C1Toolbar control.
    /// </summary>
    public class C1FormatPainterTool : C1ToolbarToggleButton
    {
        #region Properties
        /// <summary>
        /// Gets or sets the <see cref="C1RichTextBox"/> instance that associated with this tool.
        /// </summary>
        public C1RichTextBox RichTextBox
        {
            get { return (C1RichTextBox)GetValue(RichTextBoxProperty); }
            set { SetValue(RichTextBoxProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="RichTextBox"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RichTextBoxProperty = C1RichTextTool.RegisterProperty(typeof(C1FormatPainterTool));
        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1FormatPainterTool"/> class.
        /// </summary>
        public C1FormatPainterTool()
        {
            C1RichTextTool.Initialize(this, RichTextBoxProperty);
            DefaultStyleKey = typeof(C1FormatPainterTool);
            ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.FormatPainter);
            // Copying happens when the button becomes checked; pasting waits for the next
            // completed mouse selection.
            Checked += OnChecked;
        }
        void OnChecked(object sender, RoutedEventArgs e)
        {
            if (RichTextBox != null)
            {
                // Captures the formatting of the selection at the moment the button is checked.
                RichTextBox.FormatCopy();
                // Removing the handler before adding it stops repeated checks from subscribing
                // twice, which would paste twice.
                RichTextBox.MouseSelectionCompleted -= OnMouseSelection;
                RichTextBox.MouseSelectionCompleted += OnMouseSelection;
            }
        }
        void OnMouseSelection(object sender, EventArgs e)
        {
            if (RichTextBox != null)
            {
                // The handler stays subscribed after use but does nothing unless the button is
                // checked. Unchecking after one paste makes each check good for a single paste.
                if (IsChecked.HasValue && IsChecked.Value)
                {
                    // The paste and the refocus together form one undo step.
                    using (new Documents.DocumentHistoryGroup(RichTextBox.DocumentHistory))
                    {
                        RichTextBox.FormatPaste();
                        RichTextBox.Focus();
                    }
                    IsChecked = false;
                }
            }
        }
        #endregion
    }
}

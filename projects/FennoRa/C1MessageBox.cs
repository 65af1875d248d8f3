/*
 * Shows a message in a modal C1Window that is built anew for each call. The shorter Show overloads
 * fill in defaults and pass everything to the five-argument one, which makes a C1MessageBoxContent
 * the window's content and hooks the window's Closed event. When the template is applied, the
 * content finds its named buttons and hooks them. A click on one of them stores its result in the
 * enclosing window's DialogResult and closes that window, and the Closed handler then passes that
 * value to the caller's callback. The Button property decides which buttons are visible, and
 * C1PromptBoxContent reuses all of this to ask for a line of text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FennoRa
{
    /// <summary>
    /// Shows a message in a modal <see cref="C1Window"/>; the call returns at once and the
    /// callback gets the button that closed the box.
    /// </summary>
    public static class C1MessageBox
    {
        public static void Show(string message)
        {
            Show(message, string.Empty, C1MessageBoxButton.OK, C1MessageBoxIcon.None, null);
        }

        public static void Show(string message, string caption, C1MessageBoxButton button)
        {
            Show(message, caption, button, C1MessageBoxIcon.None, null);
        }

        public static void Show(string message, string caption, C1MessageBoxIcon icon)
        {
            Show(message, caption, C1MessageBoxButton.OK, icon, null);
        }

        public static void Show(string message, string caption, C1MessageBoxIcon icon, Action<MessageBoxResult> callback)
        {
            Show(message, caption, C1MessageBoxButton.OK, icon, callback);
        }

        /// <summary>
        /// All other overloads call this one. A null callback means the result is dropped, and the
        /// window has no minimize or maximize button and cannot be resized.
        /// </summary>
        public static void Show(string message, string caption, C1MessageBoxButton button, C1MessageBoxIcon icon, Action<MessageBoxResult> callback)
        {
            var window = new C1Window
            {
                Header = caption,
                ShowMinimizeButton = false,
                ShowMaximizeButton = false,
                IsResizable = false,
                Content = new C1MessageBoxContent { Message = message, Button = button, Icon = icon },
            };
            // DialogResult is read only when the window closes, so the callback sees the value
            // that OnButtonClick stored just before it called Close.
            window.Closed += (s, e) =>
            {
                if (callback != null)
                {
                    callback(window.DialogResult);
                }
            };
            // Centring comes before ShowModal so the window first appears in its final place.
            window.CenterOnScreen();
            window.ShowModal();
        }
    }

    /// <summary>
    /// The content of a <see cref="C1MessageBox"/>: the icon, the message and the buttons; a
    /// button sets the result of the window that holds the content and closes it.
    /// </summary>
    [TemplatePart(Name = "OKButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "CancelButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "YesButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "NoButton", Type = typeof(ButtonBase))]
    public class C1MessageBoxContent : Control
    {
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(C1MessageBoxContent), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(C1MessageBoxIcon), typeof(C1MessageBoxContent), new PropertyMetadata(C1MessageBoxIcon.None));
        /// <summary>
        /// The change callback keeps button visibility in step when Button is set after the
        /// template exists. Before that, GetTemplateChild finds nothing and UpdateButtons does
        /// nothing, which is why OnApplyTemplate calls it again.
        /// </summary>
        public static readonly DependencyProperty ButtonProperty = DependencyProperty.Register("Button", typeof(C1MessageBoxButton), typeof(C1MessageBoxContent), new PropertyMetadata(C1MessageBoxButton.OK, (s, e) => ((C1MessageBoxContent)s).UpdateButtons()));

        public C1MessageBoxContent()
        {
            DefaultStyleKey = typeof(C1MessageBoxContent);
        }

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public C1MessageBoxIcon Icon
        {
            get { return (C1MessageBoxIcon)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public C1MessageBoxButton Button
        {
            get { return (C1MessageBoxButton)GetValue(ButtonProperty); }
            set { SetValue(ButtonProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Each named part is hooked to its own fixed result. UpdateButtons runs after the
            // hooks so the new template's buttons get the visibility for the current Button value.
            Hook("OKButton", MessageBoxResult.OK);
            Hook("CancelButton", MessageBoxResult.Cancel);
            Hook("YesButton", MessageBoxResult.Yes);
            Hook("NoButton", MessageBoxResult.No);
            UpdateButtons();
        }

        /// <summary>
        /// Sets the result of the window that holds the content, then closes it.
        /// </summary>
        protected virtual void OnButtonClick(MessageBoxResult result)
        {
            // If no C1Window is found above this content, a button click does nothing at all.
            var window = VTreeHelper.GetParentOfType(this, typeof(C1Window)) as C1Window;
            if (window != null)
            {
                window.DialogResult = result;
                window.Close();
            }
        }

        /// <summary>
        /// A missing part, or a part with that name that is not a ButtonBase, simply gets no
        /// handler. Each lambda captures its own result value.
        /// </summary>
        private void Hook(string name, MessageBoxResult result)
        {
            var button = GetTemplateChild(name) as ButtonBase;
            if (button != null)
            {
                button.Click += (s, e) => OnButtonClick(result);
            }
        }

        /// <summary>
        /// OK shows OK; OKCancel shows OK and Cancel; YesNo shows Yes and No; YesNoCancel shows
        /// Yes, No and Cancel. Any other value hides all four buttons.
        /// </summary>
        private void UpdateButtons()
        {
            var b = Button;
            Show("OKButton", b == C1MessageBoxButton.OK || b == C1MessageBoxButton.OKCancel);
            Show("CancelButton", b == C1MessageBoxButton.OKCancel || b == C1MessageBoxButton.YesNoCancel);
            Show("YesButton", b == C1MessageBoxButton.YesNo || b == C1MessageBoxButton.YesNoCancel);
            Show("NoButton", b == C1MessageBoxButton.YesNo || b == C1MessageBoxButton.YesNoCancel);
        }

        private void Show(string name, bool visible)
        {
            var element = GetTemplateChild(name) as UIElement;
            if (element != null)
            {
                // Collapsed rather than Hidden, so hidden buttons take no room in the layout.
                element.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }

    /// <summary>
    /// The content of a prompt box: a message box whose user types a text.
    /// </summary>
    public class C1PromptBoxContent : C1MessageBoxContent
    {
        /// <summary>
        /// BindsTwoWayByDefault means a template binding to Text, such as from a text box, sends
        /// the typed text back without declaring a two-way mode.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(C1PromptBoxContent), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public C1PromptBoxContent()
        {
            DefaultStyleKey = typeof(C1PromptBoxContent);
            // This local value overrides the OK default. Its change callback runs before any
            // template exists and does nothing, so the buttons are set later by OnApplyTemplate.
            Button = C1MessageBoxButton.OKCancel;
        }

        /// <summary>
        /// Gets or sets the text that the user types.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}

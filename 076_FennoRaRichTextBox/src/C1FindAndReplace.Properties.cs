/*
 * Declares the control's dependency properties. Setting RichTextBox or DropDown routes through
 * static callbacks to instance handlers that move event subscriptions from the old object to the
 * new one. IsMouseOver, which only this assembly can set, raises IsMouseOverChanged and refreshes
 * the visual state. ForceMouseOver also refreshes the state and can keep the MouseOver look while
 * the pointer is away.
 */
using System.Windows;
using System.Windows.Controls;


namespace FennoRa.RichTextBox
{
    public partial class C1FindAndReplace
    {

        public static readonly DependencyProperty RichTextBoxProperty =
            DependencyProperty.Register("RichTextBox", typeof(C1RichTextBox), typeof(C1FindAndReplace),
            new PropertyMetadata(new PropertyChangedCallback(OnRichTextBoxPropertyChanged)));

        public static readonly DependencyProperty DropDownProperty =
            DependencyProperty.Register("DropDown", typeof(C1DropDown), typeof(C1FindAndReplace),
            new PropertyMetadata(new PropertyChangedCallback(OnDropDownPropertyChanged)));

        public C1RichTextBox RichTextBox
        {
            get
            {
                return (C1RichTextBox)this.GetValue(RichTextBoxProperty);
            }
            set
            {
                SetValue(RichTextBoxProperty, value);
            }
        }

        /// <summary>
        /// Only the old editor is passed along. OnRichTextBoxChanged reads the new editor from the
        /// property, which already holds it when this callback runs.
        /// </summary>
        private static void OnRichTextBoxPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as C1FindAndReplace;
            var old = (C1RichTextBox)e.OldValue;
            control.OnRichTextBoxChanged(old);
        }

        public C1DropDown DropDown
        {
            get
            {
                return (C1DropDown)this.GetValue(DropDownProperty);
            }
            set
            {
                SetValue(DropDownProperty, value);
            }
        }

        /// <summary>
        /// Same pattern as the editor: the handler unhooks the old drop-down and hooks the current
        /// one.
        /// </summary>
        private static void OnDropDownPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as C1FindAndReplace;
            var old = (C1DropDown)e.OldValue;
            control.OnDropDownChanged(old);
        }

        public static readonly DependencyProperty IsMouseOverProperty =
            DependencyProperty.Register("IsMouseOver", typeof(bool), typeof(C1FindAndReplace),
            new PropertyMetadata(new PropertyChangedCallback(OnIsMouseOverPropertyChanged)));

        /// <summary>
        /// Internal flag that keeps the control out of the Normal state even while IsMouseOver is
        /// false.
        /// </summary>
        internal static readonly DependencyProperty ForceMouseOverProperty =
            DependencyProperty.Register("ForceMouseOver", typeof(bool), typeof(C1FindAndReplace),
            new PropertyMetadata(new PropertyChangedCallback(OnForceMouseOverPropertyChanged)));

        public bool IsMouseOver
        {
            get
            {
                return (bool)this.GetValue(IsMouseOverProperty);
            }
            // Outside code can read the hover state, but only this assembly's pointer and enable
            // handlers change it.
            internal set
            {
                SetValue(IsMouseOverProperty, value);
            }
        }

        private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = d as C1FindAndReplace;
            // The event fires only with subscribers and while _throwIsMouseOverChanged is true.
            // The visual state refresh below runs either way.
            if (target.IsMouseOverChanged != null && target._throwIsMouseOverChanged)
            {
                target.IsMouseOverChanged(target, new PropertyChangedEventArgs<bool>()
                {
                    OldValue = (bool)e.OldValue,
                    NewValue = (bool)e.NewValue
                });
            }
            target.ChangeVisualStateCommon(true);
        }

        internal bool ForceMouseOver
        {
            get
            {
                return (bool)this.GetValue(ForceMouseOverProperty);
            }
            set
            {
                SetValue(ForceMouseOverProperty, value);
            }
        }

        private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = d as C1FindAndReplace;
            target.ChangeVisualStateCommon(true);
        }
    }
}

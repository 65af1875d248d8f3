using System.Windows;
using System.Windows.Controls;

namespace FennoRa.Toolbar
{
    /// <summary>
    /// Defines a split button control.
    /// </summary>
    public class C1ToolbarSplitButton : C1ToolbarDropDown
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1ToolbarSplitButton"/> class.
        /// </summary>
        public C1ToolbarSplitButton()
        {
            DefaultStyleKey = typeof(C1ToolbarSplitButton);
        }

        /// <summary>
        /// Override the OnApplyTemplate of the DropDownButton.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            C1ToolbarButton button = GetTemplateChild("HeaderButton") as C1ToolbarButton;
            if (button != null)
            {
                // Both the horizontal and vertical header buttons route to the same handler, so
                // whichever one the template provides raises Click.
                button.Click += (s, e) =>
                {
                    OnClick();
                };
            }

            button = GetTemplateChild("HeaderButtonV") as C1ToolbarButton;
            if (button != null)
            {
                button.Click += (s, e) =>
                {
                    OnClick();
                };
            }
        }

        /// <summary>
        /// Keeps the header presenter unchanged.
        /// </summary>
        protected override void UpdateHeaderPresenter()
        {
            // do nothing!
        }

        #region Click event

        private RoutedEventHandler Click_Handler;

        /// <summary>
        /// Occurs when the control is clicked.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add
            {
                Click_Handler += value;
            }
            remove
            {
                Click_Handler -= value;
            }
        }

        #endregion

        /// <summary>
        /// A click on the header closes an open menu instead of raising Click; Click is raised only
        /// when the menu is closed.
        /// </summary>
        private void OnClick()
        {
            if (this.IsDropDownOpen)
            {
                this.IsDropDownOpen = false;
                return;
            }
            if (Click_Handler != null)
            {
                Click_Handler(this, new RoutedEventArgs());
            }
        }
    }
}

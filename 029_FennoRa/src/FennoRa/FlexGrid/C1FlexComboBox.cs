using System;
using System.Collections;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using C1.Util;
using System.Windows.Automation.Peers;

namespace FennoRa.FlexGrid
{
    /// <summary>
    /// Represents a drop-down text editor similar to a <see cref="TextBox"/> but with 
    /// a drop-down <see cref="ListBox"/> that can contain pre-defined options.
    /// </summary>
    public class C1FlexComboBox : TextBox
    {

        #region "create custom AutomationPeer for c1FlexComboBox"

        // creates a custom AutomationPeer, falling back to the default one
        private AutomationPeer _peer = null;
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if (this._peer == null)
            {
                this._peer = FennoRa.FlexGrid.C1FlexGrid.AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1FlexComboBox));
            }
            // If the factory returns null, the default peer is used; the factory is asked again on
            // each call until it returns a peer.
            return this._peer != null ? this._peer : base.OnCreateAutomationPeer();
        }

        #endregion

        // ** constants

        private const double OFF = 0.3;
        private const double ON = 0.8;

        // ** fields

        static SolidColorBrush _black = new SolidColorBrush(Colors.Black);

        Border _btn;
        DropDownProvider _ddp;

        // ** ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1FlexComboBox"/> class.
        /// </summary>
        public C1FlexComboBox()
        {
            // the template with the "Border" part (Themes/generic.xaml)
            DefaultStyleKey = typeof(C1FlexComboBox);

            // no background, please
            Background = null;
            // An empty border thickness, together with the null background, lets the editor blend
            // into the host cell.
            BorderThickness = C1.Util.Util.ThicknessEmpty;

            // initialize dropdown functionality
            _ddp = new DropDownProvider(this);
            // The provider's change is forwarded so that subscribers see this control as the
            // sender.
            _ddp.IsDroppedDownChanged += (s, e) =>
                OnIsDroppedDownChanged(e);
        }

        // ** object model

        /// <summary>
        /// Gets or sets the collection used to generate the drop-down content.
        /// </summary>
        public ICollection DropDownItems
        {
            get { return _ddp.DropDownItems; }
            set
            {
                _ddp.DropDownItems = value;
                UpdateButtonVisibility();
            }
        }
        /// <summary>
        /// Gets or sets the index of the item that is currently selected in the list.
        /// </summary>
        public int SelectedIndex
        {
            get { return _ddp.SelectedIndex; }
            set { _ddp.SelectedIndex = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the drop-down portion of the control is currently visible.
        /// </summary>
        public bool IsDroppedDown
        {
            get { return _ddp.IsDroppedDown; }
            set { _ddp.IsDroppedDown = value; }
        }
        /// <summary>
        /// Occurs when the value of the <see cref="IsDroppedDown"/> property changes.
        /// </summary>
        public event EventHandler IsDroppedDownChanged;
        /// <summary>
        /// Rasies the <see cref="IsDroppedDownChanged"/> event.
        /// </summary>
        /// <param name="e">
        /// A <see cref="EventArgs"/> that contains the event data.
        /// </param>
        protected virtual void OnIsDroppedDownChanged(EventArgs e)
        {
            if (IsDroppedDownChanged != null)
            {
                IsDroppedDownChanged(this, e);
            }
        }
        /// <summary>
        /// Gets or sets the maximum height of the drop-down list.
        /// </summary>
        public double MaxDropDownHeight
        {
            get { return _ddp.MaxDropDownHeight; }
            set { _ddp.MaxDropDownHeight = value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="TextBox"/> portion 
        /// of the control is editable.
        /// </summary>
        public bool IsEditable
        {
            get { return _ddp.IsEditable; }
            set { _ddp.IsEditable = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the drop-down is enabled.
        /// </summary>
        public bool IsDropDownEnabled
        {
            get { return _ddp.IsDropDownEnabled; }
            set
            {
                // The button is updated only when the value actually changes, so setting the same
                // value does no layout work.
                if (value != _ddp.IsDropDownEnabled)
                {
                    _ddp.IsDropDownEnabled = value;
                    UpdateButtonVisibility();
                }
            }
        }

        /// <summary>
        /// Gets a reference to the <see cref="ListBox"/> that holds the control's drop-down items.
        /// </summary>
        public ListBox ListBox
        {
            get { return _ddp.ListBox; }
        }

        // ** overrides

        /// <summary>
        /// Removes the template borders and adds the drop-down button to the control.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // remove borders (this normally works better than setting BorderThickness=0 
            // because it is applied after the control is loaded)
            string names = "FocusVisualElement,MouseOverBorder";
            foreach (string name in names.Split(','))
            {
                var b = GetTemplateChild(name) as Border;
                if (b != null)
                {
                    b.BorderThickness = new Thickness(0);
                }
            }
            
            // add a button to the control to open the dropdown
            _btn = CreateDropDownButton();
            _btn.Visibility = Visibility.Collapsed;
            _btn.MouseLeftButtonDown += (s, e) =>
            {
                // Marking the event handled keeps the text box from treating the click as a caret
                // or selection click.
                e.Handled = true;
                IsDroppedDown = !IsDroppedDown;
                // Focus returns to the text box so that OnLostFocus can later close the list; the
                // button itself never holds focus.
                C1.Util.Util.SetFocus(this);
            };

            // add the button in a new column of the template's grid
            var border = GetTemplateChild("Border") as Border;
            // Assumes the template supplies a part named "Border" whose child is a Grid; if either
            // is missing this throws a null reference before the button is placed.
            var grid = border.Child as Grid;
            var cols = grid.ColumnDefinitions;
            // A template grid with no column definitions behaves as one star column, so that
            // column is declared explicitly first; otherwise the added column would be the only
            // one and the text area would lose its space.
            if (cols.Count == 0)
            {
                cols.Add(new ColumnDefinition());
            }
            ColumnDefinition col = new ColumnDefinition();
            cols.Add(col);
            // Auto width lets the button column size to the arrow (7 wide plus 4 margin each side,
            // 15 in all) while the first column keeps the remaining space.
            col.Width = GridLength.Auto;
            grid.Children.Add(_btn);
            // The button goes in the last column, which is the one just added, whatever the
            // template already defined.
            _btn.SetValue(Grid.ColumnProperty, grid.ColumnDefinitions.Count - 1);
            // The template may be applied after DropDownItems or IsDropDownEnabled were set; their
            // setters skip the button while it is still null, so visibility is settled here.
            UpdateButtonVisibility();
            
            // done
            base.OnApplyTemplate();
        }

        // ** overrides

        /// <summary>
        /// Closes the drop-down when the control loses focus.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // The drop-down closes whenever focus leaves, including when the button is clicked
            // while focus is elsewhere.
            IsDroppedDown = false;
            base.OnLostFocus(e);
        }

        // ** implementation

        internal static Border CreateDropDownButton()
        {
            const double width = 7, height = 4;
            // The triangle points down: its corners are (0,0), (7,0) and (3.5,4).
            var polygon = C1.Util.Util.CreatePolygon(_black, 0, 0, width, 0, width / 2, height);
            polygon.VerticalAlignment = VerticalAlignment.Center;
            polygon.Margin = new Thickness(4, 0, 4, 0);
            polygon.Opacity = OFF;

            Border border = new Border();
            border.VerticalAlignment = VerticalAlignment.Stretch;
            // A transparent brush, unlike a null background, makes the whole border hit-testable,
            // so clicks and hover register around the arrow and not just on it.
            border.Background = new SolidColorBrush(Colors.Transparent);
            border.Child = polygon;
            // Hover raises the arrow's opacity from OFF (0.3) to ON (0.8), and leaving lowers it
            // again.
            border.MouseEnter += (s, e) =>
                polygon.Opacity = ON;
            border.MouseLeave += (s, e) =>
                polygon.Opacity = OFF;
            return border;
        }
        internal bool HasItems()
        {
            return _ddp.HasItems();
        }
        void UpdateButtonVisibility()
        {
            if (_btn != null)
            {
                // The button shows only when the drop-down is enabled and there is at least one
                // item; an empty or null item collection leaves it collapsed.
                if (IsDropDownEnabled && HasItems())
                {
                    _btn.Visibility = Visibility.Visible;
                    // Inside a Border the box is stretched so the button sits at the right edge of
                    // the available space rather than right after the text.
                    if (Parent is Border)
                    {
                        HorizontalAlignment = HorizontalAlignment.Stretch;
                    }
                }
                else
                {
                    _btn.Visibility = Visibility.Collapsed;
                }
            }
        }
    }
}

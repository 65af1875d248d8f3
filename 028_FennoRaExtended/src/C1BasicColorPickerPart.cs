using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FennoRa.Extended
{
    /// <summary>
    /// Represents a color picker part used in editors Fontpicker, Paragraphpicker etc.
    /// </summary>
    [TemplatePart(Name = TransparentColorElementName, Type = typeof(Grid))]
    [TemplatePart(Name = RecentColorsElementName, Type = typeof(Grid))]
    [TemplatePart(Name = ThemeColorsValuesElementName, Type = typeof(Grid))]
    [TemplatePart(Name = RecentColorsHeaderElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = ThemeColorsHeaderElementName, Type = typeof(Grid))]
    [StyleTypedProperty(Property = "ColorContainerStyle", StyleTargetType = typeof(ItemsControl))]
    [TemplatePart(Name = StandardColorsElementName, Type = typeof(Grid))]
    public class C1BasicColorPickerPart : Control
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="C1BasicColorPickerPart"/> class.
        /// </summary>
        public C1BasicColorPickerPart()
        {
            // The focus handlers are attached here, once per instance, so they are not added again
            // each time a template is applied.
            DefaultStyleKey = typeof(C1BasicColorPickerPart);
            SetCustomDefaultValues();
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application 
        /// code or internal processes (such as a rebuilding layout pass) call 
        /// <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. 
        /// In simplest terms, this means the method is called just before a UI 
        /// element displays in an application.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Each lookup below appends its own message to this string, so one exception can
            // report every missing part at once.
            string errors = string.Empty;
            base.OnApplyTemplate();

            // This flag is set before the lookups and cleared again if any required part is
            // missing. Populate checks it, so no part is ever built into a half-resolved template.
            this._isLoaded = true;

            this._elementStandardColors = this.GetTemplateChild<Grid>(StandardColorsElementName, true, ref errors);
            this._elementRecentColors = this.GetTemplateChild<Grid>(RecentColorsElementName, true, ref errors);
            this._elementThemeColorsHeader = this.GetTemplateChild<Grid>(ThemeColorsHeaderElementName, true, ref errors);
            this._elementThemeColorsValues = this.GetTemplateChild<Grid>(ThemeColorsValuesElementName, true, ref errors);
            // The recent colors header and the transparent entry are optional. A template can
            // leave them out, and the matching populate methods then skip their grids.
            this._elementRecentColorsHeader = this.GetTemplateChild<FrameworkElement>(RecentColorsHeaderElementName, false, ref errors);
            this._elementTransparentColor = this.GetTemplateChild<Grid>(TransparentColorElementName, false, ref errors);

            if (!string.IsNullOrEmpty(errors))
            {
                this._isLoaded = false;

                // With no template at all, there is nothing to report, so the part stays unloaded
                // without an error.
                if (this.Template == null)
                {
                    return;
                }

                // In a designer, a template with missing parts is tolerated and the part simply
                // stays empty. At run time it throws instead.
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(
                        CultureInfo.InvariantCulture,
                        "Template cannot be applied to C1BasicColorPickerPart.\nDetails: {0}",
                        errors));
                }
            }
            else
            {
                // Buttons are only built once every required grid has been resolved.
                this.OnAfterApplyTemplate();
            }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Gets the template child with a specified name. 
        /// </summary>
        /// <param name="childName">Template child name.</param>
        /// <param name="required">Is template child required or not</param>
        /// <param name="errors">Error list.</param>
        /// <returns>The template child.</returns>
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            // The lookup is by name only. The cast below returns null when the element has the
            // wrong type, and VerifyTemplateChild is left to record that.
            var templateChild = this.GetTemplateChild(childName);

            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, templateChild, required, ref errors);
            return templateChild as T;
        }

        /// <summary>
        /// Gets the template child resource with a specified name. 
        /// </summary>
        /// <typeparam name="T">Resource type.</typeparam>
        /// <param name="root">Root element.</param>
        /// <param name="resourceName">Resource name.</param>
        /// <param name="required">Is resource required or not.</param>
        /// <param name="errors">Error list.</param>
        /// <returns>Template part resource.</returns>
        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            var resource = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
            return resource as T;
        }

        /// <summary>
        /// Gets the template child resource with a specified name. 
        /// </summary>
        /// <param name="root">Root element.</param>
        /// <param name="resourceName">Resource name.</param>
        /// <param name="required">Is resource required or not.</param>
        /// <param name="errors">Error list.</param>
        /// <returns>Storyboard resource.</returns>
        private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Identifies <see cref="SelectedColor"/> dependency property as backing store for color.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", //name
            typeof(Color), //type
            typeof(C1BasicColorPickerPart), //owner
            new PropertyMetadata(Colors.White, OnSelectedColorPropertyChanged));

        /// <summary>
        /// Identifies color palette dependency property as backing store for color.
        /// </summary>
        public static readonly DependencyProperty PaletteProperty = DependencyProperty.Register(
            "Palette", //name
            typeof(ColorPalette), //type
            typeof(C1BasicColorPickerPart), // Owner
            new PropertyMetadata(
                ColorPalette.GetColorPalette(Office2007ColorTheme.Office), //default value
                OnPalettePropertyChanged));

        /// <summary>
        /// Identifies <see cref="ShowRecentColors"/> --- which is a dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowRecentColorsProperty = DependencyProperty.Register(
            "ShowRecentColors", //name
            typeof(bool), //type
            typeof(C1BasicColorPickerPart), //owner
            new PropertyMetadata(true, OnShowRecentColorsPropertyChanged));

        /// <summary>
        /// Identifies <see cref="ShowTransparentColor"/> — which is a dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowTransparentColorProperty = DependencyProperty.Register(
            "ShowTransparentColor", //name
            typeof(bool), //type
            typeof(C1BasicColorPickerPart), //owner
            new PropertyMetadata(OnShowTransparentColorPropertyChanged));

        /// <summary>
        /// Identifies color container style dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorContainerStyleProperty = DependencyProperty.Register(
            "ColorContainerStyle", //name
            typeof(Style), //type
            typeof(C1BasicColorPickerPart), //owner
            null);

        internal const string StandardColorsElementName = "StandardColors";
        internal const string RecentColorsElementName = "RecentColors";
        internal const string ThemeColorsHeaderElementName = "ThemeColorsHeader";
        internal const string ThemeColorsValuesElementName = "ThemeColorsValues";
        internal const string RecentColorsHeaderElementName = "RecentColorsHeader";
        internal const string TransparentColorElementName = "TransparentColor";

        /// <summary>
        /// Upper bound on the entries kept in _recentColors, and so on the columns of the recent
        /// row.
        /// </summary>
        private const int MaxRecentColors = 10;

        /// <summary>
        /// Collection of subitem of color picker.
        /// </summary>
        private Dictionary<Point, C1ColorButton> _buttons = new Dictionary<Point, C1ColorButton>();

        /// <summary>
        /// Indicates the current selected color.
        /// </summary>
        private Point _currentSelection = new Point();

        /// <summary>
        /// Recently selected colors, stacked in a queue.
        /// </summary>
        private FixedQueue<Color> _recentColors = new FixedQueue<Color>(MaxRecentColors);

        /// <summary>
        /// Flag to control throw of SelectedColorChanged or not.
        /// </summary>
        private bool _throwSelectedColorChanged = true;

        internal bool _isLoaded;
        internal Grid _elementStandardColors;
        internal Grid _elementRecentColors;
        internal Grid _elementThemeColorsHeader;
        internal Grid _elementThemeColorsValues;
        internal FrameworkElement _elementRecentColorsHeader;
        internal Grid _elementTransparentColor;

        #endregion

        #region Event declarations

        /// <summary>
        /// The public events use explicit accessors over private backing delegates, so the static
        /// property callbacks can test for subscribers and raise them directly.
        /// </summary>
        private event EventHandler _ColorPicked;
        /// <summary>
        /// Occurs when a color has been picked by a click or by the Enter key.
        /// </summary>
        public event EventHandler ColorPicked
        {
            add
            {
                this._ColorPicked += value;
            }
            remove
            {
                this._ColorPicked -= value;
            }
        }
        private event EventHandler<PropertyChangedEventArgs<Color>> _SelectedColorChanged;

        /// <summary>
        /// Occurs when the <see cref="SelectedColor"/> has changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<Color>> SelectedColorChanged
        {
            add
            {
                this._SelectedColorChanged += value;
            }
            remove
            {
                this._SelectedColorChanged -= value;
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Sets the custom default values.
        /// </summary>
        private void SetCustomDefaultValues()
        {
            #region Custom event handler

            // On focus, the highlight jumps to the button showing SelectedColor. If no button has
            // that color, the previous highlight position is kept.
            GotFocus += (s, e) =>
            {
                this.SetCurrentSelection(this.SelectedColor);
                this.ShowCurrentSelected();
            };

            // Losing focus removes the highlight but keeps _currentSelection, so the next focus
            // can restore it.
            LostFocus += (s, e) =>
            {
                this.HideCurrentSelected();
            };

            #endregion
        }

        /// <summary>
        /// Executes actions after template was applied.
        /// </summary>
        private void OnAfterApplyTemplate()
        {
            // Populate colors.
            this.Populate();

            // adds key down handler.
            this.AddHandler(KeyDownEvent, new KeyEventHandler(this.HandleKeyboard), true);
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Called when <see cref="P:ShowRecentColors"/> changed.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        private void OnShowRecentColorsChanged(bool oldValue)
        {
            // Refresh colors.
            this.Populate();
        }

        /// <summary>
        /// Called when <see cref="P:ShowTransparentColor"/> changed.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        private void OnShowTransparentColorChanged(bool oldValue)
        {
            // Refresh colors.
            this.Populate();
        }

        /// <summary>
        /// Called when <see cref="P:SelectedColor"/> changed.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        private void OnSelectedColorChanged(Color oldValue)
        {
            // Every change of SelectedColor, whether from code, a click or Enter, is recorded as a
            // recent color. This also happens before a template is applied; the list is only drawn
            // once the recent grid exists.
            this.UpdateRecentColors();
        }

        /// <summary>
        /// Called when <see cref="P:Palette"/> changed.
        /// </summary>
        /// <param name="oldValue">Old value.</param>
        private void OnPaletteChanged(ColorPalette oldValue)
        {
            // Refresh colors.
            this.Populate();
        }

        /// <summary>
        /// Updates the recent colors.
        /// </summary>
        private void UpdateRecentColors()
        {
            // A color already in the queue goes through ForceEnqueue instead of Enqueue, so the
            // same color is not added as a second entry.
            if (this._recentColors.Contains(this.SelectedColor))
            {
                this._recentColors.ForceEnqueue(this.SelectedColor);
            }
            else
            {
                this._recentColors.Enqueue(this.SelectedColor);
            }

            // Refresh recent colors.
            this.PopulateRecentColors();
        }

        /// <summary>
        /// Called when a key already pressed, parse it
        /// </summary>
        /// <param name="sender">Sender can be anything.</param>
        /// <param name="e">UI event parameters.</param>
        private void HandleKeyboard(object sender, KeyEventArgs e)
        {
            // Button keys are Points with X as the row and Y as the column, matching how
            // AddContainer builds them. Row 0 holds the theme headers, rows 1 to 5 the shades, row
            // 6 the standard colors, row 7 the recent colors, and row 7 or 8 the transparent
            // entry.
            int x = this.CurrentSelection.X();
            int y = this.CurrentSelection.Y();
            // GetRowCount returns the highest row index in column y, so adding 1 gives the number
            // of rows used for wrapping. An empty column yields -1 + 1 = 0.
            int rowCount = this.GetRowCount(y) + 1;
            int colCount = this.GetColCount(x) + 1;

            switch (e.Key)
            {
                case Key.Up:
                    // Adding rowCount before subtracting keeps the value non-negative, so Up from
                    // row 0 wraps to the last row. For example, with rowCount 8, (0 + 8 - 1) % 8 =
                    // 7.
                    x = (x + rowCount - 1) % rowCount;
                    e.Handled = true;
                    break;

                case Key.Down:
                    // Down from the last row wraps to row 0. For example, with rowCount 8, (7 + 8
                    // + 1) % 8 = 0.
                    x = (x + rowCount + 1) % rowCount;
                    e.Handled = true;
                    break;

                case Key.Right:
                    // Left and Right wrap within the columns that the current row actually has.
                    // Rows can differ in width, for example the recent row holds only as many
                    // columns as there are recent colors.
                    y = (y + colCount + 1) % colCount;
                    e.Handled = true;
                    break;

                case Key.Left:
                    y = (y + colCount - 1) % colCount;
                    e.Handled = true;
                    break;

                case Key.Home:
                    x = 0;
                    y = 0;
                    e.Handled = true;
                    break;

                case Key.End:
                    x = this.GetRowCount(0);
                    y = this.GetColCount(x);
                    e.Handled = true;
                    break;

                case Key.Enter:
                    // Enter commits the highlighted button. This assigns SelectedColor, which also
                    // updates the recent colors before ColorPicked is raised.
                    C1ColorButton currentButton;
                    e.Handled = true;
                    if (this._buttons.TryGetValue(this.CurrentSelection, out currentButton))
                    {
                        this.SelectedColor = currentButton.Color;
                        this.RaiseColorPicked();
                    }
                    break;

                default:
                    break;
            }

            // This runs for every key, including keys not handled above. Those keys leave x and y
            // unchanged, so they only refresh the highlight.
            this.CurrentSelection = new Point(x, y);
        }

        /// <summary>
        /// Occurs when mouse button clicked.
        /// </summary>
        /// <param name="sender">Sender can be anything.</param>
        /// <param name="e">UI event parameters.</param>
        private void btn_Click(object sender, RoutedEventArgs e)
        {
            // Every button hooked to this handler is created by CreateColorButton, so the cast
            // holds.
            C1ColorButton btn = (C1ColorButton)sender;
            // A click sets SelectedColor first, so handlers of ColorPicked already see the new
            // value.
            this.SelectedColor = btn.Color;
            this.RaiseColorPicked();
        }

        private void RaiseColorPicked()
        {
            if (this._ColorPicked != null)
            {
                this._ColorPicked(this, new EventArgs());
            }
        }

        /// <summary>
        /// Occurs when mouse moved into the area of a button.
        /// </summary>
        /// <param name="sender">Sender can be anything.</param>
        /// <param name="e">MouseEvent argurment, not used</param>
        private void btn_MouseEnter(object sender, MouseEventArgs e)
        {
            C1ColorButton btn = (C1ColorButton)sender;
            // Hovering only moves the keyboard highlight. SelectedColor changes only on a click or
            // on Enter.
            this.CurrentSelection = btn.Location;
        }

        /// <summary>
        /// Gets the container for items.
        /// </summary>
        /// <returns>An instance of <see cref="ItemsControl"/>.</returns>
        protected virtual ItemsControl CreateColorContainer()
        {
            // Each call returns a new container. A style set later affects only containers created
            // by the next Populate.
            return new ItemsControl() { Style = this.ColorContainerStyle };
        }

        /// <summary>
        /// Creates color button for retrieve a color button.
        /// </summary>
        /// <param name="color">An instance of <see cref="Color"/>.</param>
        /// <returns>An instance of <see cref="C1ColorButton"/>.</returns>
        protected virtual C1ColorButton CreateColorButton(Color color)
        {
            return this.CreateColorButton(new ColorPaletteEntry(color));
        }

        /// <summary>
        /// Creates color button for retrieve a color button.
        /// </summary>
        /// <param name="colorEntry">An instance of <see cref="ColorPaletteEntry"/>.</param>
        /// <returns>An instance of <see cref="C1ColorButton"/>.</returns>
        protected virtual C1ColorButton CreateColorButton(ColorPaletteEntry colorEntry)
        {
            C1ColorButton btn = new C1ColorButton();
            ToolTipService.SetToolTip(btn, colorEntry.ColorName);
            btn.Color = colorEntry.Color;
            btn.Click += new RoutedEventHandler(this.btn_Click);
            btn.MouseEnter += new MouseEventHandler(this.btn_MouseEnter);
            // Buttons follow the picker's BorderBrush through a binding, so changing the picker's
            // brush restyles existing buttons without rebuilding them.
            btn.SetBinding(Control.BorderBrushProperty, new Binding().From(this, x => x.BorderBrush));
            return btn;
        }

        /// <summary>
        /// Adds a container.
        /// </summary>
        /// <param name="grid">The parent grid.</param>
        /// <param name="col">The first column index.</param>
        /// <param name="initRow">The first row index.</param>
        /// <param name="colors">An array of colors.</param>
        private void AddContainer(Grid grid, int col, int initRow, params Color[] colors)
        {
            // Create a container.
            ItemsControl container = this.CreateColorContainer();

            for (int i = 0; i < colors.Length; i++)
            {
                // Create button.
                var colorButton = this.CreateColorButton(colors[i]);

                // Add to container.
                container.Items.Add(colorButton);
                // Consecutive colors of one container go into consecutive rows starting at
                // initRow, all in the same column. A later button at the same Point replaces the
                // earlier one in _buttons.
                Point location = new Point(initRow + i, col);
                colorButton.Location = location;

                // Add to collection of buttons.
                this._buttons[location] = colorButton;
            }

            // Check whether need to add new column before
            if (grid.ColumnDefinitions.Count < col + 1)
            {
                // Columns are only ever appended. This works because callers pass col in
                // increasing order from 0, and existing definitions are not removed when the grid
                // is populated again.
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            }

            // Add container to grid.
            grid.Children.Add(container);
            Grid.SetColumn(container, col);
        }

        /// <summary>
        /// Gets the row count in a column index.
        /// </summary>
        /// <param name="col">The column index.</param>
        /// <returns>The max row index in specified column index.</returns>
        private int GetRowCount(int col)
        {
            // Returns the highest row index present in the column, not the number of buttons, and
            // -1 when the column is empty.
            IEnumerable<int> rows = this._buttons.Where(b => b.Key.Y == col).Select(b => b.Key.X());
            return rows.Count() <= 0 ? -1 : rows.Max();
        }

        /// <summary>
        /// Gets the column count in a specified row.
        /// </summary>
        /// <param name="row">The row index.</param>
        /// <returns>The max column index in specified row index.</returns>
        private int GetColCount(int row)
        {
            IEnumerable<int> cols = this._buttons.Where(b => b.Key.X == row).Select(b => b.Key.Y());
            return cols.Count() <= 0 ? -1 : cols.Max();
        }

        /// <summary>
        /// Populates color sources.
        /// </summary>
        private void Populate()
        {
            // Property changes arrive before a template is applied, or while it is missing parts.
            // Building then would dereference null grids.
            if (!this._isLoaded)
            {
                return;
            }

            // The whole map is rebuilt from scratch. The sections are filled in row order, and the
            // transparent row depends on ShowRecentColors.
            this._buttons.Clear();
            this.PopulatePaletteColors();
            this.PopulateExpandedPaletteColors();
            this.PopulateStandardColors();
            this.PopulateRecentColors();
            this.PopulateTransparentColor();
        }

        private void ShowCurrentSelected()
        {
            // Show last known position.
            this.UpdateCurrentSelection(this._currentSelection);
        }

        private void HideCurrentSelected()
        {
            // Hide the arrow.
            this.UpdateCurrentSelection(null);
        }

        private Point CurrentSelection
        {
            get
            {
                return this._currentSelection;
            }

            set
            {
                // Move to next button.
                this._currentSelection = value;

                // Update selection.
                this.UpdateCurrentSelection(this._currentSelection);
            }
        }

        private void SetCurrentSelection(Color color)
        {
            foreach (var pair in this._buttons)
            {
                // The first matching button in dictionary order wins when a color appears more
                // than once, for example a shade that equals a standard color.
                if (pair.Value.Color == color)
                {
                    this.CurrentSelection = pair.Key;
                    break;
                }
            }
        }

        /// <summary>
        /// Updates the current selection.
        /// </summary>
        /// <param name="value">The point of selection view.</param>
        private void UpdateCurrentSelection(Point? value)
        {
            foreach (var pair in this._buttons)
            {
                C1ColorButton colorButton = pair.Value;
                Point btnPoint = pair.Key;

                // A null value clears every button. Otherwise exactly the button at that Point is
                // marked, or none if the Point holds no button.
                colorButton.IsSelected = value.HasValue && btnPoint == value.Value;
            }
        }

        /// <summary>
        /// Populates palette colors.
        /// </summary>
        private void PopulatePaletteColors()
        {
            // Entries must be removed from _buttons while the old containers are still in the
            // grid. After Children.Clear, their locations could no longer be found.
            this.RemoveContainer(this._elementThemeColorsHeader);
            this._elementThemeColorsHeader.Children.Clear();
            for (int i = 0; i < this.Palette.Count; i++)
            {
                this.AddContainer(this._elementThemeColorsHeader, i, 0, this.Palette[i].Color);
            }
        }

        /// <summary>
        /// Populates expanded palette colors.
        /// </summary>
        private void PopulateExpandedPaletteColors()
        {
            this.RemoveContainer(this._elementThemeColorsValues);
            this._elementThemeColorsValues.Children.Clear();
            for (int col = 0; col < this.Palette.Count; col++)
            {
                var colorEntry = this.Palette[col];
                var colorOriginal = new C1HslColor(colorEntry.Color);
                // Luminance is scaled to a 0 to 256 integer to pick a shade band. For example,
                // luminance 0.5 gives 128, which falls in the middle band: three lighter and two
                // darker shades. Pure black (0) and values at or above 255 use gentler steps, and
                // very dark or very light colors vary in one direction only.
                var l = (int)(colorOriginal.Luminance * 256);
                if (l == 0)
                {
                    this.AddContainer(
                        this._elementThemeColorsValues,
                        col,
                        1,
                        colorOriginal.Lighter(50).ToColor(),
                        colorOriginal.Lighter(35).ToColor(),
                        colorOriginal.Lighter(25).ToColor(),
                        colorOriginal.Lighter(15).ToColor(),
                        colorOriginal.Lighter(5).ToColor());
                }
                else if (l < 51)
                {
                    this.AddContainer(
                        this._elementThemeColorsValues,
                        col,
                        1,
                        colorOriginal.Lighter(90).ToColor(),
                        colorOriginal.Lighter(75).ToColor(),
                        colorOriginal.Lighter(50).ToColor(),
                        colorOriginal.Lighter(25).ToColor(),
                        colorOriginal.Lighter(10).ToColor());
                }
                else if (l < 204)
                {
                    this.AddContainer(
                        this._elementThemeColorsValues,
                        col,
                        1,
                        colorOriginal.Lighter(80).ToColor(),
                        colorOriginal.Lighter(60).ToColor(),
                        colorOriginal.Lighter(40).ToColor(),
                        colorOriginal.Lighter(-25).ToColor(),
                        colorOriginal.Lighter(-50).ToColor());
                }
                else if (l < 255)
                {
                    this.AddContainer(
                        this._elementThemeColorsValues,
                        col,
                        1,
                        colorOriginal.Lighter(-10).ToColor(),
                        colorOriginal.Lighter(-25).ToColor(),
                        colorOriginal.Lighter(-50).ToColor(),
                        colorOriginal.Lighter(-75).ToColor(),
                        colorOriginal.Lighter(-90).ToColor());
                }
                else
                {
                    this.AddContainer(
                        this._elementThemeColorsValues,
                        col,
                        1,
                        colorOriginal.Lighter(-5).ToColor(),
                        colorOriginal.Lighter(-15).ToColor(),
                        colorOriginal.Lighter(-25).ToColor(),
                        colorOriginal.Lighter(-35).ToColor(),
                        colorOriginal.Lighter(-50).ToColor());
                }
            }
        }

        /// <summary>
        /// Populates standard colors.
        /// </summary>
        private void PopulateStandardColors()
        {
            this.RemoveContainer(this._elementStandardColors);
            this._elementStandardColors.Children.Clear();

            ColorPalette standardPalette = ColorPalette.GetColorPalette(Office2007ColorTheme.Standard);

            for (int i = 0; i < standardPalette.Count; i++)
            {
                // Standard colors occupy row 6, after the five shade rows. Keyboard navigation
                // depends on these fixed row numbers.
                this.AddContainer(this._elementStandardColors, i, 6, standardPalette[i].Color);
            }
        }

        /// <summary>
        /// Populates recent colors.
        /// </summary>
        private void PopulateRecentColors()
        {
            // The recent grid is checked for null because this is also reached from SelectedColor
            // changes before a template exists.
            if (this._elementRecentColors != null)
            {
                this.RemoveContainer(this._elementRecentColors);
                this._elementRecentColors.Children.Clear();
                if (this.ShowRecentColors)
                {
                    // A snapshot of the queue is taken so the loop indexes a fixed list, one
                    // column per recent color.
                    IList<Color> recentColors = this._recentColors.ToList();

                    for (int i = 0; i < recentColors.Count; i++)
                    {
                        this.AddContainer(this._elementRecentColors, i, 7, recentColors[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Populates the single color "Transparent".
        /// </summary>
        private void PopulateTransparentColor()
        {
            if (this._elementTransparentColor != null)
            {
                this.RemoveContainer(this._elementTransparentColor);
                this._elementTransparentColor.Children.Clear();

                if (this.ShowTransparentColor)
                {
                    // The transparent entry moves up to row 7 when the recent row is hidden, so no
                    // empty row is left in the keyboard path.
                    this.AddContainer(this._elementTransparentColor, 0, this.ShowRecentColors ? 8 : 7, Colors.Transparent);
                }
            }
        }

        /// <summary>
        /// Removes all buttons in a specified grid.
        /// </summary>
        /// <param name="grid">The specified grid.</param>
        private void RemoveContainer(Grid grid)
        {
            // Every child is cast to ItemsControl and every item to C1ColorButton. Only
            // AddContainer may put children into these grids.
            foreach (ItemsControl container in grid.Children)
            {
                foreach (C1ColorButton colorButton in container.Items)
                {
                    this._buttons.Remove(colorButton.Location);
                }
            }
        }

        #endregion

        #region Public methods
        #region Public methods

        /// <summary>
        /// Gets or sets the selected color, which is a dependency property.
        /// </summary>
        public Color SelectedColor
        {
            get
            {
                return (Color)this.GetValue(SelectedColorProperty);
            }

            set
            {
                this.SetValue(SelectedColorProperty, value);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:SelectedColorChanged"/> event. Called when SelectedColor property changed.
        /// </summary>
        /// <param name="d">Instance which is subscribed on the dependency property change.</param>
        /// <param name="e">Property changed event arguments.</param>
        private static void OnSelectedColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = d as C1BasicColorPickerPart;
            var oldValue = (Color)e.OldValue;
            picker.OnSelectedColorChanged(oldValue);

            // The recent colors are updated before subscribers are notified, so a handler sees the
            // updated list.
            if (picker._SelectedColorChanged != null && picker._throwSelectedColorChanged)
            {
                picker._SelectedColorChanged(
                    picker,
                    new PropertyChangedEventArgs<Color>()
                    {
                        OldValue = (Color)e.OldValue,
                        NewValue = (Color)e.NewValue,
                    });
            }
        }

        /// <summary>
        /// Gets or sets a collection of colors used by this <see cref="C1BasicColorPickerPart"/> to draw a control appearance.
        /// </summary>
        /// <value>A collection of colors. Default value is built in Office2007 theme.</value>
        public ColorPalette Palette
        {
            get
            {
                return (ColorPalette)GetValue(PaletteProperty);
            }

            set
            {
                SetValue(PaletteProperty, value);
            }
        }

        /// <summary>
        /// Called when Palette property changed.
        /// </summary>
        /// <param name="d">Instance which is subscribed on the dependency property change.</param>
        /// <param name="e">Property changed event arguments.</param>
        private static void OnPalettePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = d as C1BasicColorPickerPart;
            var oldValue = (ColorPalette)e.OldValue;
            picker.OnPaletteChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets a value indicates whether the part will display recent colors.
        /// </summary>
        /// <value>True shows recent colors. Default value is true.</value>
        public bool ShowRecentColors
        {
            get
            {
                return (bool)GetValue(ShowRecentColorsProperty);
            }

            set
            {
                SetValue(ShowRecentColorsProperty, value);
            }
        }

        /// <summary>
        /// Called when ShowRecentColors property changed.
        /// </summary>
        /// <param name="d">Instance which is subscribed on the dependency property change.</param>
        /// <param name="e">Property changed event arguments.</param>
        private static void OnShowRecentColorsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = d as C1BasicColorPickerPart;
            var oldValue = (bool)e.OldValue;
            picker.OnShowRecentColorsChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets a value indicates whether the part will display transparent color.
        /// </summary>
        /// <value>True shows transparent color. Default value is false.</value>
        public bool ShowTransparentColor
        {
            get
            {
                return (bool)GetValue(ShowTransparentColorProperty);
            }

            set
            {
                SetValue(ShowTransparentColorProperty, value);
            }
        }

        /// <summary>
        /// Called when ShowTransparentColor property changed.
        /// </summary>
        /// <param name="d">Instance which is subscribed on the dependency property change.</param>
        /// <param name="e">Property changed event arguments.</param>
        private static void OnShowTransparentColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = d as C1BasicColorPickerPart;
            var oldValue = (bool)e.OldValue;
            picker.OnShowTransparentColorChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets a value indicates color container's style.
        /// </summary>
        /// <value>The style applied to each color container. Default value is null.</value>
        public Style ColorContainerStyle
        {
            get
            {
                return (Style)GetValue(ColorContainerStyleProperty);
            }

            set
            {
                SetValue(ColorContainerStyleProperty, value);
            }
        }

        #endregion
        #endregion
    }
}

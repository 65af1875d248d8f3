/*
 * Builds the property-grid editing surface for a chart. A color picker shows a localized "Auto"
 * label whenever its color equals BrushPropertyEditor.AutoColor. A base UserControl turns every
 * DataContext change into a virtual call, and the axis and chart editors build on it. Those
 * editors move grid rows into localized categories, add "Auto" reset buttons through
 * Utils.AddAutoButton, and keep the legend controls and the Axes tab in step with the chart in the
 * DataContext. When the chart editor receives a chart, it hands the chart's X and Y axes to two
 * axis editors as their DataContext. An Auto click resets the editor's value, then runs a callback
 * that clears local chart values and reapplies the theme.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using FennoRa.Chart.Editor.Resources;
using FennoRa.Extended;

namespace FennoRa.Chart.Editor
{
    /// <summary>
    /// Displays 'Auto' value for Brush properties.
    /// </summary>
    public class AutoColorPicker : C1ColorPicker, ITypeEditorControl
    {
        /// <summary>
        /// Drop-down template part found in OnApplyTemplate; while it is null, UpdatePicker does
        /// nothing.
        /// </summary>
        private C1DropDown _dd;
        /// <summary>
        /// Label added to the drop-down header grid and shown in place of the header's other
        /// children while the color is auto.
        /// </summary>
        private TextBlock _textAuto;

        public AutoColorPicker()
        {
            // Every color change re-evaluates the header, and Loaded repeats it once the control
            // is in the tree, so a color set before the template part was found still shows
            // correctly.
            this.SelectedColorChanged += (s, e) =>
                {
                    UpdatePicker();
                };

            this.Loaded += (s, e) =>
                {
                    UpdatePicker();
                };

        }
        /// <summary>
        /// Because _textAuto is itself one of g.Children, each loop also sets the label, so the
        /// single assignment after the loop must come last to give the label the opposite state
        /// from the rest.
        /// </summary>
        void UpdatePicker()
        {
            if (_dd != null)
            {
                Grid g = _dd.Header as Grid;
                if (g != null)
                {
                    // Example: with SelectedColor equal to AutoColor, the swatch and other header
                    // content collapse and only the "Auto" label is visible.
                    if (this.SelectedColor == BrushPropertyEditor.AutoColor)
                    {
                        foreach (UIElement ui in g.Children)
                        {
                            ui.Visibility = Visibility.Collapsed;
                        }
                        _textAuto.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        foreach (UIElement ui in g.Children)
                        {
                            ui.Visibility = Visibility.Visible;
                        }
                        _textAuto.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // If the template has no C1DropDown named "DropDown", _dd stays null and the label is
            // never attached.
            _dd = base.GetTemplateChild("DropDown") as C1DropDown;

            _textAuto = new TextBlock() { Text = FennoRa_Chart_Editor.Auto, Visibility = Visibility.Collapsed, Height = 10 };

            if (_dd != null)
            {
                Grid g = _dd.Header as Grid;
                if (g != null)
                {
                    // The label is attached only when the header is a Grid; otherwise it exists
                    // but never appears.
                    g.Children.Add(_textAuto);
                }
            }
        }

        #region ITypeEditor<Color> Members

        // Summary:
        //     Determines whether the editor is appropriate for the specified property.
        //
        // Parameters:
        //   Property:
        //     Represents the property attribute.
        //
        // Returns:
        //     true if the editor is appropriate; otherwise false.
        public bool Supports(PropertyAttribute Property)
        {
            // Only properties of type Brush, the type of the bound SelectedBrush, are supported.
            Type propertyType = Property.PropertyInfo.PropertyType;
            // This is an exact type comparison, so a property declared as a Brush subclass such as
            // SolidColorBrush returns false.
            if (propertyType == typeof(System.Windows.Media.Brush))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Set by Attach; the change handler reads its MemberName to name the property reported in
        /// ValueChanged.
        /// </summary>
        private PropertyAttribute _property;


        // Summary:
        //     Attaches the editor to the specified property attribute.
        //
        // Parameters:
        //   Property:
        //     Represents the property attribute.
        public void Attach(PropertyAttribute property)
        {
            _property = property;
            // The two-way binding on the member name writes a picked brush into the selected
            // object and pushes that object's changes back into the picker.
            this.SelectedColorChanged += AutoColorPicker_SelectedColorChanged;
            this.SetBinding(C1ColorPicker.SelectedBrushProperty, new System.Windows.Data.Binding(_property.MemberName) { Source = _property.SelectedObject, Mode = System.Windows.Data.BindingMode.TwoWay });
        }

        // Summary:
        //     Detaches the editor from the specified property attribute.
        //
        // Parameters:
        //   Property:
        //     Represents the property attribute.
        public void Detach(PropertyAttribute property)
        {
            // Removes the handler and the binding so the picker stops writing into the object;
            // _property is left as it was.
            this.SelectedColorChanged -= AutoColorPicker_SelectedColorChanged;

            this.ClearValue(C1ColorPicker.SelectedBrushProperty);
        }

        //
        // Summary:
        //     Creates a new instance of the editor.
        public ITypeEditorControl Create()
        {
            // Returns a fresh, unattached picker, so each property gets its own instance through
            // Attach.
            return new AutoColorPicker();
        }

        // Summary:
        //     Occurs when a property changes.
        //
        // Remarks:
        //     This should be raised when the current value changes.
        public event PropertyChangedEventHandler ValueChanged;

        /// <summary>
        /// Translates a color change into ValueChanged, carrying the attached member name as the
        /// property name.
        /// </summary>
        void AutoColorPicker_SelectedColorChanged(object sender, PropertyChangedEventArgs<Color> e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, new PropertyChangedEventArgs(_property.MemberName));
            }
        }
        #endregion
    }

    /// <summary>
    /// Base class of the editor controls; reports changes of the DataContext.
    /// </summary>
    public class Editor : UserControl
    {

        /// <summary>
        /// Bound to the DataContext itself (a Binding with no path), so each DataContext change
        /// reaches OnDataContextInternalChanged through this property's metadata callback.
        /// </summary>
        private static readonly DependencyProperty DataContextInternalProperty =
    DependencyProperty.Register(
        "DataContextInternal",
        typeof(object),
        typeof(Editor),
        new PropertyMetadata(null, new PropertyChangedCallback(OnDataContextInternalChanged)));

        public Editor()
        {
            // Watch for changes to the DataContext property
            this.SetBinding(DataContextInternalProperty, new System.Windows.Data.Binding());
        }

        static void OnDataContextInternalChanged(System.Windows.DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // When the DataContext changes, fire our OnDataContextChanged method
            Editor editor = (Editor)obj;
            // args.OldValue and args.NewValue are the previous and new DataContext.
            editor.OnDataContextChanged(obj, args);
        }

        /// <summary>
        /// Called when the DataContext changes.
        /// </summary>
        protected virtual void OnDataContextChanged(System.Windows.DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {

        }
    }
    /// <summary>
    /// Provides a property control to Axis properties.
    /// </summary>
    public partial class AxisEditor : Editor
    {
        public AxisEditor()
        {
            InitializeComponent();

            // These are positions in pg.PropertyAttributes, so they must match the order in which
            // the grid lists the Axis properties; adding or reordering properties shifts which
            // rows land in each category.
            int[] annots = new int[] { 7, 8, 9 };
            foreach (var a in annots)
            {
                pg.PropertyAttributes[a].Category = FennoRa_Chart_Editor.Annotations;
            }

            int[] majorTicks = new int[] { 10, 11, 12, 13 };
            foreach (var a in majorTicks)
            {
                pg.PropertyAttributes[a].Category = FennoRa_Chart_Editor.Major_ticks;
            }

            int[] majorGrid = new int[] { 14, 15, 16, 17 };
            foreach (var a in majorGrid)
            {
                pg.PropertyAttributes[a].Category = FennoRa_Chart_Editor.Major_grid_lines;
            }

            int[] minorTicks = new int[] { 18, 19, 20, 21 };
            foreach (var a in minorTicks)
            {
                pg.PropertyAttributes[a].Category = FennoRa_Chart_Editor.Minor_ticks;
            }

            int[] minorGrid = new int[] { 22, 23, 24 };
            foreach (var a in minorGrid)
            {
                pg.PropertyAttributes[a].Category = FennoRa_Chart_Editor.Minor_grid_lines;
            }

            // When a grid-line stroke brush changes, the matching dashes editor is recolored with
            // the new stroke; the casts expect the dashes box to exist with a DashesEditor and the
            // selected object to be an Axis.
            pg.ValueChanged += (s, e) =>
            {

                if (e.PropertyName == "MajorGridStroke")
                {
                    PropertyBox pbd = pg.GetPropertyBox("MajorGridStrokeDashes");
                    DashesEditor de = (DashesEditor)pbd.CurrentEditor;
                    Axis axis = (Axis)(pg.SelectedObject);
                    de.SetForeground(axis.MajorGridStroke);
                }
                if (e.PropertyName == "MinorGridStroke")
                {
                    PropertyBox pbd = pg.GetPropertyBox("MinorGridStrokeDashes");
                    DashesEditor de = (DashesEditor)pbd.CurrentEditor;
                    Axis axis = (Axis)(pg.SelectedObject);
                    de.SetForeground(axis.MinorGridStroke);
                }

            };

            // Each new property box is passed to AddAutoButton, which skips properties with a null
            // default; for Foreground the callback also sets the axis Foreground to null after the
            // editor reset.
            pg.PropertyBoxAdded += (s, e) =>
                {

                    Utils.AddAutoButton(e.PropertyBox, (pb) =>
                    {
                        if (e.PropertyBox.PropertyAttribute.MemberName == "Foreground")
                        {
                            Axis axis = (Axis)(pg.SelectedObject);
                            axis.Foreground = null;
                        }
                    });
                };
        }
    }

    internal static class Extension
    {
        /// <summary>
        /// Gets the property box for the specified property.
        /// </summary>
        public static PropertyBox GetPropertyBox(this C1PropertyGrid grid, string name)
        {
            // Linear search by member name: the first matching box is returned, or null when none
            // matches.
            foreach (var pb in grid.PropertyBoxes)
            {
                if (pb.PropertyAttribute.MemberName == name)
                {
                    return pb;
                }
            }
            return null;
        }
    }
    /// <summary>
    /// Provides a property control to manage Chart properties.
    /// </summary>
    public partial class ChartEditor : Editor 
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChartEditor"/> class.
        /// </summary>
        public ChartEditor()
        {
            InitializeComponent();

            // Same position-based scheme: rows 3 to 5 of the chart grid go under the Colors
            // category.
            int[] colors = new int[] { 3, 4, 5 };
            foreach (var a in colors)
            {
                pg.PropertyAttributes[a].Category = FennoRa_Chart_Editor.Colors;
            }
            // Every row of the legend grid is placed in the Legend category.
            foreach(PropertyAttribute pa in pgLegend.PropertyAttributes)
            {
                pa.Category = FennoRa_Chart_Editor.Legend;
            }
            // Does nothing unless the DataContext is a chart; otherwise it adds a new legend,
            // swaps the two buttons and shows the legend grid editing that legend.
            btnAddLegend.Click += (s, e) =>
                {
                    if (Chart != null)
                    {
                        C1ChartLegend legend = new C1ChartLegend();
                        Chart.Children.Add(legend);
                        this.btnAddLegend.Visibility = Visibility.Collapsed;
                        this.btnRemoveLegend.Visibility = Visibility.Visible;

                        pgLegend.SelectedObject = legend;
                        pgLegend.Visibility = Visibility.Visible;
                    }
                };

            btnRemoveLegend.Click += (s, e) =>
                {
                    // Only the legend currently shown in pgLegend is removed; OnDataContextChanged
                    // sets this to the first legend among the chart's children.
                    if (Chart != null && pgLegend.SelectedObject is C1ChartLegend )
                    {
                        Chart.Children.Remove((C1ChartLegend)pgLegend.SelectedObject);
                        this.btnAddLegend.Visibility = Visibility.Visible;
                        this.btnRemoveLegend.Visibility = Visibility.Collapsed;

                        pgLegend.SelectedObject = null;
                        pgLegend.Visibility = Visibility.Collapsed;
                    }
                };

            pg.ValueChanged += (s, e) =>
                {
                    if (Chart != null)
                    {
                        // This runs after every value change, not only chart-type changes; any
                        // chart type whose name starts with "Pie" hides the Axes tab, and all
                        // other types show it.
                        if (Chart.ChartType.ToString().StartsWith("Pie"))
                        {

                            tiAxes.Visibility = Visibility.Collapsed;

                        }
                        else
                        {

                            tiAxes.Visibility = Visibility.Visible;

                        }
                    }
                };


            // The member name goes to UpdateTheme, which acts only on "Background", "Foreground"
            // and "View.PlotBackground".
            pg.PropertyBoxAdded += (s, e) =>
                {
                    Utils.AddAutoButton(e.PropertyBox, (pb) =>
                    {
                        UpdateTheme(e.PropertyBox.PropertyAttribute.MemberName);
                    });
                };
        }

        /// <summary>
        /// Null whenever the DataContext is not a C1Chart; every handler checks for that.
        /// </summary>
        C1Chart Chart
        {
            get
            {
                return this.DataContext as C1Chart;
            }
        }

        /// <summary>
        /// Applies the same Pie test as the ValueChanged handler to show or hide the Axes tab.
        /// </summary>
        void ChartType_Changed(object sender, EventArgs args)
        {
            if (Chart != null)
            {
                if (Chart.ChartType.ToString().StartsWith("Pie"))
                {
                    tiAxes.Visibility = Visibility.Collapsed;

                }
                else
                {
                    tiAxes.Visibility = Visibility.Visible;

                }
            }
        }

        /// <summary>
        /// When the new DataContext is not a chart, nothing here changes, so the axis editors and
        /// legend controls keep their previous state.
        /// </summary>
        protected override void OnDataContextChanged(System.Windows.DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            base.OnDataContextChanged(obj, args);
            if (Chart != null)
            {
                // Each axis editor receives its axis as DataContext, which starts that editor's
                // own refresh through the Editor base class.
                axX.DataContext = Chart.View.AxisX;
                axY.DataContext = Chart.View.AxisY;

                C1ChartLegend legend = null;
                // Takes the first legend found; any later legends are not editable here.
                foreach (var ui in Chart.Children)
                {
                    if (ui is C1ChartLegend)
                    {
                        legend = (C1ChartLegend)ui;
                        break;
                    }
                }

                if (legend == null)
                {
                    this.btnAddLegend.Visibility = Visibility.Visible;
                    this.btnRemoveLegend.Visibility = Visibility.Collapsed;

                    pgLegend.SelectedObject = null;
                    pgLegend.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.btnAddLegend.Visibility = Visibility.Collapsed;
                    this.btnRemoveLegend.Visibility = Visibility.Visible;

                    pgLegend.SelectedObject = legend;
                    pgLegend.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Only a local value is cleared; ReadLocalValue returns a BindingExpressionBase when the
        /// property is bound, and bound properties are left alone. Clearing lets the value fall
        /// back to what the theme supplies.
        /// </summary>
        void UpdateTheme(string name)
        {
            if (Chart != null)
            {
                bool changed = false;
                if (name == "Background")
                {
                    if (Chart.ReadLocalValue(C1Chart.BackgroundProperty) is BindingExpressionBase)
                    {
                        // do nothing
                    }
                    else
                    {
                        Chart.ClearValue(C1Chart.BackgroundProperty);
                        changed = true;
                    }
                }
                else if (name == "Foreground")
                {
                    if (Chart.ReadLocalValue(C1Chart.ForegroundProperty) is BindingExpressionBase)
                    {
                        // do nothing
                    }
                    else
                    {
                        Chart.ClearValue(C1Chart.ForegroundProperty);
                        changed = true;
                    }
                }
                else if (name == "View.PlotBackground")
                {
                    if (Chart.View.ReadLocalValue(ChartView.PlotBackgroundProperty) is BindingExpressionBase)
                    {
                        // do nothing
                    }
                    else
                    {
                        Chart.View.ClearValue(ChartView.PlotBackgroundProperty);
                        changed = true;
                    }
                }

                // Setting the same theme again would not count as a change, so the theme is
                // toggled: for example, theme T becomes SameAsParent and then T again, which
                // reapplies T's values to the cleared properties. A chart already set to
                // SameAsParent is not toggled.
                if (changed)
                {
                    // Change the theme
                    if(Chart.Theme != ChartTheme.SameAsParent)
                    {
                        var theme = Chart.Theme;
                        Chart.Theme = ChartTheme.SameAsParent;
                        Chart.Theme = theme;
                    }
                }
            }
        }

        /// <summary>
        /// The sender must be a PropertyEditor; its PropertyPath, such as "View.PlotBackground",
        /// selects the property to clear.
        /// </summary>
        private void Colors_AutoClicked(object sender, EventArgs args)
        {
            PropertyEditor editor = (PropertyEditor)sender;
            UpdateTheme(editor.PropertyPath);
        }
    }


    internal static class Utils
    {
        /// <summary>
        /// Gets the names of the values of the specified enum type.
        /// </summary>
        public static object[] GetEnumValues(Type type)
        {
            // Names are collected for values 0, 1, 2 and so on until the first integer with no
            // name. For an enum whose values are 0, 1 and 3, the result is only the first two
            // names, and an enum without a 0 value yields an empty array.
            List<object> values = new List<object>();
            int index = 0;

            while (true)
            {
                string name = Enum.GetName(type, index);
                if (string.IsNullOrEmpty(name))
                {
                    break;
                }
                values.Add(name);

                index++;
            }

            return values.ToArray();
        }
        public static void AddAutoButton(PropertyBox pb, Action<PropertyBox> action)
        {
            // A property with a null default gets neither the watermark nor the button.
            if (pb.PropertyAttribute.DefaultValue == null)
            {
                return;
            }

            Grid grid = pb.Panel;

            // For numeric editors, NaN is the auto value; it appears as the "Auto" watermark
            // because null is allowed.
            C1NumericBox nb = pb.CurrentEditor as C1NumericBox;
            if (nb != null)
            {
                // For numeric properties NaN stands for 'Auto', and the watermark shows that word
                // while the box is empty. Allowing null coerces the bound value again, so a NaN
                // property shows 'Auto' and a number keeps showing.
                nb.AllowNull = true;
                nb.Watermark = FennoRa_Chart_Editor.Auto;

            }

            if (grid != null)
            {

                Button button = new Button();
                button.Content = FennoRa_Chart_Editor.Auto;
                button.Click += (s1, e1) =>
                {
                    // The editor type decides the reset: color pickers get AutoColor, numeric
                    // boxes get NaN, and other editors are not reset, but the callback still runs.
                    AutoColorPicker bp = pb.CurrentEditor as AutoColorPicker;
                    if (bp != null)
                    {
                        bp.SelectedColor = BrushPropertyEditor.AutoColor;
                    }
                    else if (nb != null)
                    {
                        nb.Value = double.NaN; 
                    }
                    
                    if (action != null)
                    {
                        action(pb);
                    }
                };

                // The button goes in column index 2, the third column, and the auto-width column
                // appended below sizes to fit it.
                Grid.SetColumn(button, 2);

                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                grid.Children.Add(button);
            }
        }

    }
}

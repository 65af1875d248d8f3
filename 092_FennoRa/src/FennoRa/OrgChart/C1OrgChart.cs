using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FennoRa.OrgChart
{
    /// <summary>
    /// Represents an organizational chart.
    /// </summary>
    /// <remarks>
    /// <see cref="C1OrgChart"/> extends <see cref="System.Windows.Controls.ItemsControl"/>
    /// so its content (header) may be an element with its own nested hierarchy (<see cref="System.Windows.Controls.ItemsControl"/> elements),
    /// or a simple data element with a <see cref="ItemsSource"/> and a <see cref="ItemTemplate"/>.
    /// </remarks>
    public class C1OrgChart : ItemsControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1OrgChart"/> class.
        /// </summary>
        public C1OrgChart()
        {
            // initialize the default style key
            DefaultStyleKey = typeof(C1OrgChart);

            // update clip bounds if this is the root org-chart
            Loaded += C1OrgChart_Loaded;
            // Clip must track size changes; only the root chart actually sets a clip.
            SizeChanged += C1OrgChart_SizeChanged;

            // center the content by default
            this.HorizontalContentAlignment = HorizontalAlignment.Center;
            this.VerticalContentAlignment = VerticalAlignment.Center;

            // populate the private alignment properties
            Binding bindHorz = new Binding("HorizontalContentAlignment") { Source = this };
            // Private mirror properties route alignment changes into OnPropertyChanged, which
            // rebuilds the node; the inherited content alignment properties have no callback here.
            BindingOperations.SetBinding(this, MyHorzContAlignProperty, bindHorz);
            Binding bindVert = new Binding("VerticalContentAlignment") { Source = this };
            BindingOperations.SetBinding(this, MyVertContAlignProperty, bindVert);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// _gRoot must exist before UpdateContent does anything; until the template is applied,
        /// content updates are ignored.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // get the root grid, the children will be added here
            _gRoot = GetTemplateChild("_gRoot") as Grid;

            // update content
            UpdateContent();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the header object.
        /// </summary>
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width and height to add around each element. 
        /// </summary>
        public Size ChildSpacing
        {
            get { return (Size)GetValue(ChildSpacingProperty); }
            set { SetValue(ChildSpacingProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value for the thickness of the connector lines.
        /// </summary>        
        public double ConnectorThickness
        {
            get { return (double)GetValue(ConnectorThicknessProperty); }
            set { SetValue(ConnectorThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value for the <see cref="Brush"/> used to paint the connectors.
        /// </summary>
        public Brush ConnectorStroke
        {
            get { return (Brush)GetValue(ConnectorStrokeProperty); }
            set { SetValue(ConnectorStrokeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the collection of doubles that define the connector dash style.
        /// </summary>
        public DoubleCollection ConnectorDashArray
        {
            get { return (DoubleCollection)GetValue(ConnectorDashArrayProperty); }
            set { SetValue(ConnectorDashArrayProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that specifies the distance within the dash cap at which the connector dash begins.
        /// </summary>
        public double ConnectorDashOffset
        {
            get { return (double)GetValue(ConnectorDashOffsetProperty); }
            set { SetValue(ConnectorDashOffsetProperty, value); }
        }

        /// <summary>
        /// Gets or sets a <see cref="PenLineCap"/> that specifies how the ends of the dash on the connector are drawn.
        /// </summary>
        public PenLineCap ConnectorDashCap
        {
            get { return (PenLineCap)GetValue(ConnectorDashCapProperty); }
            set { SetValue(ConnectorDashCapProperty, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="PenLineCap"/> that is applied to the end of the connector's dash.
        /// </summary>
        public PenLineCap ConnectorEndLineCap
        {
            get { return (PenLineCap)GetValue(ConnectorEndLineCapProperty); }
            set { SetValue(ConnectorEndLineCapProperty, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="PenLineCap"/> that is applied to the start of the connector's dash.
        /// </summary>
        public PenLineCap ConnectorStartLineCap
        {
            get { return (PenLineCap)GetValue(ConnectorStartLineCapProperty); }
            set { SetValue(ConnectorStartLineCapProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates the <see cref="Orientation"/> of the control (horizontal or vertical).
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Gets or sets the name of the <see cref="PropertyInfo"/> that contains the Items to appear on the <see cref="C1OrgChart"/>
        /// corresponding to the current Header.
        /// </summary>
        public string ChildItemsPath
        {
            get { return (string)GetValue(ChildItemsPathProperty); }
            set { SetValue(ChildItemsPathProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the current node is collapsed or not.
        /// </summary>
        public bool IsCollapsed
        {
            get { return (bool)GetValue(IsCollapsedProperty); }
            set { SetValue(IsCollapsedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the data-template selector object.
        /// </summary>
        public DataTemplateSelector ItemTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ItemTemplateSelectorProperty); }
            set { SetValue(ItemTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// Gets a collection containing the children <see cref="C1OrgChart"/> objects.
        /// </summary>
        public IList<C1OrgChart> ChildNodes
        {
            get
            {
                if (_childNodes == null)
                {
                    List<C1OrgChart> list = new List<C1OrgChart>();
                    // Relies on _spItems being created already; reading this before the first
                    // CreateControlElements throws. The cache is reset each time the controls are
                    // rebuilt.
                    foreach (UIElement element in _spItems.Children)
                    {
                        C1OrgChart child = element as C1OrgChart;
                        if (child != null)
                        {
                            list.Add(child);
                        }
                    }
                    _childNodes = list.AsReadOnly();
                }
                return _childNodes;
            }
        }
        #endregion

        #region Event Handling

        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1OrgChart c1OrgChart = (C1OrgChart)d;

            // exception
            if (e.Property == C1OrgChart.IsCollapsedProperty)
            {
                // Collapsing only hides the child panel and re-arranges; children are kept, so
                // expanding again needs no rebuild.
                if (c1OrgChart._spItems != null)
                {
                    // update visibility
                    c1OrgChart._spItems.Visibility = (bool)e.NewValue ? Visibility.Collapsed : Visibility.Visible;

                    // invalidat ArrangeOverride
                    c1OrgChart.InvalidateArrange();
                }
            }
            else
            {
                // Every other registered property, including the alignment mirrors, triggers a
                // full rebuild of this node and its children.
                c1OrgChart.UpdateContent();
            }
        }

        #endregion

        #region Overide Item Handling
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            // update content
            UpdateContent();

            base.OnItemsChanged(e);
        }

        #endregion

        #region ** Oveeride ArrangeOverride()
        /// <summary>
        /// Runs after base arrange so header and row sizes are final; connector endpoints are
        /// computed from those rendered positions.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // honor base
            Size baseSize = base.ArrangeOverride(finalSize);

            // update header content alignment
            _gHdr.HorizontalAlignment = this.HorizontalContentAlignment;
            _gHdr.VerticalAlignment = this.VerticalContentAlignment;

            // save radius of connector
            double cr = ConnectorThickness / 2;

            // update spacing rows
            if (Orientation == Orientation.Horizontal) // header row above children row
            {
                // The first row (column) is left at zero size when there is no header, so the
                // children start at the top (left) edge.
                _gRoot.RowDefinitions[0].Height = _gHdr.Children.Count == 0
                    ? new GridLength(0) // header not visible, don't show the spacer
                    : new GridLength(1, GridUnitType.Auto); // below this node, children extend downwards
            }
            else // header column beside children column
            {
                _gRoot.ColumnDefinitions[0].Width = _gHdr.Children.Count == 0
                    ? new GridLength(0) // header not visible, don't show the spacer
                    : new GridLength(1, GridUnitType.Auto); // children extend to the right
            }

            // initialize points
            Point ptThis = GetHeaderCenter(this);
            // Point on the boundary between the header cell and the children cell; the down line
            // ends and the across line runs here.
            Point ptSpan = GetSpacingCenter();

            // up link: to parent (if does)
            if (_parent != null)
            {
                // get center of parent's header
                this.GetHeaderCenter(_parent);

                // adjust connector
                if (Orientation == Orientation.Horizontal)
                {
                    // Up line goes from this header's center straight to the top edge (Y2 = 0),
                    // where the parent's across line is drawn.
                    _lnUp.X1 = _lnUp.X2 = ptThis.X;
                    _lnUp.Y1 = ptThis.Y;
                    _lnUp.Y2 = 0;
                }
                else
                {
                    // Vertical orientation mirrors the horizontal case: the line runs left to X =
                    // 0.
                    _lnUp.Y1 = _lnUp.Y2 = ptThis.Y;
                    _lnUp.X1 = ptThis.X;
                    _lnUp.X2 = 0;
                }

                // show connector
                _lnUp.Visibility = Visibility.Visible;
            }
            else
            {
                // hide connector
                _lnUp.Visibility = Visibility.Collapsed;
            }

            // down link: children (if any)
            if (!IsCollapsed && _spItems.Children.Count > 0)
            {
                // adjust connector
                if (Orientation == Orientation.Horizontal)
                {
                    _lnDown.X1 = _lnDown.X2 = ptThis.X;
                    _lnDown.Y1 = ptThis.Y;
                    _lnDown.Y2 = ptSpan.Y;
                }
                else
                {
                    _lnDown.Y1 = _lnDown.Y2 = ptThis.Y;
                    _lnDown.X1 = ptThis.X;
                    _lnDown.X2 = ptSpan.X;
                }

                // show connector
                _lnDown.Visibility = Visibility.Visible;
            }
            else
            {
                // hide connector
                _lnDown.Visibility = Visibility.Collapsed;
            }

            // across link: children (if any, and if there's more than one)

            if (!IsCollapsed && this.ChildNodes.Count > 0)
            {
                // get coordinates of children's headers
                Point pt1 = this.GetHeaderCenter(ChildNodes[0]);
                // First and last children are the extremes because the panel stacks them in order.
                Point pt2 = this.GetHeaderCenter(ChildNodes[ChildNodes.Count - 1]);

                // adjust connector
                if (Orientation == Orientation.Horizontal)
                {
                    _lnAcross.Y1 = _lnAcross.Y2 = ptSpan.Y;
                    // Extended by half the thickness at each end so the square ends of the line
                    // cover the corners where vertical lines meet. Example: thickness 2, children
                    // at X 40 and 160 give a line from 39 to 161.
                    _lnAcross.X1 = Math.Min(pt1.X, ptThis.X) - cr;
                    _lnAcross.X2 = Math.Max(pt2.X, ptThis.X) + cr;
                }
                else
                {
                    _lnAcross.X1 = _lnAcross.X2 = ptSpan.X;
                    _lnAcross.Y1 = Math.Min(pt1.Y, ptThis.Y) - cr;
                    _lnAcross.Y2 = Math.Max(pt2.Y, ptThis.Y) + cr;
                }

                // show connector
                _lnAcross.Visibility = Visibility.Visible;
            }
            else
            {
                // hide connector
                _lnAcross.Visibility = Visibility.Collapsed;
            }

            return baseSize;
        }
        #endregion

        #region ** Create Control Element

        void UpdateContent()
        {
            // _updating guards against re-entry, since setting DataContext or Header on children
            // can fire OnPropertyChanged back into this method.
            if (_gRoot != null && !_updating)
            {
                _updating = true;
                UpdateContentInternal();
                InvalidateArrange();
                _updating = false;
            }
        }

        void UpdateContentInternal()
        {

            // start with the item
            if (Header != null)
            {
                // DataContext is left as it was when Header is null.
                this.DataContext = Header;
            }

            // create the controls needed to display this node
            CreateControlElements();

            // start with this control's item template
            DataTemplate itemTemplate = this.ItemTemplate;

            // select an item template based on this node's header
            if (ItemTemplateSelector != null && Header != null)
            {
                // A null result from the selector falls back to ItemTemplate.
                DataTemplate selectedTemplate = ItemTemplateSelector.SelectTemplate(Header, this);
                if (selectedTemplate != null)
                {
                    itemTemplate = selectedTemplate;
                }
            }

            // insert the header element
            if (Header != null && itemTemplate != null)
            {
                FrameworkElement element = null;

                // create the element using the item template
                element = itemTemplate.LoadContent() as FrameworkElement;

                // put the element on the header grid
                _gHdr.Children.Add(element);
            }


            // check if we want to apply a child template 
            if (itemTemplate != null && Header != null)
            {
                // get the item template data type
                Type templateType = itemTemplate.GetType();
                // Matched by type name, so any class whose name ends this way is treated as
                // hierarchical, whichever assembly defines it.
                if (templateType.Name.EndsWith("HierarchicalDataTemplate"))
                {
                    // it's an hierarchical template - get the item template from the template
                    // NOTE: in WinFX this is done in the HierarchicalDataTemplate class,
                    // but in Silverlight it gets messy because the class exists in the SL core
                    // and the SL toolkit, and they're different (because of bugs).
                    // So we have to do this manually.
                    PropertyInfo pi = itemTemplate.GetType().GetProperty("ItemTemplate");
                    if (pi != null)
                    {
                        // From here on itemTemplate is the template for the children, not for this
                        // header.
                        itemTemplate = pi.GetValue(itemTemplate, null) as DataTemplate;
                    }
                }
            }

            // generate child items from the list obtained above
            var items = this.GetChildItems();
            // Each child receives the resolved child template and its data item as Header; setting
            // Header triggers that child's own build.
            foreach (object o in items)
            {
                // create the chart using our template
                C1OrgChart chart = CreateChildChart();
                chart.ItemTemplate = itemTemplate;
                chart.Header = o;

                // attach the chart to this grid
                _spItems.Children.Add(chart);
            }
        }

        /// <summary>
        /// Copies every public static DependencyProperty field of this class to the child, except
        /// ItemsSource and IsCollapsed, so each child starts expanded and gets its own items.
        /// </summary>
        C1OrgChart CreateChildChart()
        {
            // create child
            C1OrgChart chart = new C1OrgChart();

            // clone properties using bindings 
            FieldInfo[] fields = null;
            BindingFlags flags = BindingFlags.Static | BindingFlags.Public;
            fields = typeof(C1OrgChart).GetFields(flags);
            foreach (var info in fields)
            {
                DependencyProperty dp = info.GetValue(null) as DependencyProperty;
                // MyHorz/MyVertContAlign are private, so they are not among these fields; the
                // content alignments are copied separately below.
                if (dp != null && dp != ItemsControl.ItemsSourceProperty && dp != IsCollapsedProperty)
                {
                    CopyProperty(dp, chart);
                }
            }

            // clone Control.HorizontalContentAlignmentProperty and Control.VerticalContentAlignmentProperty
            CopyProperty(Control.HorizontalContentAlignmentProperty, chart);
            CopyProperty(Control.VerticalContentAlignmentProperty, chart);

            // keep the parent so we can handle connector lines
            chart._parent = this;

            // done
            return chart;
        }

        /// <summary>
        /// Only locally set values are copied; for a binding the same Binding object is reapplied
        /// to the child rather than the evaluated value.
        /// </summary>
        void CopyProperty(DependencyProperty dp, FrameworkElement dst)
        {
            // get the original binding (Silverlight does not have Binding.Clone())
            object expr = ReadLocalValue(dp);
            // ReadLocalValue returns DependencyProperty.UnsetValue, not null, when nothing is set
            // locally, so this check always passes and the else branch copies the effective value.
            if (expr != null)
            {
                BindingExpression be = expr as BindingExpression;
                if (be != null)
                {
                    dst.SetBinding(dp, be.ParentBinding);
                }
                else
                {
                    dst.SetValue(dp, GetValue(dp));
                }
            }
        }

        void CreateControlElements()
        {
            // Child list cache is cleared here because _spItems is replaced below.
            this._childNodes = null;

            // clear the chart
            _gRoot.Children.Clear();
            _gRoot.RowDefinitions.Clear();
            _gRoot.ColumnDefinitions.Clear();

            // create the rows and columns for the selected template
            if (Orientation == Orientation.Horizontal) // HEADER ABOVE CHILDREN
            {
                // row for header, row for children
                for (int r = 0; r < 2; r++)
                {
                    RowDefinition rd = new RowDefinition();
                    rd.Height = new GridLength(1, GridUnitType.Auto);

                    // add to grid
                    _gRoot.RowDefinitions.Add(rd);
                }
            }
            else // VERTICAL: HEADER | CHILDREN
            {
                // column for header, column for children
                for (int c = 0; c < 2; c++)
                {
                    ColumnDefinition cd = new ColumnDefinition();
                    cd.Width = new GridLength(1, GridUnitType.Auto);

                    // add to grid
                    _gRoot.ColumnDefinitions.Add(cd);
                }
            }

            // create connector lines
            this._lnUp = CreateConnector(this._parent);
            this._lnDown = CreateConnector(this);
            this._lnAcross = CreateConnector(this);

            // create header grid (single cell, includes header and spacing)
            this._gHdr = new Grid();
            _gHdr.HorizontalAlignment = this.HorizontalContentAlignment;
            _gHdr.VerticalAlignment = this.VerticalContentAlignment;
            _gHdr.Margin = GetHeaderMargin();
            _gRoot.Children.Add(_gHdr);

            // create _spItems (collapsible stack panel that shows the children)
            this._spItems = new StackPanel();
            _spItems.HorizontalAlignment = _gHdr.HorizontalAlignment;
            _spItems.VerticalAlignment = _gHdr.VerticalAlignment;
            _spItems.SetValue(Grid.RowProperty, 1);
            _spItems.SetValue(Grid.ColumnProperty, 1);
            // Children stack across the orientation: horizontal chart means a vertical panel of
            // children, and the reverse.
            _spItems.Orientation = Orientation == Orientation.Horizontal
                ? Orientation.Vertical
                : Orientation.Horizontal;
            _spItems.Visibility = IsCollapsed
                ? System.Windows.Visibility.Collapsed
                : System.Windows.Visibility.Visible;

            _gRoot.Children.Add(_spItems);
        }

        #endregion

        #region ** support

        /// <summary>
        /// Assigning ItemsSource replaces the Items contents; the method returns Items either way,
        /// so with no matching property it returns whatever items were set directly.
        /// </summary>
        IEnumerable GetChildItems()
        {
            PropertyInfo prop = GetChildItemsProperty();
            if (prop != null)
            {
                IEnumerable list = prop.GetValue(Header, null) as IEnumerable;
                if (list != null)
                {
                    this.ItemsSource = list;
                }
            }
            return this.Items;
        }

        /// <summary>
        /// Order of lookup: a hierarchical template's ItemsSource binding path, then
        /// ChildItemsPath, then the first generic enumerable property whose single type argument
        /// equals the header's exact type.
        /// </summary>
        PropertyInfo GetChildItemsProperty()
        {
            if (Header != null)
            {
                // check ItemTemplate
                if (this.ItemTemplate != null)
                {
                    // get the item template data type
                    Type templateType = this.ItemTemplate.GetType();
                    if (templateType.Name.EndsWith("HierarchicalDataTemplate"))
                    {
                        // it's an hierarchical template - get the item templates used to generate the items
                        // NOTE: we take the safest approach here, which is to use the ItemsSource property,
                        // which is the one that really matters. This handles templates that have children
                        // but are empty.
                        PropertyInfo pi = ItemTemplate.GetType().GetProperty("ItemsSource");
                        if (pi != null)
                        {
                            Binding b = pi.GetValue(this.ItemTemplate, null) as Binding;
                            if (b != null)
                            {
                                // Only a plain property name works; a dotted path returns null
                                // from GetProperty.
                                return Header.GetType().GetProperty(b.Path.Path);
                            }
                        }
                    }
                }

                // if the user gave us a specific value in the ChildItemsPath, use it
                if (!string.IsNullOrEmpty(this.ChildItemsPath))
                {
                    return Header.GetType().GetProperty(this.ChildItemsPath);
                }

                // otherwise, return the first property that is a list of our header type
                foreach (PropertyInfo pi in Header.GetType().GetProperties())
                {
                    Type type = pi.PropertyType;
                    if (typeof(IEnumerable).IsAssignableFrom(type) && type.IsGenericType)
                    {
                        Type[] cargType = type.GetGenericArguments();
                        // The exact runtime type is compared, so a list of a base type or a
                        // derived type is not matched.
                        if (cargType.Length == 1 && cargType[0] == Header.GetType())
                        {
                            return pi;
                        }
                    }
                }
            }

            // not found
            return null;
        }

        /// <summary>
        /// A null owner falls back to this node, which happens for the root's up line.
        /// </summary>
        Line CreateConnector(C1OrgChart owner)
        {
            Line line = new Line();
            if (owner == null)
            {
                owner = this;
            }
            line.Visibility = Visibility.Collapsed;
            line.Stroke = owner.ConnectorStroke;
            line.StrokeThickness = owner.ConnectorThickness;
            line.StrokeDashArray.Clear();
            if (this.ConnectorDashArray != null)
            {
                foreach (double d in owner.ConnectorDashArray)
                {
                    line.StrokeDashArray.Add(d);
                }
            }
            line.StrokeDashCap = owner.ConnectorDashCap;
            line.StrokeEndLineCap = owner.ConnectorEndLineCap;
            line.StrokeStartLineCap = owner.ConnectorStartLineCap;

            // Spans both cells so line coordinates are in root-grid space, matching the points
            // from GetHeaderCenter.
            line.SetValue(Grid.RowSpanProperty, 2);
            line.SetValue(Grid.ColumnSpanProperty, 2);

            // Top-left alignment keeps the grid from shifting the line, so X/Y values are absolute
            // grid coordinates.
            line.HorizontalAlignment = HorizontalAlignment.Left;
            line.VerticalAlignment = VerticalAlignment.Top;

            // notice that our root grid only has 2 cells, so we add 
            // the lines on top of our children controls
            _gRoot.Children.Add(line);

            // done
            return line;
        }

        /// <summary>
        /// Valid only after layout; before the first arrange RenderSize is zero and the point is
        /// the header's top-left corner.
        /// </summary>
        Point GetHeaderCenter(C1OrgChart chart)
        {
            // get chart's header
            Grid gHdr = chart._gHdr;

            // get element width and height
            Size sz = gHdr.RenderSize;

            // get element center point in element coordinates
            Point pt = new Point(sz.Width / 2, sz.Height / 2);

            // return point in root grid coordinates
            return gHdr.TransformToVisual(_gRoot).Transform(pt);
        }

        Point GetSpacingCenter()
        {
            Point pt = new Point(0, 0);
            if (Orientation == Orientation.Horizontal)
            {
                pt.Y = _gRoot.RowDefinitions[0].ActualHeight;
            }
            else
            {
                pt.X = _gRoot.ColumnDefinitions[0].ActualWidth;
            }
            return pt;
        }

        /// <summary>
        /// Half the spacing on each side, so neighbours end up a full ChildSpacing apart. Example:
        /// spacing 20x20 gives a margin of 10 all round.
        /// </summary>
        Thickness GetHeaderMargin()
        {
            double wid = ChildSpacing.Width / 2;
            double hei = ChildSpacing.Height / 2;
            Thickness thk = new Thickness(wid, hei, wid, hei);
            // A root node, or a child of a header-less node, has no up line, so the leading margin
            // is removed.
            if (_parent == null || _parent.Header == null)
            {
                if (Orientation == Orientation.Horizontal)
                {
                    thk.Top = 0;
                }
                else
                {
                    thk.Left = 0;
                }
            }
            return thk;
        }
        #endregion

        #region ** clipping
        // clip to bounds (no shadows)
        void UpdateClipBounds()
        {
            // Only the root clips, to its own size; nested charts draw inside that clip.
            if (_parent == null)
            {
                RectangleGeometry geo = new RectangleGeometry();
                geo.Rect = new Rect(0, 0, this.ActualWidth, this.ActualHeight);
                this.Clip = geo;
            }
        }

        void C1OrgChart_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateClipBounds();
        }

        void C1OrgChart_Loaded(object sender, RoutedEventArgs e)
        {
            // Ensures the template is in place and the content is built before the first clip
            // update.
            this.ApplyTemplate();
            UpdateClipBounds();
        }
        #endregion

        #region ** fields

        //additional: store the alignment private to notify the orgchart Item rearrangment.

        Grid _gRoot;    //the root layout grid
        Grid _gHdr;     //the header grid
        Line _lnUp;     //connectors
        Line _lnDown;
        Line _lnAcross;

        C1OrgChart _parent;
        StackPanel _spItems;

        ReadOnlyCollection<C1OrgChart> _childNodes; // to save C1OrgChart.ChildNodes property
        bool _updating; // to avoid concurrency when updating chart contents

        static DependencyProperty MyHorzContAlignProperty =
            DependencyProperty.Register("MyHorzContAlign", typeof(HorizontalAlignment), typeof(C1OrgChart),
            new PropertyMetadata(new PropertyChangedCallback(OnPropertyChanged)));
        static DependencyProperty MyVertContAlignProperty =
            DependencyProperty.Register("MyVertContAlign", typeof(VerticalAlignment), typeof(C1OrgChart),
            new PropertyMetadata(new PropertyChangedCallback(OnPropertyChanged)));


        /// <summary>
        /// Identifies the <see cref="Header"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(C1OrgChart), new PropertyMetadata(new PropertyChangedCallback(OnPropertyChanged)));
        /// <summary>
        /// Identifies the <see cref="ChildSpacing"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ChildSpacingProperty =
            DependencyProperty.Register("ChildSpacing", typeof(Size), typeof(C1OrgChart), new PropertyMetadata(new Size(20, 20), new PropertyChangedCallback(OnPropertyChanged)));
        /// <summary>
        /// Identifies the <see cref="ConnectorThickness"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ConnectorThicknessProperty =
            DependencyProperty.Register("ConnectorThickness", typeof(double), typeof(C1OrgChart), new PropertyMetadata(1.0, new PropertyChangedCallback(OnPropertyChanged)));
        /// <summary>
        /// Identifies the <see cref="ConnectorStroke"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ConnectorStrokeProperty =
            DependencyProperty.Register("ConnectorStroke", typeof(Brush), typeof(C1OrgChart), new PropertyMetadata(new SolidColorBrush(Colors.Black), new PropertyChangedCallback(OnPropertyChanged)));
        /// <summary>
        /// Identifies the <see cref="ConnectorDashArray"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ConnectorDashArrayProperty =
            DependencyProperty.Register("ConnectorDashArray", typeof(DoubleCollection), typeof(C1OrgChart), new PropertyMetadata(new DoubleCollection(), new PropertyChangedCallback(OnPropertyChanged)));
        /// <summary>
        /// Identifies the <see cref="ConnectorDashOffset"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ConnectorDashOffsetProperty =
            DependencyProperty.Register("ConnectorDashOffset", typeof(double), typeof(C1OrgChart), new PropertyMetadata(0.0, new PropertyChangedCallback(OnPropertyChanged)));
        /// <summary>
        /// Identifies the <see cref="ConnectorDashCap"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ConnectorDashCapProperty =
            DependencyProperty.Register("ConnectorDashCap", typeof(PenLineCap), typeof(C1OrgChart), new PropertyMetadata(PenLineCap.Flat, new PropertyChangedCallback(OnPropertyChanged)));
        /// <summary>
        /// Identifies the <see cref="ConnectorEndLineCap"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ConnectorEndLineCapProperty =
            DependencyProperty.Register("ConnectorEndLineCap", typeof(PenLineCap), typeof(C1OrgChart), new PropertyMetadata(PenLineCap.Flat, new PropertyChangedCallback(OnPropertyChanged)));
        /// <summary>
        /// Identifies the <see cref="ConnectorStartLineCap"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ConnectorStartLineCapProperty =
            DependencyProperty.Register("ConnectorStartLineCap", typeof(PenLineCap), typeof(C1OrgChart), new PropertyMetadata(PenLineCap.Flat, new PropertyChangedCallback(OnPropertyChanged)));
        /// <summary>
        /// Identifies the <see cref="Orientation"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(C1OrgChart), new PropertyMetadata(Orientation.Horizontal, new PropertyChangedCallback(OnPropertyChanged)));
        /// <summary>
        /// Identifies the <see cref="ChildItemsPath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ChildItemsPathProperty =
            DependencyProperty.Register("ChildItemsPath", typeof(string), typeof(C1OrgChart), new PropertyMetadata(new PropertyChangedCallback(OnPropertyChanged)));
        /// <summary>
        /// Identifies the <see cref="IsCollapsed"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsCollapsedProperty =
            DependencyProperty.Register("IsCollapsed", typeof(bool), typeof(C1OrgChart), new PropertyMetadata(false, new PropertyChangedCallback(OnPropertyChanged)));
        /// <summary>
        /// Identifies the <see cref="ItemTemplateSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateSelectorProperty =
            DependencyProperty.Register("ItemTemplateSelector", typeof(DataTemplateSelector), typeof(C1OrgChart), new PropertyMetadata(new PropertyChangedCallback(OnPropertyChanged)));

        #endregion
    }
}

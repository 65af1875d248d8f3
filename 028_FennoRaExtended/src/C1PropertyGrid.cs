using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using FennoRa.Extended.PropertyGrid;

namespace FennoRa.Extended
{
    /// <summary>
    /// Represents a list to display the properties and methods of an object and allows to modify it.
    /// </summary>
    [StyleTypedProperty(Property="LabelStyle",StyleTargetType=typeof(TextBlock))]
    [StyleTypedProperty(Property = "CategoryContainerStyle", StyleTargetType = typeof(C1Expander))]
    [StyleTypedProperty(Property = "ScrollBarStyle", StyleTargetType = typeof(ScrollBar))]
    [TemplatePart(Name = PropertiesElementName, Type = typeof(ItemsControl))]
    [TemplatePart(Name = MethodsElementName, Type = typeof(ItemsControl))]
    [TemplatePart(Name = DescriptionElementName, Type = typeof(TextBlock))]
    [TemplatePart(Name = DescriptionAreaElementName, Type = typeof(Border))]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
    public partial class C1PropertyGrid : Control
    {
        #region Fields

        /// <summary>
        /// Names of the template parts looked up in OnApplyTemplate. Only Methods is required. A
        /// missing Properties, Description or DescriptionArea part is still recorded in the error
        /// text, and any recorded error stops the template from loading.
        /// </summary>
        internal const string PropertiesElementName = "Properties";
        internal const string MethodsElementName = "Methods";
        internal const string DescriptionElementName = "Description";
        internal const string DescriptionAreaElementName = "DescriptionArea";

        AutomationPeer _peer = null;
        /// <summary>
        /// Counts the property boxes created by the last refresh whose Loaded event has not fired
        /// yet. It is set to the number of groups, and a group whose box was cancelled is
        /// counted down at once. When the count reaches zero, PropertyBoxesLoaded is raised and the
        /// measured label width is published.
        /// </summary>
        int _propertyBoxesToLoad = 0;
        /// <summary>
        /// Counts the method boxes that are still waiting for Loaded. mBox_Loaded decrements it
        /// without checking its value, so once it is past zero the loaded events are not raised
        /// again until the next recreate resets it.
        /// </summary>
        int _methodBoxesToLoad = 0;
        /// <summary>
        /// Set while OnSelectedObjectChanged clears SelectedObjects. The Reset handler reads it so
        /// that it does not null SelectedObject again while that object is being assigned.
        /// </summary>
        bool _isInnerDoingSetSelectObjects = false;
        /// <summary>
        /// Set while the collection handler assigns SelectedObject. OnSelectedObjectChanged reads
        /// it so that it does not clear the collection that raised the change.
        /// </summary>
        bool _isInnerDoingSetSelectObject = false;
        bool _throwLabelWidthChanged = true;
        bool _throwIsMouseOverChanged = true;
        /// <summary>
        /// The largest DesiredLabelWidth seen among loaded property boxes. Nothing resets it
        /// between refreshes, so it can only grow.
        /// </summary>
        double _tempDesiredLabelWidth = 0;
        /// <summary>
        /// Maps each category name to its expander. A recreating refresh clears it, and each name
        /// appears at most once.
        /// </summary>
        Dictionary<string, C1Expander> _categories;
        internal bool _isLoaded = false;
        internal ItemsControl _elementProperties;
        internal ItemsControl _elementMethods;
        internal TextBlock _elementDescription;
        internal Border _elementDescriptionArea;


        #endregion

        #region Events

        /// <summary>
        /// Occurs when a property box is added to the <see cref="C1PropertyGrid"/>.
        /// </summary>
        public event PropertyBoxChangedEventHandler PropertyBoxAdded;

        /// <summary>
        /// Occurs when a property box is removed from the <see cref="C1PropertyGrid"/>.
        /// </summary>
        public event PropertyBoxChangedEventHandler PropertyBoxRemoved;

        /// <summary>
        /// Occurs when the property boxes have been loaded in the <see cref="C1PropertyGrid"/>.
        /// </summary>
        public event EventHandler PropertyBoxesLoaded;

        /// <summary>
        /// Occurs when the method boxes have been loaded in the <see cref="C1PropertyGrid"/>.
        /// </summary>
        public event EventHandler MethodBoxesLoaded;

        [Obsolete("Please use PropertyBoxAdded or PropertyBoxesLoaded events.")]
        public event EventHandler PropertyBoxChanged;

        [Obsolete("Please use MethodBoxesLoaded events.")]
        public event EventHandler MethodBoxChanged;

        /// <summary>
        /// Occurs when a property within the <see cref="C1PropertyGrid"/> is reseting.
        /// </summary>
        public event PropertyBoxChangedEventHandler PropertyResetting;

        /// <summary>
        /// Occurs when a property within the <see cref="C1PropertyGrid"/> was reset.
        /// </summary>
        public event PropertyBoxChangedEventHandler PropertyReset;

        #endregion

        #region Overrides

        /// <summary>
        /// When overridden in a derived class, returns class-specific <see cref="System.Windows.Automation.Peers.AutomationPeer"/> subclass to be used by the Silverlight automation infrastructure.
        /// </summary>
        /// <returns>The class-specific <see cref="System.Windows.Automation.Peers.AutomationPeer"/> subclass.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The peer is created once and cached. If the factory returns null, no peer is cached,
            // and the next call tries the factory again.
            if (_peer == null)
            {
                _peer = AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1PropertyGrid));
            }

            return _peer ?? base.OnCreateAutomationPeer();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the collection of available editors currently bound to this instance
        /// </summary>
        public List<ITypeEditorControl> AvailableEditors { get; internal set; }
        
        #endregion

        #region Event handlers

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler ValueChanged;
        
        /// <summary>
        /// Raises the <see cref="FennoRa.Extended.C1PropertyGrid.ValueChanged"/> event.
        /// </summary>
        /// <param name="sender">The current <see cref="FennoRa.Extended.C1PropertyGrid"/>.</param>
        /// <param name="args">A <see cref="System.ComponentModel.PropertyChangedEventArgs"/> that contains the event data.</param>
        private void OnSOPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (ValueChanged != null) ValueChanged(this, args);
        }
        
        /// <summary>
        /// Occurs when a category container is added to the C1PropertyGrid.
        /// </summary>
        public event CategoryContainerChangedEventHandler CategoryContainerAdded;

        /// <summary>
        /// Occurs when a category container is removed from the C1PropertyGrid.
        /// </summary>
        public event CategoryContainerChangedEventHandler CategoryContainerRemoved;

        /// <summary>
        /// Gets the collection of category containers created by this C1PropertyGrid.
        /// </summary>
        public Dictionary<string, C1Expander> CategoryContainers
        {
            // This returns the live dictionary itself. A recreating refresh clears and refills it.
            get {return _categories;}
        }

        /// <summary>
        /// Gets or sets the padding inside the editors of a property box.
        /// </summary>
        public Thickness EditorPadding
        {
            get { return (Thickness)GetValue(EditorPaddingProperty); }
            set { SetValue(EditorPaddingProperty, value); }
        }

        /// <summary>
        /// Identifies the EditorPadding dependency property.
        /// </summary>
        public static readonly DependencyProperty EditorPaddingProperty =
            DependencyProperty.Register("EditorPadding", typeof(Thickness), typeof(C1PropertyGrid), null);

        /// <summary>
        /// Gets or sets a brush that describes the border background of the property boxes contained in this C1PropertyGrid.
        /// </summary>
        public Brush PropertyBorderBrush
        {
            get { return (Brush)GetValue(PropertyBorderBrushProperty); }
            set { SetValue(PropertyBorderBrushProperty, value); }
        }

        /// <summary>
        /// Identifies the PropertyBorderBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty PropertyBorderBrushProperty =
            DependencyProperty.Register("PropertyBorderBrush", typeof(Brush), typeof(C1PropertyGrid),
                new PropertyMetadata(new SolidColorBrush(){Color = Color.FromArgb(Convert.ToByte("#FFDCDCDC".Substring(1, 2), 16), Convert.ToByte("#FFDCDCDC".Substring(3, 2), 16), Convert.ToByte("#FFDCDCDC".Substring(5, 2), 16), Convert.ToByte("#FFDCDCDC".Substring(7, 2), 16))}));

        /// <summary>
        /// Gets or sets the border thickness of the property boxes contained in this C1PropertyGrid.
        /// </summary>
        public Thickness PropertyBorderThickness
        {
            get { return (Thickness)GetValue(PropertyBorderThicknessProperty); }
            set { SetValue(PropertyBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Identifies the PropertyBorderThickness dependency property.
        /// </summary>
        public static readonly DependencyProperty PropertyBorderThicknessProperty =
            DependencyProperty.Register("PropertyBorderThickness", typeof(Thickness), typeof(C1PropertyGrid), 
            new PropertyMetadata(new Thickness(0, 0, 0, 1)));

        /// <summary>
        /// Occurs when a property box is added to the C1PropertyGrid.
        /// </summary>
        public event ChangingPropertyBoxEventHandler AddingPropertyBox;

        #endregion

        #region Methods

        /// <summary>
        /// Returns the property editor control of the property given the name of the property.
        /// </summary>
        /// <param name="propertyName">The name of the property</param>
        /// <returns>An editor control of the given property.</returns>
        public ITypeEditorControl GetEditorControl(string propertyName)
        {
            // The lookup goes through the indexer, which matches MemberName exactly and returns
            // null when no box has that name.
            PropertyBox pb = this[propertyName];
            if (pb != null) return pb.CurrentEditor;
            else return null;
        }

        /// <summary>
        /// Returns the label presenter of the property given the name of the property.
        /// </summary>
        /// <param name="propertyName">The name of the property</param>
        /// <returns>A label control of the given property.</returns>
        public TextBlock GetLabel(string propertyName)
        {
            PropertyBox pb = this[propertyName];
            if (pb != null) return pb.Label;
            else return null;
        }

        /// <summary>
        /// Gets the specified property in this <see cref="C1PropertyGrid"/>.
        /// </summary>
        /// <param name="propertyName">Name of a property to get.</param>
        /// <returns>A <see cref="PropertyBox"/> with the specified name.</returns>
        public PropertyBox this[string propertyName]
        {
            get
            {
                if (PropertyBoxes != null && PropertyBoxes.Count > 0)
                {
                    foreach (PropertyBox pb in PropertyBoxes)
                    {
                        // Matching is case-sensitive, and the first box with that MemberName is
                        // returned.
                        if (pb.PropertyAttribute.MemberName.Equals(propertyName)) return pb;
                    }
                }
                return null;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the C1PropertyGrid class.
        /// </summary>
        public C1PropertyGrid()
        {
            // The event hooks are set up before any template exists. SetCustomDefaultValues has to
            // run in the constructor so that SelectedObjects and the attribute collections are
            // never null once the template is applied.
            DefaultStyleKey = typeof(C1PropertyGrid);
            Loaded += (s, e) =>
                {
                    ChangeVisualStateCommon(false);
                    ChangeVisualStateFocus(false);
                };
            IsEnabledChanged += (s, a) =>
                {
                    if (!IsEnabled)
                    {
                        // A disabled control drops the mouse-over flag, so the MouseOver visual
                        // state does not stay set after the control is re-enabled.
                        IsMouseOver = false;
                    }
                    ChangeVisualStateCommon(true);
                };
            GotFocus += C1Control_GotFocus;
            LostFocus += C1Control_LostFocus;
            MouseEnter += C1Control_MouseEnter;
            MouseLeave += C1Control_MouseLeave;
            SetCustomDefaultValues();
        }

        /// <summary>
        /// Creates the default editors and collections used by this C1PropertyGrid.
        /// </summary>
        private void SetCustomDefaultValues()
        {
            AvailableEditors = new List<ITypeEditorControl>();
            // The SelectedObjects property is given a new collection here. Its change callback
            // hooks CollectionChanged and runs Refresh, which returns early at this point because
            // the template parts are still null.
            SelectedObjects = new ObservableCollection<object>();
            AvailableEditors.Add(new BoolEditor());
            AvailableEditors.Add(new ColorEditor());
            AvailableEditors.Add(new BrushEditor());
            AvailableEditors.Add(new ColorPaletteEditor());
            AvailableEditors.Add(new EnumEditor());
            AvailableEditors.Add(new NumericEditor());
            AvailableEditors.Add(new StringEditor());
            AvailableEditors.Add(new ImageSourceEditor());
            AvailableEditors.Add(new UriEditor());
            AvailableEditors.Add(new CollectionEditor(this));
            // The attribute collections are stored through SetValue because their CLR properties
            // have no setter.
            SetValue(PropertyAttributesProperty, new ObservableCollection<PropertyAttribute>());
            SetValue(MethodAttributesProperty, new ObservableCollection<MethodAttribute>());
            MethodBoxes = new List<MethodBox>();
            PropertyBoxes = new List<PropertyBox>();
            // Any add or remove on either attribute collection rebuilds the whole grid.
            PropertyAttributes.CollectionChanged += (s, e) => Refresh();
            MethodAttributes.CollectionChanged += (s, e) => Refresh();
            // Changing LabelWidth clears the DesiredLabelWidth set on the grid, so ArrangeOverride
            // stops pushing that width to the boxes.
            LabelWidthChanged += (s, e) => SetValue(PropertyBox.DesiredLabelWidthProperty, 0d);
            _categories = new Dictionary<string, C1Expander>();
        }

        /// <summary>
        /// Keeps the SelectedObject property in sync with the SelectedObjects collection.
        /// </summary>
        /// <param name="sender">The SelectedObjects collection.</param>
        /// <param name="e">A NotifyCollectionChangedEventArgs that contains the event data.</param>
        private void SelectedObjects_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Add, Remove and Replace keep SelectedObject equal to the first selected item. Reset
            // (Clear) nulls SelectedObject, unless the clear came from OnSelectedObjectChanged
            // itself.
            if (e.Action != NotifyCollectionChangedAction.Reset)
            {
                // Reference comparison: SelectedObject is only replaced when the first item is a
                // different instance. This avoids a reassignment loop.
                if (SelectedObjects.Count > 0 && (SelectedObject == null || SelectedObjects[0] != SelectedObject))
                {
                    _isInnerDoingSetSelectObject = true;
                    SelectedObject = SelectedObjects[0];
                    _isInnerDoingSetSelectObject = false;
                }
            }
            else if (SelectedObject != null && !_isInnerDoingSetSelectObjects)
            {
                _isInnerDoingSetSelectObject = true;
                SelectedObject = null;
                _isInnerDoingSetSelectObject = false;
            }
            // Every collection change ends in a full recreate, even when SelectedObject was
            // assigned just before and already refreshed.
            Refresh();
        }
        #endregion

        #region Functional methods

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application 
        /// code or internal processes (such as a rebuilding layout pass) call
        /// <see cref="M:System.Windows.FrameworkElement.ApplyTemplate"/>. 
        /// In simplest terms, this means the method is called just before a UI 
        /// element displays in an application. For more information, see 
        /// Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            string errors = string.Empty;
            base.OnApplyTemplate();
            _isLoaded = true;
            _elementProperties = GetTemplateChild<ItemsControl>(PropertiesElementName, false, ref errors);
            _elementMethods = GetTemplateChild<ItemsControl>(MethodsElementName, true, ref errors);
            _elementDescription = GetTemplateChild<TextBlock>(DescriptionElementName, false ,ref errors);
            _elementDescriptionArea = GetTemplateChild<Border>(DescriptionAreaElementName, false, ref errors);
            // When any part fails verification, the grid is marked not loaded. No template at all
            // returns quietly. A wrong template throws at run time but is tolerated in the
            // designer.
            if (!string.IsNullOrEmpty(errors))
            {
                _isLoaded = false;
                if (Template == null)
                {
                    return;
                }
                else if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1PropertyGrid.\nDetails: {0}", errors));
                }
                return;
            }
            ChangeVisualStateCommon(false);
            ChangeVisualStateFocus(false);
            OnAfterApplyTemplate();
        }

        /// <summary>
        /// Loads the content and applies the panels and description settings once the template is applied.
        /// </summary>
        private void OnAfterApplyTemplate()
        {
            // Refresh runs first, and the panels and description area are applied after it. Before
            // this point, Refresh and the panel handlers do nothing because the parts or _isLoaded
            // are not set yet.
            Refresh();
            OnPropertiesPanelChanged(null);
            OnMethodsPanelChanged(null);
            OnShowDescriptionChanged(false);
        }

        #region Event methods

        /// <summary>
        /// Raise the CategoryContainerAdded event.
        /// </summary>
        /// <param name="categoryContainer">A CategoryContainer added to the C1PropertyGrid.</param>
        private void OnCategoryContainerAdded(C1Expander categoryContainer)
        {
            if (CategoryContainerAdded != null) CategoryContainerAdded(this, new CategoryContainerChangedEventArgs(categoryContainer));
        }

        /// <summary>
        /// Raise the CategoryContainerRemoved event.
        /// </summary>
        /// <param name="categoryContainer">A CategoryContainer removed from the C1PropertyGrid.</param>
        private void OnCategoryContainerRemoved(C1Expander categoryContainer)
        {
            if (CategoryContainerRemoved != null) CategoryContainerRemoved(this, new CategoryContainerChangedEventArgs(categoryContainer));
        }

        /// <summary>
        /// Raise the AddingPropertyBox event.
        /// </summary>
        /// <param name="e">A ChangingPropertyBoxEventArgs that contains the event data.</param>
        private void OnAddingPropertyBox(ChangingPropertyBoxEventArgs e)
        {
            if (AddingPropertyBox != null) AddingPropertyBox(this, e);
        }

        /// <summary>
        /// Raise the PropertyBoxAdded event.
        /// </summary>
        /// <param name="propertyBox">A PropertyBox added to the C1PropertyGrid.</param>
        private void OnPropertyBoxAdded(PropertyBox propertyBox)
        {
            if (PropertyBoxAdded != null) PropertyBoxAdded(this, new PropertyBoxChangedEventArgs(propertyBox));
        }

        /// <summary>
        /// Raise the PropertyBoxRemoved event.
        /// </summary>
        /// <param name="propertyBox">A PropertyBox removed from the C1PropertyGrid.</param>
        private void OnPropertyBoxRemoved(PropertyBox propertyBox)
        {
            if (PropertyBoxRemoved != null) PropertyBoxRemoved(this, new PropertyBoxChangedEventArgs(propertyBox));
        }

        /// <summary>
        /// Raise the PropertyBoxesLoaded event.
        /// </summary>
        private void OnPropertyBoxesLoaded()
        {
            if (PropertyBoxesLoaded != null) PropertyBoxesLoaded(this, new EventArgs());
        }

        /// <summary>
        /// Raise the MethodBoxesLoaded event.
        /// </summary>
        private void OnMethodBoxesLoaded()
        {
            if (MethodBoxesLoaded != null) MethodBoxesLoaded(this, new EventArgs());
        }

        /// <summary>
        /// Raise the PropertyBoxChanged event.
        /// </summary>
        private void OnPropertyBoxChanged()
        {
            if (PropertyBoxChanged != null) PropertyBoxChanged(this, new EventArgs());
        }

        /// <summary>
        /// Raise the MethodBoxChanged event/
        /// </summary>
        private void OnMethodBoxChanged()
        {
            if (MethodBoxChanged != null) MethodBoxChanged(this, new EventArgs());
        }

        /// <summary>
        /// Raise the PropertyResetting event.
        /// </summary>
        /// <param name="e">A PropertyBoxChangedEventArgs that contains the event data.</param>
        private void pBox_PropertyResetting(object sender, PropertyBoxChangedEventArgs e)
        {
            if (PropertyResetting != null) PropertyResetting(this, e);
        }

        /// <summary>
        /// Raise the PropertyReset event.
        /// </summary>
        /// <param name="e">A PropertyBoxChangedEventArgs that contains the event data.</param>
        private void pBox_PropertyReset(object sender, PropertyBoxChangedEventArgs e)
        {
            if (PropertyReset != null) PropertyReset(this, e);
        }

        #endregion

        #endregion

        #region Alternatives and complements

        /// <summary>
        /// Adjust the label width to the specified value.
        /// </summary>
        /// <param name="finalSize">A Size that indicates the width of the PropertyGrid together with the desired label width.</param>
        /// <returns>Size of the C1PropertyGrid after applying the layout rules.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // A DesiredLabelWidth of 0 (the state after LabelWidth changes) leaves the box label
            // widths as they are.
            double labelWidth = (double)GetValue(PropertyBox.DesiredLabelWidthProperty);
            if (labelWidth > 0)
            {
                foreach (PropertyBox pb in PropertyBoxes)
                {
                    pb.AdjustLabelWidth(labelWidth);
                }
            }
            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// Creates and loads all category containers and properties from the attributes.
        /// </summary>
        /// <returns>True if category containers are used, otherwise false.</returns>
        private bool CreateCategories(IEnumerable<PropertyAttribute> properties)
        {
            bool useCategorizedContainers = false;
            // Every property with a category gets its container. Properties without one use
            // DefaultCategoryName when it is non-empty. Otherwise they stay uncategorized and are
            // added directly to the properties list.
            IEnumerable<PropertyAttribute> assignedCategories = properties.Where(pa => !string.IsNullOrEmpty(pa.Category));
            foreach (PropertyAttribute pd in assignedCategories)
            {
                CreateCategoryContainer(pd.Category);
                useCategorizedContainers = true;
            }
            if (!string.IsNullOrEmpty(DefaultCategoryName))
            {
                CreateCategoryContainer(DefaultCategoryName);
                useCategorizedContainers = true;
            }
            return useCategorizedContainers;
        }

        /// <summary>
        /// Gets whether or not a given member meets the conditions to be displayed in the C1PropertyGrid.
        /// </summary>
        /// <param name="pd">A PropertyAttribute that defines the member to check.</param>
        /// <returns></returns>
        private bool PropertyAttributesFilter(PropertyAttribute pd)
        {
            return pd != null 
                && pd.Browsable
                && CheckMember(false, pd.MemberName);
        }

        /// <summary>
        /// The same check as PropertyAttributesFilter, applied to methods.
        /// </summary>
        private bool MethodAttributesFilter(MethodAttribute md)
        {
            return md != null
                && md.Browsable
                && CheckMember(true, md.MemberName);
        }

        private void MergeAttributes<TAttribute>(IEnumerable<TAttribute> main, IEnumerable<TAttribute> customAttributes)
            where TAttribute : MemberAttribute
        {
            if (main != null && customAttributes != null)
            {
                foreach (TAttribute item in main)
                {
                    // Only the first matching custom attribute is merged. Any later duplicates for
                    // the same member are ignored.
                    item.Merge(customAttributes.FirstOrDefault(d => FindAttribute<TAttribute>(d, item)));
                }
            }
        }

        /// <summary>
        /// Creates a category container and adds it if it doesn't exist.
        /// </summary>
        /// <param name="categoryName">A name for the category container.</param>
        private void CreateCategoryContainer(string categoryName)
        {
            // Containers are created once per name. Calling again with an existing name leaves
            // that expander unchanged.
            if (!_categories.ContainsKey(categoryName))
            {
                C1Expander c1e = new C1Expander();
                c1e.Style = CategoryContainerStyle;
                ItemsControl icontrol = new ItemsControl();
                icontrol.IsTabStop = false;
                if (PropertiesPanel != null)
                {
                    icontrol.ItemsPanel = PropertiesPanel;
                }
                c1e.Content = icontrol;
                c1e.Header = categoryName;
                c1e.IsExpanded = true;
                // The expander visuals are bound to this grid, so later brush changes reach
                // existing categories without a refresh.
                c1e.SetBinding(Control.BackgroundProperty, this, pg => pg.Background);
                c1e.SetBinding(Control.ForegroundProperty, this, pg => pg.Foreground);
                c1e.SetBinding(C1Expander.HeaderBackgroundProperty, this, pg => pg.CategoryBackground);
                c1e.SetBinding(C1Expander.HeaderForegroundProperty, this, pg => pg.CategoryForeground);
                c1e.SetBinding(Control.BorderBrushProperty, this, pg => pg.BorderBrush);
                c1e.SetBinding(C1Expander.MouseOverBrushProperty, this, pg => pg.MouseOverBrush);
                c1e.SetBinding(C1Expander.ExpandedBackgroundProperty, this, pg => pg.PressedBrush);
                _categories.Add(categoryName, c1e);
                OnCategoryContainerAdded(c1e);
            }
        }

        /// <summary>
        /// Gets a value whether the specified member can be added to the collection or not.
        /// </summary>
        /// <param name="isMethod">True if the member is a method, false otherwise.</param>
        /// <param name="name">Name of the member to check.</param>
        /// <returns></returns>
        private bool CheckMember(bool isMethod, string name)
        {
            // Only the first non-null selected object decides the check. Members that exist only
            // on later objects of other types are filtered out.
            if (SelectedObjects.Count > 0)
            {
                for (int i = 0; i < SelectedObjects.Count; i++)
                {
                    if (SelectedObjects[i] != null)
                    {
                        Type t = SelectedObjects[i].GetType();
                        // This compares method names only, so any overload with the name passes.
                        if (isMethod) { if (t.GetMethods() != null) return t.GetMethods().Select(mi => mi.Name).Contains(name); }
                        else return CheckPropertyPath(t, name);
                    }
                }
            }
            else if (SelectedObject != null)
            {
                Type t = SelectedObject.GetType();
                if (isMethod) { if (t.GetMethods() != null) return t.GetMethods().Select(mi => mi.Name).Contains(name); }
                else return CheckPropertyPath(t, name);
            }
            return false;
        }

        /// <summary>
        /// Follows a dotted path one property at a time through the declared property types. For
        /// example, "Margin.Left" looks up Margin, then Left on Thickness. An empty or null path
        /// returns false.
        /// </summary>
        private bool CheckPropertyPath(Type target, string path)
        {
            if (target != null && !string.IsNullOrEmpty(path))
            {
                if (path.Contains('.'))
                {
                    string first = path.Substring(0, path.IndexOf('.'));
                    PropertyInfo info = target.GetProperties().FirstOrDefault(pi => pi.Name.Equals(first));

                    return info != null
                        ? CheckPropertyPath(info.PropertyType, path.Substring(path.IndexOf('.') + 1))
                        : false;
                }
                else
                {
                    PropertyInfo info = target.GetProperties().FirstOrDefault(pi => pi.Name.Equals(path));
                    return (info != null);
                }
            }
            return false;
        }

        public PropertyBox GetPropertyPresenter(string propertyName)
        {
            return PropertyBoxes.FirstOrDefault(box => box.PropertyAttribute.MemberName.Equals(propertyName));
        }

        public MethodBox GetMethodPresenter(string methodName)
        {
            return MethodBoxes.FirstOrDefault(box => box.MethodAttribute.MemberName.Equals(methodName));
        }

        /// <summary>
        /// Refreshes the control with the given selected object.
        /// </summary>
        private void Refresh()
        {
            Refresh(true);
        }

        /// <summary>
        /// Refreshes the control with the given selected object.
        /// </summary>
        /// <param name="recreate">if set to <c>true</c> <see cref="C1PropertyGrid"/> clear and recreate properties, otherwise otherwise only update them.</param>
        private void Refresh(bool recreate)
        {
            // setting current label width to 0 so it will be got from children soon 
            CurrentLabelWidth = 0;

            // This does nothing until the template supplies both lists. OnAfterApplyTemplate calls
            // Refresh again once they exist.
            if (_elementProperties == null || _elementMethods == null)
            {
                return;
            }
            // With no selection, the boxes and lists are emptied. The boxes are not detached, no
            // removed events are raised, and the categories stay in the dictionary.
            if (SelectedObjects.Count < 1)
            {
                _elementProperties.Items.Clear();
                _elementMethods.Items.Clear();
                MethodBoxes.Clear();
                PropertyBoxes.Clear();
                return;
            }
            // Recreate order matters. Handlers are detached and removed events raised before the
            // lists are cleared, and the counters are reset so that Loaded events from old boxes
            // are not counted.
            if (recreate)
            {
                _elementMethods.Items.Clear();
                foreach (MethodBox mBox in MethodBoxes)
                {
                    mBox.Loaded -= mBox_Loaded;
                }
                MethodBoxes.Clear();
                _elementProperties.Items.Clear();
                foreach (PropertyBox pBox in PropertyBoxes)
                {
                    DetachPropertyBox(pBox);
                    OnPropertyBoxRemoved(pBox);
                }
                PropertyBoxes.Clear();
                foreach (C1Expander cCont in _categories.Values)
                {
                    OnCategoryContainerRemoved(cCont);
                }
                _categories.Clear();
                _propertyBoxesToLoad = 0;
                _methodBoxesToLoad = 0;
            }
            RefreshProperties(recreate);
            RefreshMethods(recreate);
            _elementProperties.Visibility = (_elementProperties.Items.Count > 0 ? Visibility.Visible : Visibility.Collapsed);
            _elementMethods.Visibility = (_elementMethods.Items.Count > 0 ? Visibility.Visible : Visibility.Collapsed);

            if (_elementDescription != null)
            {
                _elementDescription.Text = null;
            }
        }

        internal static Type GetObjectType(object obj)
        {
            return obj.GetType();
        }

        private void RefreshProperties(bool recreate)
        {
            // With auto-generation on and nothing selected, the user-supplied PropertyAttributes
            // are used as they are.
            IEnumerable<PropertyAttribute> toSort = PropertyAttributes;
            if (AutoGenerateProperties)
            {
                if (SelectedObjects.Count > 0)
                {
                    // One attribute is made per object and property pair, so N selected objects
                    // yield N entries for a shared property. Indexers are skipped because they
                    // need arguments.
                    toSort = SelectedObjects
                        .SelectMany(
                        obj => GetObjectType(obj).GetProperties(),
                        (obj, info) => new { obj, info })
                        .Where(a => a.info.GetIndexParameters().Length == 0)
                        .Select(a => new PropertyAttribute(a.obj, a.info)).ToList();
                }
                MergeAttributes<PropertyAttribute>(toSort, PropertyAttributes);
            }
            else
            {
                var props =
                    SelectedObjects.SelectMany(
                        obj => GetObjectType(obj).GetProperties(),
                        (obj, info) => new { obj, info });
                // Without auto-generation, only properties named in PropertyAttributes are kept,
                // in the order the objects' properties are listed, with one attribute per object.
                IEnumerable<PropertyAttribute> parseOrder = props
                    .SelectMany(a => PropertyAttributes, (a, prop) => new { a, prop })
                    .Where(a => a.a.info.GetIndexParameters().Length == 0 && a.a.info.Name == a.prop.MemberName)
                    .Select(a => new PropertyAttribute(a.a.obj, a.a.info)).ToList();
                MergeAttributes<PropertyAttribute>(parseOrder, PropertyAttributes);

                toSort = parseOrder;
            }

            if (toSort != null)
            {
                // This is lazy. The filter and ordering are evaluated again each time toSort is
                // enumerated, both in CreateCategories and in CreateGroupsbyProperties.
                toSort = toSort.Where(PropertyAttributesFilter);

                switch (PropertySort)
                {
                    case PropertySort.Alphabetical:
                        toSort = toSort.OrderBy(pd => pd.DisplayName);
                        break;
                    case PropertySort.Categorized:
                        // Ordering by category only happens when containers exist. Without them
                        // the filtered order is kept.
                        if (CreateCategories(toSort)) toSort = toSort.OrderBy(pd => string.IsNullOrEmpty(pd.Category) ? DefaultCategoryName : pd.Category);
                        break;
                    case PropertySort.CategorizedAlphabetical:
                        if (CreateCategories(toSort)) toSort = toSort.OrderBy(pd => string.IsNullOrEmpty(pd.Category) ? DefaultCategoryName : pd.Category).ThenBy(pd => pd.DisplayName);
                        break;
                    case PropertySort.CategorizedCustom:
                        if (CreateCategories(toSort)) toSort = toSort.OrderBy(pd => string.IsNullOrEmpty(pd.Category) ? DefaultCategoryName : pd.Category).ThenBy(pd => pd.DisplayIndex);
                        break;
                    case PropertySort.Custom:
                        // Custom still creates containers, so boxes go into categories, but the
                        // order follows DisplayIndex only.
                        CreateCategories(toSort);
                        toSort = toSort.OrderBy(pd => pd.DisplayIndex);
                        break;
                }

                // The entries are grouped per member across the selected objects, and the object
                // count is passed along.
                PropertyGroup[] groups = PropertyGroupHelper.CreateGroupsbyProperties(toSort, SelectedObjects.Count);
                // The number of groups is set before any box is cancelled, and each cancelled
                // box is counted down as it is skipped.
                _propertyBoxesToLoad = groups.Length;
                foreach (PropertyGroup group in groups)
                {
                    PropertyBox box = null;
                    if (recreate)
                    {
                        box = new PropertyBox();
                        ChangingPropertyBoxEventArgs args = new ChangingPropertyBoxEventArgs(group.Properties[0].PropertyInfo, box);
                        OnAddingPropertyBox(args);
                        // Handlers of AddingPropertyBox can set Cancel to skip a box. A skipped
                        // box is not added to PropertyBoxes, and its group is given a null
                        // PropertyBox.
                        if (!args.Cancel)
                        {
                            // label style and so on must be attached here as editors are created in the box and they are configured depending on the box properties
                            AttachPropertyBox(box, group);
                            string category = string.IsNullOrEmpty(group.Category) ? DefaultCategoryName : group.Category;
                            if (!string.IsNullOrEmpty(category) && _categories.TryGetValue(category, out C1Expander e))
                            {
                                ((ItemsControl)e.Content).Items.Add(box);
                                // The container is added to the list only when its first box is
                                // placed, so empty categories are never shown.
                                if (!_elementProperties.Items.Contains(e))
                                {
                                    _elementProperties.Items.Add(e);
                                }
                            }
                            else
                            {
                                _elementProperties.Items.Add(box);
                            }

                            // add item in collection (single point of adding)
                            PropertyBoxes.Add(box);
                        }
                        else
                        {
                            _propertyBoxesToLoad--;
                        }
                    }
                    else
                    {
                        // Update mode matches boxes by member name. Groups that have no existing
                        // box are left without one, and no new box is created for them.
                        box = PropertyBoxes.FirstOrDefault(pb => pb.PropertyGroup.MemberName.Equals(group.MemberName));
                        if (box != null)
                        {
                            // reinitialize editor depending on new type, attached properties and so on
                            box.DetachEditor();
                            box.PropertyGroup = group;
                            box.PropertyAttribute = group.Properties[0];
                            // label style and so on must be attached here as editors are created in the box and they are configured depending on the box properties
                            box.AttachEditor();
                        }
                    }
                    // attach properties
                    if (box != null)
                    {
                        box.Padding = EditorPadding;
                        box.BorderBrush = PropertyBorderBrush;
                        box.BorderThickness = PropertyBorderThickness;
                    }
                    // reference between group and editor
                    group.PropertyBox = box;
                }
            }
        }

        /// <summary>
        /// Connects a box to this grid. The bindings make the width settings follow the grid. The
        /// handlers for reset and value change are attached here.
        /// </summary>
        void AttachPropertyBox(PropertyBox pBox, PropertyGroup group)
        {
            pBox.PropertyGroup = group;
            pBox.PropertyAttribute = group.Properties[0];
            pBox.AvailableEditors = AvailableEditors;
            pBox.LabelStyle = LabelStyle;

            pBox.SetBinding(PropertyBox.LabelWidthProperty, this, pg => pg.LabelWidth);
            pBox.SetBinding(PropertyBox.EditorWidthProperty, this, pg => pg.EditorWidth);
            
            pBox.SetBinding(PropertyBox.MinLabelWidthProperty, this, pg => pg.MinLabelWidth);
            pBox.SetBinding(PropertyBox.MinEditorWidthProperty, this, pg => pg.MinEditorWidth);
            
            pBox.SetBinding(PropertyBox.MaxLabelWidthProperty, this, pg => pg.MaxLabelWidth);
            pBox.SetBinding(PropertyBox.MaxEditorWidthProperty, this, pg => pg.MaxEditorWidth);
            
            pBox.SetBinding(PropertyBox.CurrentLabelWidthProperty, this, pg => pg.CurrentLabelWidth);

            // A reset button is only shown for groups that have properties and a default value.
            if (group.Properties.Count > 0)
                pBox.ShowResetButton = this.ShowResetButton && group.DefaultValue != null;
            else
                pBox.ShowResetButton = false;
            pBox.ValueChanged += OnSOPropertyChanged;
            pBox.Loaded += pBox_Loaded;
            pBox.GotFocus += pBox_GotFocus;
            pBox.PropertyResetting += pBox_PropertyResetting;
            pBox.PropertyReset += pBox_PropertyReset;
        }

        /// <summary>
        /// Only the value, Loaded and focus handlers are removed. The reset handlers stay attached.
        /// </summary>
        void DetachPropertyBox(PropertyBox pBox)
        {
            pBox.ValueChanged -= OnSOPropertyChanged;
            pBox.Loaded -= pBox_Loaded;
            pBox.GotFocus -= pBox_GotFocus;
        }

        private void RefreshMethods(bool recreate)
        {
            IEnumerable<MethodAttribute> toSort = MethodAttributes;
            if (AutoGenerateMethods)
            {
                // Methods come from SelectedObject only, and only its declared public instance
                // methods. Accessors and other special names are skipped. This throws when
                // SelectedObject is null.
                toSort = GetObjectType(SelectedObject).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(info => !info.IsSpecialName).Select(info => new MethodAttribute(SelectedObject, info)).ToList();
                MergeAttributes<MethodAttribute>(toSort, MethodAttributes);
            }
            if (toSort != null)
            {
                toSort = toSort.Where(MethodAttributesFilter).OrderBy(md => md.DisplayName);

                // Counting enumerates the lazy query, and the foreach enumerates it again. If
                // MergeAttributes has not materialized the list, the two passes get separate
                // attribute objects.
                _methodBoxesToLoad = toSort.Count();

                foreach (MethodAttribute attribute in toSort)
                {
                    // Every method box runs against SelectedObject, even when several objects are
                    // selected.
                    attribute.SelectedObject = SelectedObject;
                    MethodBox mBox = new MethodBox();
                    mBox.MethodAttribute = attribute;
                    mBox.Loaded += mBox_Loaded;
                    _elementMethods.Items.Add(mBox);
                    MethodBoxes.Add(mBox);
                }
            }
        }

        /// <summary>
        /// Finds attributes based on the <see cref="MemberAttribute.MemberName"/> property.
        /// </summary>
        /// <param name="target">First attribute to test agains.</param>
        /// <param name="current">Second attribute to test against.</param>
        /// <returns>True if both attributes contains the same member name, otherwise false.</returns>
        private bool FindAttribute<TAttribute>(TAttribute target, TAttribute current) where TAttribute : MemberAttribute
        {
            // Property attributes match by name alone. Method attributes also need equal parameter
            // lists. A null parameter list counts as length -1, so null only matches null.
            bool equals = false;
            if (target != null && current != null)
            {
                if (!target.MemberName.Equals(current.MemberName)) equals = false;
                else if (typeof(TAttribute).Equals(typeof(PropertyAttribute))) equals = true;
                else if ( ! (target is MethodAttribute targetMethod && current is MethodAttribute currentMethod) )
                {
                    equals = false;
                }
                else
                {
                    var targetParams = targetMethod.Parameters;
                    var currentParams = currentMethod.Parameters;
                    var tCount = targetParams != null ? targetParams.Length : -1;
                    var cCount = currentParams != null ? currentParams.Length : -1;

                    equals = tCount == cCount;
                    if (equals && currentParams != null)
                    {
                        for (int i = 0; i < currentMethod.Parameters.Length; i++)
                        {
                            equals = equals && currentMethod.Parameters[i].Equals(targetMethod.Parameters[i]);
                        }
                      
                    }
                }
            }
            return equals;
        }

        #endregion

        #region Event methods

        /// <summary>
        /// Called when each PropertyBox is loaded within the PropertyBoxes.
        /// </summary>
        /// <param name="sender">The current PropertyBox loaded.</param>
        /// <param name="e">RoutedEvent args.</param>
        private void pBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded events that arrive after all boxes were counted, such as a box being
            // re-templated, are ignored. This keeps PropertyBoxAdded to one per box per recreate.
            if (_propertyBoxesToLoad > 0)
            {
                PropertyBox pBox = (PropertyBox)sender;
                if (pBox.DesiredLabelWidth > _tempDesiredLabelWidth)
                {
                    _tempDesiredLabelWidth = pBox.DesiredLabelWidth;
                }
                OnPropertyBoxAdded(pBox);
                _propertyBoxesToLoad--;
                if (_propertyBoxesToLoad == 0)
                {
                    // desired label width (got from children only when they are loaded) must not be directly passed to descendants 
                    // as it doesn't configures layout
                    CurrentLabelWidth = _tempDesiredLabelWidth;
                    OnPropertyBoxesLoaded();
                    OnPropertyBoxChanged();
                }
            }
        }

        /// <summary>
        /// Called when each MethodBox is loaded within the MethodBoxes.
        /// </summary>
        /// <param name="sender">sender The current MethodBox loaded.</param>
        /// <param name="e">e RoutedEvent argument.</param>
        private void mBox_Loaded(object sender, RoutedEventArgs e)
        {
            // With no method boxes this never runs, so MethodBoxesLoaded is not raised for an
            // empty list.
            _methodBoxesToLoad--;
            if (_methodBoxesToLoad == 0)
            {
                OnMethodBoxesLoaded();
                OnMethodBoxChanged();
            }
        }

        /// <summary>
        /// Occurs whenever the current attribute gets focus.
        /// </summary>
        /// <param name="sender">The current attribute which the sender gets focus.</param>
        /// <param name="e">RoutedEvent argument.</param>
        private void pBox_GotFocus(object sender, RoutedEventArgs e)
        {
            PropertyBox current = sender as PropertyBox;
            // Focus on a box shows that box's description. Refresh clears the text again.
            if (current != null && _elementDescription != null) _elementDescription.Text = current.PropertyAttribute.Description;
        }

        /// <summary>
        /// Occurs when the ShowDescription property changes.
        /// </summary>
        /// <param name="oldValue">The old value of ShowDescription.</param>
        private void OnShowDescriptionChanged(bool oldValue)
        {
            if (_isLoaded && _elementDescriptionArea != null)
            {
                _elementDescriptionArea.Visibility = (this.ShowDescription ? Visibility.Visible : Visibility.Collapsed);
            }
        }

        /// <summary>
        /// Occurs when the property ShowResetButton changes its value.
        /// </summary>
        /// <param name="oldValue">The old value of ShowResetButton.</param>
        void OnShowResetButtonChanged(bool oldValue)
        {
            if (PropertyBoxes.Count > 0)
            {
                foreach (PropertyBox pb in PropertyBoxes)
                {
                    // This matches the rule in AttachPropertyBox, but it reads DefaultValue from
                    // the attribute here rather than from the group.
                    pb.ShowResetButton = this.ShowResetButton && pb.PropertyAttribute.DefaultValue != null;
                }
            }
        }

        #endregion

        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            // The states are applied in order. An enabled control first goes to MouseOver and is
            // then moved to Normal unless the mouse is over it or ForceMouseOver is set.
            if (!IsEnabled)
            {
                VisualStateHelper.GoToState(this, "Disabled", useTransitions);
            }
            if (IsEnabled)
            {
                VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
            }
            if (IsEnabled && !IsMouseOver && !ForceMouseOver)
            {
                VisualStateHelper.GoToState(this, "Normal", useTransitions);
            }
        }

        protected void ChangeVisualStateFocus(bool useTransitions)
        {
            if (!IsFocused)
            {
                VisualStateHelper.GoToState(this, "Unfocused", useTransitions);
            }
            if (IsFocused)
            {
                VisualStateHelper.GoToState(this, "Focused", useTransitions);
            }
        }

        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            DependencyObject child = GetTemplateChild(childName);

            // A failure is appended to errors. Only required parts are meant to fail the template,
            // but the caller rejects the template on any error text.
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);

            return child as T;
        }

        /// <summary>
        /// Looks up a resource in root.Resources and records a failure in errors the same way as a
        /// template part.
        /// </summary>
        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            object resource = root.Resources[resourceName];

            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);

            return resource as T;
        }

        private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using FennoRa.Extended.PropertyGrid;

namespace FennoRa.Extended
{
    public partial class C1PropertyGrid
    {
        #region Selected object(s)

        /// <summary>
        /// Gets or sets the object selected for displaying and modifying.
        /// </summary>
        public object SelectedObject { get { return GetValue(SelectedObjectProperty); } set { SetValue(SelectedObjectProperty, value); } }

        /// <summary>
        /// Identifies the SelectedObject dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedObjectProperty =
            DependencyProperty.Register("SelectedObject", typeof(object), typeof(C1PropertyGrid), new PropertyMetadata(OnSelectedObjectPropertyChanged));

        /// <summary>
        /// Occurs when the SelectedObject property changes.
        /// </summary>
        /// <param name="d">The current C1PropertyGrid object.</param>
        /// <param name="e">The changed event that has occurred.</param>
        private static void OnSelectedObjectPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1PropertyGrid pGrid = d as C1PropertyGrid;
            object oldValue = e.OldValue;
            // The old value is passed on so that a same-type change can update the existing boxes
            // instead of recreating them.
            pGrid.OnSelectedObjectChanged(oldValue);
        }

        /// <summary>
        /// Occurs when the SelectedObject property changes its value.
        /// </summary>
        /// <param name="oldValue">The old SelectedObject property value.</param>
        void OnSelectedObjectChanged(object oldValue)
        {
            if (SelectedObjects.Count > 0)
            {
                _isInnerDoingSetSelectObjects = true;
                // The collection is only cleared when the change did not come from the collection
                // handler. Clearing it there would wipe the selection that had just been made.
                if (!_isInnerDoingSetSelectObject)
                {
                    SelectedObjects.Clear();
                }
                _isInnerDoingSetSelectObjects = false;
            }
            // A single SelectedObject is mirrored into the collection. That Add raises
            // CollectionChanged, which already refreshes once before the refresh below runs.
            if (SelectedObject != null && !SelectedObjects.Contains(SelectedObject))
            {
                SelectedObjects.Add(SelectedObject);
            }
            // When the new object has the same runtime type as the old one, boxes are kept and
            // only rebound through Refresh(false).
            if (oldValue != null && SelectedObject != null && GetObjectType(oldValue).Equals(GetObjectType(SelectedObject)))
            {
                Refresh(false);
                return;
            }
            Refresh(true);
        }

        /// <summary>
        /// Gets the collection of properties configuration used by this C1PropertyGrid.
        /// </summary>
        public ObservableCollection<PropertyAttribute> PropertyAttributes
        {
            get { return (ObservableCollection<PropertyAttribute>)GetValue(PropertyAttributesProperty); }
        }

        /// <summary>
        /// Identifies the PropertyAttributes dependency property.
        /// </summary>
        public static readonly DependencyProperty PropertyAttributesProperty =
            DependencyProperty.Register("PropertyAttributes", typeof(ObservableCollection<PropertyAttribute>), typeof(C1PropertyGrid), 
                new PropertyMetadata(OnPropertyAttributesPropertyChanged));

        /// <summary>
        /// Occurs when the PropertyAttributes property changes.
        /// </summary>
        /// <param name="d">The current C1PropertyGrid object.</param>
        /// <param name="e">The changed event that has occurred.</param>
        private static void OnPropertyAttributesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1PropertyGrid pGrid = d as C1PropertyGrid;
            ObservableCollection<PropertyAttribute> oldValue = (ObservableCollection<PropertyAttribute>)e.OldValue;
            pGrid.OnPropertyAttributesChanged(oldValue);
        }

        /// <summary>
        /// Occurs when the PropertyAttributes property changes its value.
        /// </summary>
        /// <param name="oldValue">The old PropertyAttributes property value.</param>
        void OnPropertyAttributesChanged(ObservableCollection<PropertyAttribute> oldValue)
        {
            Refresh();
        }

        /// <summary>
        /// Gets the collection of methods configuration used by this C1PropertyGrid.
        /// </summary>
        public ObservableCollection<MethodAttribute> MethodAttributes
        {
            get { return (ObservableCollection<MethodAttribute>)GetValue(MethodAttributesProperty); }
        }

        /// <summary>
        /// Identifies the MethodAttributes dependency property.
        /// </summary>
        public static readonly DependencyProperty MethodAttributesProperty =
            DependencyProperty.Register("MethodAttributes", typeof(ObservableCollection<MethodAttribute>), typeof(C1PropertyGrid), 
                new PropertyMetadata(OnMethodAttributesPropertyChanged));

        /// <summary>
        /// Occurs when the MethodAttributes property changes.
        /// </summary>
        /// <param name="d">The current C1PropertyGrid object.</param>
        /// <param name="e">The changed event that has occurred.</param>
        private static void OnMethodAttributesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1PropertyGrid pGrid = d as C1PropertyGrid;
            ObservableCollection<MethodAttribute> oldValue = (ObservableCollection<MethodAttribute>)e.OldValue;
            pGrid.OnMethodAttributesChanged(oldValue);
        }

        /// <summary>
        /// Occurs when the MethodAttributes property changes its value.
        /// </summary>
        /// <param name="oldValue">The old MethodAttributes property value.</param>
        void OnMethodAttributesChanged(ObservableCollection<MethodAttribute> oldValue)
        {
            Refresh();
        }


        /// <summary>
        /// Gets or sets the boolean value indicating whether the C1PropertyGrid must use the SelectedObject properties or not.
        /// </summary>
        public bool AutoGenerateProperties
        {
            get { return (bool)GetValue(AutoGeneratePropertiesProperty); }
            set { SetValue(AutoGeneratePropertiesProperty, value); }
        }

        /// <summary>
        /// Identifies the AutoGenerateProperties dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoGeneratePropertiesProperty =
            DependencyProperty.Register("AutoGenerateProperties", typeof(bool), typeof(C1PropertyGrid), new PropertyMetadata(true, OnAutoGeneratePropertiesPropertyChanged));

        /// <summary>
        /// Occurs when the AutoGenerateProperties property changes.
        /// </summary>
        /// <param name="d">The current C1PropertyGrid object.</param>
        /// <param name="e">The changed event that has occurred.</param>
        private static void OnAutoGeneratePropertiesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1PropertyGrid pGrid = d as C1PropertyGrid;
            bool oldValue = (bool)e.OldValue;
            pGrid.OnAutoGeneratePropertiesChanged(oldValue);
        }

        /// <summary>
        /// Occurs when the AutoGenerateProperties property changes its value.
        /// </summary>
        /// <param name="oldValue">The old AutoGenerateProperties property value.</param>
        void OnAutoGeneratePropertiesChanged(bool oldValue)
        {
            Refresh();
        }

        /// <summary>
        /// Gets or sets the boolean value indicating whether the C1PropertyGrid must use the SelectedObject methods or not.
        /// </summary>
        public bool AutoGenerateMethods
        {
            get { return (bool)GetValue(AutoGenerateMethodsProperty); }
            set { SetValue(AutoGenerateMethodsProperty, value); }
        }

        /// <summary>
        /// Identifies the AutoGenerateMethods dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoGenerateMethodsProperty =
            DependencyProperty.Register("AutoGenerateMethods", typeof(bool), typeof(C1PropertyGrid), new PropertyMetadata(OnAutoGenerateMethodsPropertyChanged));

        /// <summary>
        /// Occurs when the AutoGenerateMethods property changes.
        /// </summary>
        /// <param name="d">The current C1PropertyGrid object.</param>
        /// <param name="e">The changed event that has occurred.</param>
        private static void OnAutoGenerateMethodsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1PropertyGrid pGrid = d as C1PropertyGrid;
            bool oldValue = (bool)e.OldValue;
            pGrid.OnAutoGenerateMethodsChanged(oldValue);
        }

        /// <summary>
        /// Occurs when the AutoGenerateMethods property changes its value.
        /// </summary>
        /// <param name="oldValue">The old AutoGenerateMethods property value.</param>
        void OnAutoGenerateMethodsChanged(bool oldValue)
        {
            Refresh();
        }

        /// <summary>
        /// Gets or sets the panel that is used to create the container element that displays the method boxes.
        /// </summary>
        public ItemsPanelTemplate MethodsPanel
        {
            get { return (ItemsPanelTemplate)GetValue(MethodsPanelProperty); }
            set { SetValue(MethodsPanelProperty, value); }
        }

        /// <summary>
        /// Identifies the MethodsPanel dependency property.
        /// </summary>
        public static readonly DependencyProperty MethodsPanelProperty =
            DependencyProperty.Register("MethodsPanel", typeof(ItemsPanelTemplate), typeof(C1PropertyGrid), new PropertyMetadata(OnMethodsPanelPropertyChanged));

        /// <summary>
        /// Occurs when the MethodsPanel property changes.
        /// </summary>
        /// <param name="d">The current C1PropertyGrid object.</param>
        /// <param name="e">The changed event that has occurred.</param>
        private static void OnMethodsPanelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1PropertyGrid pGrid = d as C1PropertyGrid;
            ItemsPanelTemplate oldValue = (ItemsPanelTemplate)e.OldValue;
            pGrid.OnMethodsPanelChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the panel that is used to create the container element that displays the property boxes.
        /// </summary>
        public ItemsPanelTemplate PropertiesPanel
        {
            get { return (ItemsPanelTemplate)GetValue(PropertiesPanelProperty); }
            set { SetValue(PropertiesPanelProperty, value); }
        }

        /// <summary>
        /// Identifies the PropertiesPanel dependency property.
        /// </summary>
        public static readonly DependencyProperty PropertiesPanelProperty =
            DependencyProperty.Register("PropertiesPanel", typeof(ItemsPanelTemplate), typeof(C1PropertyGrid), new PropertyMetadata(OnPropertiesPanelPropertyChanged));

        /// <summary>
        /// Occurs when the PropertiesPanel property changes.
        /// </summary>
        /// <param name="d">The current C1PropertyGrid object.</param>
        /// <param name="e">The changed event that has occurred.</param>
        private static void OnPropertiesPanelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1PropertyGrid pGrid = d as C1PropertyGrid;
            ItemsPanelTemplate oldValue = (ItemsPanelTemplate)e.OldValue;
            pGrid.OnPropertiesPanelChanged(oldValue);
        }

        /// <summary>
        /// Occurs when the properties panel changes its value.
        /// </summary>
        /// <param name="oldValue">The current properties panel value.</param>
        void OnPropertiesPanelChanged(ItemsPanelTemplate oldValue)
        {
            // When PropertiesPanel is null, the template's existing panel stays in place.
            // Expanders that already exist keep the panel they were created with.
            if (_isLoaded && PropertiesPanel != null)
            {
                this._elementProperties.ItemsPanel = PropertiesPanel;
            }
        }

        /// <summary>
        /// Occurs when the methods panel changes its value.
        /// </summary>
        /// <param name="oldValue">The current methods panel value.</param>
        void OnMethodsPanelChanged(ItemsPanelTemplate oldValue)
        {
            if (_isLoaded && MethodsPanel != null)
            {
                this._elementMethods.ItemsPanel = MethodsPanel;
            }
        }

        /// <summary>
        /// Gets the collection of property boxes contained in the C1PropertyGrid.
        /// </summary>
        public List<PropertyBox> PropertyBoxes
        {
            get { return (List<PropertyBox>)GetValue(PropertyBoxesProperty); }
            private set { SetValue(PropertyBoxesProperty, value); }
        }

        /// <summary>
        /// Identifies the PropertyBoxes dependency property.
        /// </summary>
        public static readonly DependencyProperty PropertyBoxesProperty =
            DependencyProperty.Register("PropertyBoxes", typeof(List<PropertyBox>), typeof(C1PropertyGrid), null);

        /// <summary>
        /// Gets the collection of method boxes contained in this C1PropertyGrid.
        /// </summary>
        public List<MethodBox> MethodBoxes
        {
            get { return (List<MethodBox>)GetValue(MethodBoxesProperty); }
            private set { SetValue(MethodBoxesProperty, value); }
        }

        /// <summary>
        /// Identifies the MethodBoxes dependency property.
        /// </summary>
        public static readonly DependencyProperty MethodBoxesProperty =
            DependencyProperty.Register("MethodBoxes", typeof(List<MethodBox>), typeof(C1PropertyGrid), null);

        #endregion
        
        #region General properties

        /// <summary>
        /// Gets or sets the width of the label.
        /// </summary>
        public double LabelWidth
        {
            get { return (double)GetValue(LabelWidthProperty); }
            set { SetValue(LabelWidthProperty, value); }
        }

        /// <summary>
        /// Identifies the LabelWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelWidthProperty =
            DependencyProperty.Register("LabelWidth", typeof(double), typeof(C1PropertyGrid), new PropertyMetadata(OnLabelWidthPropertyChanged));

        /// <summary>
        /// Occurs when the LabelWidth property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<double>> LabelWidthChanged;
        
        /// <summary>
        /// Occurs when the LabelWidth property changes its value.
        /// </summary>
        /// <param name="d">A DependencyObject that has been changed.</param>
        /// <param name="e">Event data for the event.</param>
        private static void OnLabelWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1PropertyGrid pGrid = d as C1PropertyGrid;
            // _throwLabelWidthChanged lets internal code change the width without raising the
            // event. Without the event, the constructor hook that clears DesiredLabelWidth does
            // not run.
            if (pGrid.LabelWidthChanged != null && pGrid._throwLabelWidthChanged)
            {
                pGrid.LabelWidthChanged(pGrid, new PropertyChangedEventArgs<double>() { OldValue = (double)e.OldValue, NewValue = (double)e.NewValue });
            }
        }

        /// <summary>
        /// Gets or sets the width of the editors.
        /// </summary>
        public double EditorWidth
        {
            get { return (double)GetValue(EditorWidthProperty); }
            set { SetValue(EditorWidthProperty, value); }
        }

        /// <summary>
        /// Identifies the EditorWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty EditorWidthProperty =
            DependencyProperty.Register("EditorWidth", typeof(double), typeof(C1PropertyGrid), null);

        /// <summary>
        /// Gets or sets the style that will be applied for labels.
        /// </summary>
        public Style LabelStyle
        {
            get { return (Style)GetValue(LabelStyleProperty); }
            set { SetValue(LabelStyleProperty, value); }
        }

        /// <summary>
        /// Identifies the LabelStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelStyleProperty =
            DependencyProperty.Register("LabelStyle", typeof(Style), typeof(C1PropertyGrid), null);

        /// <summary>
        /// Gets or sets the style that will be applied to category containers.
        /// </summary>
        public Style CategoryContainerStyle
        {
            get { return (Style)GetValue(CategoryContainerStyleProperty); }
            set { SetValue(CategoryContainerStyleProperty, value); }
        }

        /// <summary>
        /// Identifies the CategoryContainerStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty CategoryContainerStyleProperty =
            DependencyProperty.Register("CategoryContainerStyle", typeof(Style), typeof(C1PropertyGrid), null);

        /// <summary>
        /// Gets or sets a method for sorting properties.
        /// </summary>
        public PropertySort PropertySort
        {
            get { return (PropertySort)GetValue(PropertySortProperty); }
            set { SetValue(PropertySortProperty, value); }
        }

        /// <summary>
        /// Identifies the PropertySort dependency property.
        /// </summary>
        public static readonly DependencyProperty PropertySortProperty =
            DependencyProperty.Register("PropertySort", typeof(PropertySort), typeof(C1PropertyGrid), new PropertyMetadata(PropertySort.CategorizedAlphabetical, OnPropertySortPropertyChanged));

        /// <summary>
        /// Occurs when the PropertySort property changes its value.
        /// </summary>
        /// <param name="d">A DependencyObject that has been changed.</param>
        /// <param name="e">Event data for the event.</param>
        private static void OnPropertySortPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1PropertyGrid pGrid = d as C1PropertyGrid;
            PropertySort oldValue = (PropertySort)e.OldValue;
            pGrid.OnPropertySortChanged(oldValue);
        }

        /// <summary>
        /// Occurs when the PropertySort property changes its value.
        /// </summary>
        /// <param name="oldValue">The old PropertySort property value.</param>
        void OnPropertySortChanged(PropertySort oldValue)
        {
            Refresh();
        }

        /// <summary>
        /// Gets or sets the default category name given to properties that doesn't have a category specified.
        /// </summary>
        public string DefaultCategoryName
        {
            get { return (string)GetValue(DefaultCategoryNameProperty); }
            set { SetValue(DefaultCategoryNameProperty, value); }
        }

        /// <summary>
        /// Identifies the DefaultCategoryName dependency property.
        /// </summary>
        public static readonly DependencyProperty DefaultCategoryNameProperty =
            DependencyProperty.Register("DefaultCategoryName", typeof(string), typeof(C1PropertyGrid), new PropertyMetadata(string.Empty, OnDefaultCategoryNamePropertyChanged));

        /// <summary>
        /// Occurs when the DefaultCategoryName property changes.
        /// </summary>
        /// <param name="d">The current C1PropertyGrid object.</param>
        /// <param name="e">The changed event that has occurred.</param>
        private static void OnDefaultCategoryNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1PropertyGrid pGrid = d as C1PropertyGrid;
            string oldValue = (string)e.OldValue;
            pGrid.OnDefaultCategoryNameChanged(oldValue);
        }

        /// <summary>
        /// Occurs when the DefaultCategoryName property changes its value.
        /// </summary>
        /// <param name="oldValue">The old DefaultCategoryName property value.</param>
        void OnDefaultCategoryNameChanged(string oldValue)
        {
            Refresh();
        }

        /// <summary>
        /// Gets or sets whether or not to show the description panel.
        /// </summary>
        public bool ShowDescription
        {
            get { return (bool)GetValue(ShowDescriptionProperty); }
            set { SetValue(ShowDescriptionProperty, value); }
        }

        /// <summary>
        /// Identifies the ShowDescription dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowDescriptionProperty =
            DependencyProperty.Register("ShowDescription", typeof(bool), typeof(C1PropertyGrid), new PropertyMetadata(false, OnShowDescriptionPropertyChanged));

        /// <summary>
        /// Occurs when the ShowDescription property changes.
        /// </summary>
        /// <param name="d">The current C1PropertyGrid object.</param>
        /// <param name="e">The changed event that has occurred.</param>
        private static void OnShowDescriptionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1PropertyGrid pGrid = d as C1PropertyGrid;
            bool oldValue = (bool)e.OldValue;
            pGrid.OnShowDescriptionChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets whether or not to show the reset button.
        /// </summary>
        public bool ShowResetButton
        {
            get { return (bool)GetValue(ShowResetButtonProperty); }
            set { SetValue(ShowResetButtonProperty, value); }
        }

        /// <summary>
        /// Identifies the ShowResetButton dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowResetButtonProperty =
            DependencyProperty.Register("ShowResetButton", typeof(bool), typeof(C1PropertyGrid), new PropertyMetadata(OnShowResetButtonPropertyChanged));

        /// <summary>
        /// Occurs when the ShowResetButton property changes.
        /// </summary>
        /// <param name="d">The current C1PropertyGrid object.</param>
        /// <param name="e">The changed event that has occurred.</param>
        private static void OnShowResetButtonPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1PropertyGrid pGrid = d as C1PropertyGrid;
            bool oldValue = (bool)e.OldValue;
            pGrid.OnShowResetButtonChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the current label width.
        /// </summary>
        internal double CurrentLabelWidth
        {
            get { return (double)GetValue(CurrentLabelWidthProperty); }
            set { SetValue(CurrentLabelWidthProperty, value); }
        }

        /// <summary>
        /// Identifies the CurrentLabelWidth dependency property.
        /// </summary>
        internal static readonly DependencyProperty CurrentLabelWidthProperty =
          DependencyProperty.Register("CurrentLabelWidth", typeof(double), typeof(C1PropertyGrid), null);

        /// <summary>
        /// Gets or sets the minimum width of the labels. (Edit mode only).
        /// </summary>
        public double MinLabelWidth
        {
            get { return (double)GetValue(MinLabelWidthProperty); }
            set { SetValue(MinLabelWidthProperty, value); }
        }

        /// <summary>
        /// Identifies the MinLabelWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty MinLabelWidthProperty =
            DependencyProperty.Register("MinLabelWidth", typeof(double), typeof(C1PropertyGrid), null);

        /// <summary>
        /// Gets or sets the minimum width of the editors. (Edit mode only).
        /// </summary>
        public double MinEditorWidth
        {
            get { return (double)GetValue(MinEditorWidthProperty); }
            set { SetValue(MinEditorWidthProperty, value); }
        }

        /// <summary>
        /// Identifies the MinEditorWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty MinEditorWidthProperty =
            DependencyProperty.Register("MinEditorWidth", typeof(double), typeof(C1PropertyGrid), null);

        /// <summary>
        /// Gets or sets the maximum width of the labels. (Edit mode only).
        /// </summary>
        public double MaxLabelWidth
        {
            get { return (double)GetValue(MaxLabelWidthProperty); }
            set { SetValue(MaxLabelWidthProperty, value); }
        }

        /// <summary>
        /// Identifies the MaxLabelWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxLabelWidthProperty =
          DependencyProperty.Register("MaxLabelWidth", typeof(double), typeof(C1PropertyGrid), new PropertyMetadata(double.PositiveInfinity));

        /// <summary>
        /// Gets or sets the maximum width of the editors. (Edit mode only).
        /// </summary>
        public double MaxEditorWidth
        {
            get { return (double)GetValue(MaxEditorWidthProperty); }
            set { SetValue(MaxEditorWidthProperty, value); }
        }

        /// <summary>
        /// Identifies the MaxEditorWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxEditorWidthProperty =
            DependencyProperty.Register("MaxEditorWidth", typeof(double), typeof(C1PropertyGrid), new PropertyMetadata(double.PositiveInfinity));

        /// <summary>
        /// Gets or sets the style to be applied to the vertical ScrollBar.
        /// </summary>
        public Style ScrollBarStyle
        {
            get { return (Style)GetValue(ScrollBarStyleProperty); }
            set { SetValue(ScrollBarStyleProperty, value); }
        }

        /// <summary>
        /// Identifies the ScrollBarStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollBarStyleProperty =
            DependencyProperty.Register("ScrollBarStyle", typeof(Style), typeof(C1PropertyGrid), null);

        /// <summary>
        /// Gets or sets the collection of objects selected for displaying and modifying.
        /// </summary>
        public ObservableCollection<object> SelectedObjects { get { return (ObservableCollection<object>)GetValue(SelectedObjectsProperty); } set { SetValue(SelectedObjectsProperty, value); } }

        /// <summary>
        /// Identifies the SelectedObjects dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedObjectsProperty =
            DependencyProperty.Register("SelectedObjects", typeof(ObservableCollection<object>), typeof(C1PropertyGrid), new PropertyMetadata(OnSelectedObjectsPropertyChanged));

        /// <summary>
        /// Occurs when the SelectedObjects property changes.
        /// </summary>
        /// <param name="d">The current C1PropertyGrid object.</param>
        /// <param name="e">The changed event that has occurred.</param>
        private static void OnSelectedObjectsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1PropertyGrid pGrid = d as C1PropertyGrid;
            ObservableCollection<object> oldValue = (ObservableCollection<object>)e.OldValue;
            pGrid.OnSelectedObjectsChanged(oldValue);
        }

        /// <summary>
        /// Occurs when the SelectedObjects property changes its value.
        /// </summary>
        /// <param name="oldValue">The old SelectedObjects property value.</param>
        void OnSelectedObjectsChanged(object oldValue)
        {
            // CollectionChanged moves to the new collection, so its later edits refresh the grid
            // and keep SelectedObject in step.
            var oldObjects = oldValue as ObservableCollection<object>;
            if (oldObjects != null) oldObjects.CollectionChanged -= SelectedObjects_CollectionChanged;
            if (SelectedObjects != null) SelectedObjects.CollectionChanged += SelectedObjects_CollectionChanged;
            Refresh(true);
        }

        /// <summary>
        /// Gets or sets whether focus cues are visible.
        /// </summary>
        public Visibility FocusCuesVisibility
        {
            get { return (Visibility)GetValue(FocusCuesVisibilityProperty); }
            set { SetValue(FocusCuesVisibilityProperty, value); }
        }

        /// <summary>
        /// Identifies the FocusCuesVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty FocusCuesVisibilityProperty =
            DependencyProperty.Register("FocusCuesVisibility", typeof(Visibility), typeof(C1PropertyGrid), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets or sets whether the control is disabled and disabled cues are visible.
        /// </summary>
        public Visibility DisabledCuesVisibility
        {
            get { return (Visibility)GetValue(DisabledCuesVisibilityProperty); }
            set { SetValue(DisabledCuesVisibilityProperty, value); }
        }

        /// <summary>
        /// Identifies the DisabledCuesVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty DisabledCuesVisibilityProperty =
            DependencyProperty.Register("DisabledCuesVisibility", typeof(Visibility), typeof(C1PropertyGrid), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets whether the mouse is over the control.
        /// </summary>
        public bool IsMouseOver
        {
            get { return (bool)GetValue(IsMouseOverProperty); }
            internal set { SetValue(IsMouseOverProperty, value); }
        }

        /// <summary>
        /// Identifies the IsMouseOver dependency property.
        /// </summary>
        public static readonly DependencyProperty IsMouseOverProperty =
            DependencyProperty.Register("IsMouseOver", typeof(bool), typeof(C1PropertyGrid), new PropertyMetadata(OnIsMouseOverPropertyChanged));

        public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;
        private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1PropertyGrid pGrid = d as C1PropertyGrid;
            // Raised only when _throwIsMouseOverChanged is set. The visual state is updated either
            // way.
            if (pGrid.IsMouseOverChanged != null && pGrid._throwIsMouseOverChanged)
            {
                pGrid.IsMouseOverChanged(pGrid, new PropertyChangedEventArgs<bool>() { OldValue = (bool)e.OldValue, NewValue = (bool)e.NewValue });
            }
            pGrid.ChangeVisualStateCommon(true);
        }

        /// <summary>
        /// Gets or sets whether the MouseOver visual state is forced on.
        /// </summary>
        internal bool ForceMouseOver
        {
            get { return (bool)GetValue(ForceMouseOverProperty); }
            set { SetValue(ForceMouseOverProperty, value); }
        }

        /// <summary>
        /// Identifies the ForceMouseOver dependency property.
        /// </summary>
        internal static readonly DependencyProperty ForceMouseOverProperty =
            DependencyProperty.Register("ForceMouseOver", typeof(bool), typeof(C1PropertyGrid), new PropertyMetadata(OnForceMouseOverPropertyChanged));

        private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1PropertyGrid).ChangeVisualStateCommon(true);
        }

        /// <summary>
        /// Gets or sets whether the C1PropertyGrid is focused.
        /// </summary>
        public bool IsFocused
        {
            get { return (bool)GetValue(IsFocusedProperty); }
            internal set { SetValue(IsFocusedProperty, value); }
        }

        /// <summary>
        /// Identifies the IsFocused dependency property.
        /// </summary>
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.Register("IsFocused", typeof(bool), typeof(C1PropertyGrid), new PropertyMetadata(OnIsFocusedPropertyChanged));

        private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1PropertyGrid).ChangeVisualStateFocus(true);
        }

        /// <summary>
        /// Gets or sets the background of a category
        /// </summary>
        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }

        /// <summary>
        /// Identifies the MouseOverBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty MouseOverBrushProperty =
            DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1PropertyGrid), null);

        /// <summary>
        /// Gets or sets the background of a a category when pressed.
        /// </summary>
        public Brush PressedBrush
        {
            get { return (Brush)GetValue(PressedBrushProperty); }
            set { SetValue(PressedBrushProperty, value); }
        }

        /// <summary>
        /// Identifies the PressedBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty PressedBrushProperty =
            DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1PropertyGrid), null);

        /// <summary>
        /// Gets or sets the background of the category header.
        /// </summary>
        public Brush CategoryBackground
        {
            get { return (Brush)GetValue(CategoryBackgroundProperty); }
            set { SetValue(CategoryBackgroundProperty, value); }
        }

        /// <summary>
        /// Identifies the CategoryBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty CategoryBackgroundProperty =
            DependencyProperty.Register("CategoryBackground", typeof(Brush), typeof(C1PropertyGrid), null);

        /// <summary>
        /// Gets or sets the foreground for the category header.
        /// </summary>
        public Brush CategoryForeground
        {
            get { return (Brush)GetValue(CategoryForegroundProperty); }
            set { SetValue(CategoryForegroundProperty, value); }
        }

        /// <summary>
        /// Identifies the CategoryForeground dependency property.
        /// </summary>
        public static readonly DependencyProperty CategoryForegroundProperty =
            DependencyProperty.Register("CategoryForeground", typeof(Brush), typeof(C1PropertyGrid), null);

        #endregion
    }
}

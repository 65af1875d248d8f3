/*
 * A ListBox that lays out a C1Calendar's months, wrapping each item in a MonthSlotPresenter.
 * OnApplyTemplate finds the enclosing C1Calendar and attaches to it: the presenter stores itself
 * in the calendar's _presenter field, uses CalendarItems as ItemsSource and MonthsPanel as
 * ItemsPanel, propagates MonthSlotStyle to the container style, then asks the calendar to rebuild
 * its slots. Update runs on load and on every size change. It inspects the panel that hosts the
 * items, sets the calendar's MonthCount from that panel's kind and size, and chooses which months
 * show previous and next buttons. Unloading outside an alive page, or application exit, undoes
 * that link and clears the hosted children.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FennoRa.Schedule;
using FennoRa;

namespace FennoRa.Schedule
{
    public class C1CalendarPresenter : ListBox
    {
        /// <summary>
        /// Registered privately and exposed only through a getter, so only OnApplyTemplate sets it,
        /// with SetValue.
        /// </summary>
        static readonly DependencyProperty CalendarProperty = 
            DependencyProperty.Register("Calendar", typeof(C1Calendar), typeof(C1CalendarPresenter), null);
        /// <summary>
        /// The calendar attached last. AttachToCalendar detaches it before replacing it, and
        /// Unloaded and Current_Exit use it to undo the link.
        /// </summary>
        C1Calendar _prevCalendar;
        /// <summary>
        /// Guards Update against reentry. A nested call made while Update runs returns at once, and
        /// the finally block resets the flag even if Update throws.
        /// </summary>
        bool _updating;
        /// <summary>
        /// Items-host panel cached from the first month container. Dirty sets it to null so the
        /// next Update looks it up again.
        /// </summary>
        Panel _itemsPanel;

        /// <summary>
        /// Gets the parent calendar for the presenter.
        /// </summary>
        public C1Calendar Calendar
        {
            get { return (C1Calendar)GetValue(CalendarProperty); }
        }

        /// <summary>
        /// Unsubscribes first so the handler runs once. It then clears the calendar's
        /// back-reference and descends through Panel children until it reaches the items host,
        /// whose children it clears. Any exception is swallowed so shutdown goes on.
        /// </summary>
        void Current_Exit(object sender, ExitEventArgs e)
        {
            Application.Current.Exit -= new ExitEventHandler(Current_Exit);
            if (_prevCalendar != null)
            {
                try
                {
                    _prevCalendar._presenter = null;

                    DependencyObject obj = this;
                    // The walk stops when no further Panel child is found, since obj then becomes
                    // null, or once the items host has been cleared.
                    while (obj != null)
                    {
                        var panel = VTreeHelper.GetChildOfType(obj, typeof(Panel)) as Panel;
                        if (panel != null && (bool)panel.GetValue(Panel.IsItemsHostProperty))
                        {
                            panel.Children.Clear();
                            break;
                        }
                        obj = panel;
                    }
                }
                catch { }
            }
        }

        public C1CalendarPresenter()
        {
            DefaultStyleKey = typeof(C1CalendarPresenter);

            // Keeps the link while IsInAlivePage reports true; otherwise it detaches from the last
            // attached calendar.
            Unloaded += delegate {
                if (this.IsInAlivePage())
                    return;
                DetachFromCalendar(_prevCalendar);
            };

            // Relayout waits until the calendar reports it is initialized. Calendar must already
            // be set here, or this throws.
            SizeChanged += delegate {
                if (Calendar.IsInitializedInternal)
                    Update();
            };

            Loaded += new RoutedEventHandler(C1CalendarPresenter_Loaded);
        }

        /// <summary>
        /// Reattaches when the calendar has no presenter registered, for example after a detach
        /// cleared _presenter; otherwise it only recomputes the layout.
        /// </summary>
        void C1CalendarPresenter_Loaded(object sender, RoutedEventArgs e)
        {
            if (Calendar != null && Calendar._presenter == null)
                AttachToCalendar(Calendar);
            else
                Update();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MonthSlotPresenter();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MonthSlotPresenter;
        }

        /// <summary>
        /// The removed month item is disposed before base clears the container.
        /// </summary>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            var month = item as C1CalendarItem;
            if (month != null)
                month.Dispose();

            base.ClearContainerForItemOverride(element, item);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Calendar is resolved from visual parents only once a template exists. If no
            // C1Calendar encloses the presenter it is null, and AttachToCalendar then only
            // detaches the previous one.
            SetValue(CalendarProperty, VTreeHelper.GetParentOfType(this, typeof(C1Calendar)));
            AttachToCalendar(Calendar);
        }

        void AttachToCalendar(C1Calendar calendar)
        {
            // Detaching before overwriting _prevCalendar clears the old calendar's _presenter, so
            // the old calendar no longer points here.
            DetachFromCalendar(_prevCalendar);
            _prevCalendar = calendar;

            if (calendar != null)
            {
                // The exit handler is added only when an Application exists; DetachFromCalendar
                // and Current_Exit remove it.
                if (Application.Current != null)
                    Application.Current.Exit += new ExitEventHandler(Current_Exit);
                calendar._presenter = this;
                ItemsSource = calendar.CalendarItems;
                BindingUtils.SetupPropagationBinding(calendar, C1Calendar.MonthSlotStyleProperty, "MonthSlotStyle", this, ItemContainerStyleProperty, false);
                ItemsPanel = calendar.MonthsPanel;
                // Rebuild comes last, after the items source, container style and panel are in
                // place.
                calendar.RebuildSlots(false);
            }
        }

        /// <summary>
        /// Reverses AttachToCalendar. Unlike Current_Exit, it clears only a VirtualizingStackPanel
        /// child, then drops ItemsSource and the propagated container style.
        /// </summary>
        internal void DetachFromCalendar(C1Calendar calendar)
        {
            Application.Current.Exit -= new ExitEventHandler(Current_Exit);
            if (calendar != null)
            {
                calendar._presenter = null;
                var panel = VTreeHelper.GetChildOfType(this, typeof(VirtualizingStackPanel)) as VirtualizingStackPanel;
                if (panel != null)
                    panel.Children.Clear();
                ItemsSource = null;
                this.ClearValue(ItemContainerStyleProperty);
            }
        }

        /// <summary>
        /// Reapplies calendar.MonthsPanel and drops the cached host, so the next Update finds the
        /// new panel.
        /// </summary>
        internal void Dirty()
        {
            _itemsPanel = null;
            ItemsPanel = Calendar.MonthsPanel;
        }

        /// <summary>
        /// Hides every navigation button, then shows previous on the first month. This needs at
        /// least one item, or indexing [0] throws.
        /// </summary>
        private void ClearButtons()
        {
            foreach (C1CalendarItem month in Calendar.CalendarItems)
            {
                month.ShowPreviousButton = false;
                month.ShowNextButton = false;
            }
            Calendar.CalendarItems[0].ShowPreviousButton = true;
        }

        /// <summary>
        /// Nothing is cached until container 0 exists, so Update does nothing before the first
        /// month is generated.
        /// </summary>
        internal void Update()
        {
            if (_updating)
                return;
            _updating = true;
            try
            {
                if (_itemsPanel == null)
                {
                    MonthSlotPresenter presenter = ItemContainerGenerator.ContainerFromIndex(0) as MonthSlotPresenter;
                    if (presenter != null)
                        _itemsPanel = presenter.GetParentPanel();
                }

                if (_itemsPanel != null)
                {
                    // Default panel: a C1UniformGrid sized by fit. With ActualWidth 500 and
                    // MonthWidth 200, columns = 2; with ActualHeight 350 and MonthHeight 180, rows
                    // = 1; MonthCount becomes 2. Only Columns is set on the grid.
                    if (Calendar.IsDefaultPanel)
                    {
                        C1UniformGrid panel = _itemsPanel as C1UniformGrid;
                        panel.InvalidateMeasure();
                        int rows = Math.Max((int)(ActualHeight / Calendar.MonthHeight), 1);
                        int columns = Math.Max((int)(ActualWidth / Calendar.MonthWidth), 1);
                        int month = Math.Max(columns * rows, 1);
                        panel.Columns = columns;
                        Calendar.MonthCount = month;
                        ClearButtons();
                        // Next goes on the last month of the first row, clamped to the item count.
                        // With 3 columns but 2 items, the index is 1.
                        columns = Math.Min(columns, Calendar.CalendarItems.Count);
                        Calendar.CalendarItems[columns - 1].ShowNextButton = true;
                    }
                    else if (_itemsPanel is VirtualizingStackPanel)
                    {
                        VirtualizingStackPanel panel = _itemsPanel as VirtualizingStackPanel;
                        ClearButtons();
                        // A vertical stack puts next on the first month; a horizontal one puts it
                        // on the last month.
                        if (panel.Orientation == Orientation.Vertical)
                            Calendar.CalendarItems[0].ShowNextButton = true;
                        else
                            Calendar.CalendarItems[Calendar.CalendarItems.Count - 1].ShowNextButton = true;
                    }
                    else if (_itemsPanel is Grid)
                    {
                        ClearButtons();
                        // MonthCount comes from the Grid's definitions, each at least 1. For
                        // example, 3 columns and 2 rows give 6.
                        int columns = Math.Max(((Grid)_itemsPanel).ColumnDefinitions.Count, 1);
                        int rows = Math.Max(((Grid)_itemsPanel).RowDefinitions.Count, 1);
                        int month = Math.Max(columns * rows, 1);
                        Calendar.MonthCount = month;
                        columns = Math.Min(columns, Calendar.CalendarItems.Count);
                        Calendar.CalendarItems[columns - 1].ShowNextButton = true;

                        // Places the containers in row-major order. Here columns is the clamped
                        // value from above, and the early return still runs the finally block.
                        int i = 0;
                        for (int j = 0; j < rows; j++)
                        {
                            for (int n = 0; n < columns; n++)
                            {
                                MonthSlotPresenter item = ItemContainerGenerator.ContainerFromIndex(i) as MonthSlotPresenter;
                                if (item != null)
                                {
                                    Grid.SetRow(item, j);
                                    Grid.SetColumn(item, n);
                                }

                                i++;
                                if (i >= Calendar.CalendarItems.Count)
                                    return;
                            }
                        }
                    }
                    else if (_itemsPanel is C1UniformGrid)
                    {
                        C1UniformGrid panel = _itemsPanel as C1UniformGrid;
                        // A non-default C1UniformGrid keeps explicit Rows and Columns; a value of
                        // 0 falls back to fit-to-size, as in the default branch. The grid's own
                        // values are not changed.
                        int rows = panel.Rows == 0 ? Math.Max((int)(ActualHeight / Calendar.MonthHeight), 1) : panel.Rows;
                        int columns = panel.Columns == 0 ? Math.Max((int)(ActualWidth / Calendar.MonthWidth), 1) : panel.Columns;
                        int month = Math.Max(columns * rows, 1);
                        Calendar.MonthCount = month;
                        ClearButtons();
                        columns = Math.Min(columns, Calendar.CalendarItems.Count);
                        Calendar.CalendarItems[columns - 1].ShowNextButton = true;
                    }
                    else if (_itemsPanel is StackPanel)
                    {
                        StackPanel panel = _itemsPanel as StackPanel;
                        ClearButtons();
                        if (panel.Orientation == Orientation.Vertical)
                            Calendar.CalendarItems[0].ShowNextButton = true;
                        else
                            Calendar.CalendarItems[Calendar.CalendarItems.Count - 1].ShowNextButton = true;
                    }
                }
            }
            finally
            {
                _updating = false;
            }
        }
    }
}

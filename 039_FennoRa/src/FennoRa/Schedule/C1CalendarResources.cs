using System;
using System.Windows;
using System.Windows.Controls;
using FennoRa ;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Base class for Theme Resources classes.
    /// </summary>
    public abstract class ThemeResources
    {
        private ResourceDictionary _theme;

        /// <summary>
        /// Inheriting classes must implement this method to refresh the resources.
        /// </summary>
        public abstract void RefreshResources();

        internal abstract object TryFindThemeResource(object key);

        /// <summary>
        /// Gets or sets the resource dictionary for this set of resources.
        /// </summary>
        public virtual ResourceDictionary Theme
        {
            get
            {
                return _theme;
            }
            set
            {
                _theme = value;
                // Every assignment refreshes the cached resources, even when the same dictionary
                // is assigned again.
                RefreshResources();
            }
        }

        /// <summary>
        /// Looks only in application resources. Returns null when no application is running.
        /// </summary>
        internal static object TryFindResource(object key)
        {
            if (Application.Current == null)
                return null;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// The lookup uses resourceId alone as the key.
        /// </summary>
        internal object TryFindComponentResourceKey(Type type, string resourceId)
        {
            return TryFindThemeResource(resourceId);
        }
    }

    /// <summary>
    /// Contains the resources for the C1Calendar control.
    /// </summary>
    public class C1CalendarResources : ThemeResources
    {
        private Style _daySlotStyle;
        private Style _dayOfWeekSlotStyle;
        private ItemsPanelTemplate _daysPanel;
        private DataTemplate _daySlotTemplate;
        private ItemsPanelTemplate _daysOfWeekPanel;
        private DataTemplate _dayOfWeekSlotTemplate;

        private Style _calendarItemstyle;
        private Style _monthSlotStyle;
        private ItemsPanelTemplate _monthsPanel;
        private bool _isDefaulted;

        internal static ResourceDictionary DefaultTheme;

        static C1CalendarResources()
        {
            // Loaded once per application domain from generic.xaml in this assembly, and shared by
            // all instances.
            Uri uri = new Uri("/FennoRa.Schedule;component/themes/generic.xaml", UriKind.RelativeOrAbsolute);
            DefaultTheme = new ResourceDictionary() { Source = uri };
        }

        /// <summary>
        /// Instantiate a C1CalendarResources object.
        /// </summary>
        public C1CalendarResources()
        {
            Theme = null;
            RefreshResources();
        }

        /// <summary>
        /// Forces a refresh of all Calendar View resources, as from the control's Theme or from the Application.
        /// </summary>
        public override void RefreshResources()
        {
            // Each cached value is null when the key is found nowhere, or when the resource found
            // is of another type.
            _calendarItemstyle = TryFindComponentResourceKey(typeof(C1Calendar), "MonthCalendarStyle") as Style;
            _monthSlotStyle = TryFindComponentResourceKey(typeof(C1Calendar), "MonthSlotStyle") as Style;
            _monthsPanel = TryFindComponentResourceKey(typeof(C1Calendar), "MonthsPanel") as ItemsPanelTemplate;

            _daySlotStyle = TryFindComponentResourceKey(typeof(CalendarBase), "DaySlotStyle") as Style;
            _dayOfWeekSlotStyle = TryFindComponentResourceKey(typeof(CalendarBase), "DayOfWeekSlotStyle") as Style;
            _daysPanel = TryFindComponentResourceKey(typeof(CalendarBase), "DaysPanel") as ItemsPanelTemplate;
            _daySlotTemplate = TryFindComponentResourceKey(typeof(CalendarBase), "DaySlotTemplate") as DataTemplate;
            _daysOfWeekPanel = TryFindComponentResourceKey(typeof(CalendarBase), "DaysOfWeekPanel") as ItemsPanelTemplate;
            _dayOfWeekSlotTemplate = TryFindComponentResourceKey(typeof(CalendarBase), "DayOfWeekSlotTemplate") as DataTemplate;
        }

        /// <summary>
        /// Gets or sets the resource dictionary for this set of resources, as from XAML. 
        /// If not set, the resources will fall back to Application resources.
        /// </summary>
        public override ResourceDictionary Theme
        {
            get
            {
                return base.Theme;
            }
            set
            {
                // A null theme falls back to DefaultTheme and marks it as defaulted. After this,
                // the getter returns DefaultTheme, not null.
                if (value == null)
                {
                    value = DefaultTheme;
                    _isDefaulted = true;
                }
                else
                {
                    _isDefaulted = false;
                }
                base.Theme = value;
            }
        }

        /// <summary>
        /// Lookup order is the explicit Theme, then application resources, then DefaultTheme. A
        /// defaulted theme is skipped, so application resources come before the built-in ones; an
        /// explicit Theme entry wins over an application entry with the same key.
        /// </summary>
        internal override object TryFindThemeResource(object key)
        {
            object resource = null;
            if (!_isDefaulted)
                resource = Theme[key];
            return resource != null ? resource : TryFindResource(key) ?? DefaultTheme[key];
        }

        /// <summary>
        /// Gets the style for <see cref="DaySlotPresenter"/>.
        /// </summary>
        public Style DaySlotStyle
        {
            get { return _daySlotStyle; }
        }

        /// <summary>
        /// Gets the style for <see cref="DayOfWeekSlotPresenter"/>.
        /// </summary>
        public Style DayOfWeekSlotStyle
        {
            get { return _dayOfWeekSlotStyle; }
        }

        /// <summary>
        /// Gets the template for the <see cref="DaysPresenter"/> panel.
        /// </summary>
        public ItemsPanelTemplate DaysPanel
        {
            get { return _daysPanel; }
        }

        /// <summary>
        /// Gets the template for <see cref="DaySlotPresenter"/>.
        /// </summary>
        public DataTemplate DaySlotTemplate
        {
            get { return _daySlotTemplate; }
        }

        /// <summary>
        /// Gets the template for the <see cref="DaysOfWeekPresenter"/> panel.
        /// </summary>
        public ItemsPanelTemplate DaysOfWeekPanel
        {
            get { return _daysOfWeekPanel; }
        }

        /// <summary>
        /// Gets the template for the <see cref="DayOfWeekSlotPresenter"/>.
        /// </summary>
        public DataTemplate DayOfWeekSlotTemplate
        {
            get { return _dayOfWeekSlotTemplate; }
        }

        /// <summary>
        /// Gets the style for <see cref="C1CalendarItem"/>.
        /// </summary>
        public Style MonthCalendarStyle
        {
            get { return _calendarItemstyle; }
        }

        /// <summary>
        /// Gets the style for <see cref="MonthSlotPresenter"/>.
        /// </summary>
        public Style MonthSlotStyle
        {
            get { return _monthSlotStyle; }
        }

        /// <summary>
        /// Gets the template for the <see cref="C1CalendarPresenter"/> panel.
        /// </summary>
        public ItemsPanelTemplate MonthsPanel
        {
            get
            {
                return _monthsPanel;
            }
        }
    }
}

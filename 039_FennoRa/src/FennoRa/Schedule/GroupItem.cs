using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace FennoRa.Schedule
{
    /// <summary>
    /// The container of a group of a <see cref="GroupedListBox"/>: it shows the group's header and,
    /// through the <see cref="C1ItemsPresenter"/> of its template, the containers that its own
    /// <see cref="Generator"/> makes for the group's items.
    /// </summary>
    public class GroupItem : ContentControl
    {
        private ItemContainerGenerator _generator;

        /// <summary>
        /// Creates a group container.
        /// </summary>
        public GroupItem()
        {
            DefaultStyleKey = typeof(GroupItem);
        }

        internal ItemContainerGenerator ParentGenerator { get; set; }

        /// <summary>
        /// Gets the generator of the containers of the group's items.
        /// </summary>
        internal ItemContainerGenerator Generator
        {
            get { return _generator; }
        }

        /// <summary>
        /// Prepares the container for its group: the group is its content and data context, the
        /// group style of its level gives its style and header template.
        /// </summary>
        internal void PrepareItemContainer(object item)
        {
            CollectionViewGroup group = item as CollectionViewGroup;
            DataContext = item;
            Content = item;
            if (group == null || ParentGenerator == null)
                return;
            _generator = ParentGenerator.CreateGroupGenerator(group);
            GroupStyle style = _generator.GroupStyle;
            if (style != null)
            {
                if (style.ContainerStyle != null && ReadLocalValue(StyleProperty) == DependencyProperty.UnsetValue)
                    Style = style.ContainerStyle;
                if (style.HeaderTemplate != null)
                    ContentTemplate = style.HeaderTemplate;
            }
        }

        /// <summary>
        /// Lets go of the group.
        /// </summary>
        internal void ClearContainerForItem(object item)
        {
            if (_generator != null)
            {
                _generator.RemoveAll();
                _generator.Release();
                _generator = null;
            }
            ClearValue(ContentProperty);
            ClearValue(DataContextProperty);
        }
    }

    /// <summary>
    /// Describes how the groups of one level of a <see cref="GroupedListBox"/> are shown: the
    /// panel of their items, their header template and the style of their containers.
    /// </summary>
    public class GroupStyle
    {
        private static DataTemplate _defaultGroupPanel;

        /// <summary>
        /// Gets the template of the panel used when none is set: a vertical stack panel.
        /// </summary>
        public static DataTemplate DefaultGroupPanel
        {
            get
            {
                if (_defaultGroupPanel == null)
                {
                    DataTemplate template = new DataTemplate();
                    template.VisualTree = new FrameworkElementFactory(typeof(StackPanel));
                    template.Seal();
                    _defaultGroupPanel = template;
                }
                return _defaultGroupPanel;
            }
        }

        /// <summary>
        /// Creates a group style with the default panel.
        /// </summary>
        public GroupStyle()
        {
            Panel = DefaultGroupPanel;
        }

        /// <summary>
        /// Gets or sets the template of the panel that lays out the group's items.
        /// </summary>
        public DataTemplate Panel { get; set; }

        /// <summary>
        /// Gets or sets the template of the group's header.
        /// </summary>
        public DataTemplate HeaderTemplate { get; set; }

        /// <summary>
        /// Gets or sets the style of the group's container.
        /// </summary>
        public Style ContainerStyle { get; set; }
    }
}

/*
 * Tab page whose content is a toolbar panel that holds its groups. Groups can be added directly or
 * generated from GroupItemsSource, which replaces the collection with one group per source item.
 * Every collection change rebuilds the panel and binds each group's fonts and brushes to this tab,
 * and its focus brush to an ancestor toolbar when one is found. The Groups collection is created
 * in the constructor, so the change handler is attached before any group can be added.
 */
namespace FennoRa.Toolbar
{
    using System.Collections;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    
    /// <summary>
    /// This class represents a <see cref="C1ToolbarTabItem"/> control.
    /// </summary>    
    [ContentProperty("Groups")]
    public class C1ToolbarTabItem : C1TabItem
    {
        #region ** fields

        /// <summary>
        /// Created once per tab and set as Content in the constructor; its children are always
        /// rebuilt from Groups, never edited on their own.
        /// </summary>
        private readonly C1ToolbarPanel pnl = new C1ToolbarPanel();

        // Identifies the Groups dependency property.
        public static readonly DependencyProperty GroupsProperty = DependencyProperty.Register(
                                                                       "Groups",
                                                                       typeof(C1ToolbarGroupCollection),
                                                                       typeof(C1TabItem),
                                                                       new PropertyMetadata(null));

        // Identifies the GroupItemsSource dependency property.
        public static readonly DependencyProperty GroupItemsSourceProperty = DependencyProperty.Register(
                                                                                 "GroupItemsSource",
                                                                                 typeof(IEnumerable),
                                                                                 typeof(C1ToolbarTabItem),
                                                                                 new PropertyMetadata(
                                                                                   null, 
                                                                                   new PropertyChangedCallback(
                                                                                     OnGroupsSourcePropertyChanged)));
        #endregion ** fields

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ToolbarTabItem"/> class.
        /// </summary>         
        public C1ToolbarTabItem()
        {
            this.DefaultStyleKey = typeof(C1ToolbarTabItem);

            // The property's default is null, so each tab gets its own collection here. Groups has
            // no setter, so this is the collection the handler below watches.
            this.SetValue(GroupsProperty, new C1ToolbarGroupCollection());
            this.Groups.CollectionChanged += this.Groups_CollectionChanged;

            this.Content = this.pnl;
        }

        #region ** properties

        /// <summary>
        /// Gets a collection of <see cref="C1ToolbarGroup"/> objects.
        /// </summary>
        public C1ToolbarGroupCollection Groups
        {
            get
            {
                return (C1ToolbarGroupCollection)this.GetValue(GroupsProperty);
            }
        }

        /// <summary>
        /// A collection used to generate the content of the <see cref="Groups"/>.
        /// </summary>
        public IEnumerable GroupItemsSource
        {
            get
            {
                return (IEnumerable)this.GetValue(GroupItemsSourceProperty);
            }

            set
            {
                this.SetValue(GroupItemsSourceProperty, value);
            }
        }
        #endregion ** properties

        #region ** events

        /// <summary>
        /// Rebuilds the whole panel on any change, whatever the action: adding a third group clears
        /// the panel and re-adds all three, and a Clear leaves the panel empty.
        /// </summary>
        private void Groups_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.pnl.Children.Clear();
            foreach (C1ToolbarGroup item in this.Groups)
            {
                // Fonts and the background, border, pressed and mouse-over brushes follow this
                // tab, so setting them on the tab restyles every group.
                item.SetBinding(C1ToolbarGroup.FontFamilyProperty, this, (tb) => tb.FontFamily);
                item.SetBinding(C1ToolbarGroup.FontSizeProperty, this, (tb) => tb.FontSize);
                item.SetBinding(C1ToolbarGroup.FontStretchProperty, this, (tb) => tb.FontStretch);
                item.SetBinding(C1ToolbarGroup.FontStyleProperty, this, (tb) => tb.FontStyle);
                item.SetBinding(C1ToolbarGroup.FontWeightProperty, this, (tb) => tb.FontWeight);
                item.SetBinding(C1ToolbarGroup.BackgroundProperty, this, (tb) => tb.Background);
                item.SetBinding(C1ToolbarGroup.BorderBrushProperty, this, (tb) => tb.BorderBrush);
                item.SetBinding(C1ToolbarGroup.PressedBrushProperty, this, (tb) => tb.PressedBrush);
                item.SetBinding(C1ToolbarGroup.MouseOverBrushProperty, this, (tb) => tb.MouseOverBrush);

                // The toolbar is looked up at the time of the change; if none is found yet, the
                // group's FocusBrush stays unbound until the next collection change.
                C1Toolbar toolbar = this.FindParent<C1Toolbar>();
                if (toolbar != null)
                {
                    item.SetBinding(C1ToolbarGroup.FocusBrushProperty, toolbar, (tb) => tb.FocusBrush);
                }

                this.pnl.Children.Add(item);
            }
        }

        /// <summary>
        /// Property changed callback for <see cref="C1ToolbarTabItem.GroupItemsSourceProperty"/>.
        /// </summary>
        /// <param name="obj">
        /// Dependency object.
        /// </param>
        /// <param name="args">
        /// Property changed arguments.
        /// </param>
        private static void OnGroupsSourcePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Only a non-null source regenerates groups; setting it to null leaves the current
            // groups in place. The source is enumerated once here, so later changes inside it are
            // not picked up unless the property is set again.
            C1ToolbarTabItem ti = (C1ToolbarTabItem)obj;
            if (ti.GroupItemsSource != null)
            {
                ti.Groups.Clear();
                foreach (object o in ti.GroupItemsSource)
                {
                    // Each source item becomes the group's DataContext, so the group's own
                    // bindings read from it.
                    C1ToolbarGroup tg = new C1ToolbarGroup
                    {
                        DataContext = o
                    };

                    // Each Add raises CollectionChanged and rebuilds the panel, so a source of
                    // three items rebuilds it three times, ending with all three groups.
                    ti.Groups.Add(tg);
                }
            }
        }
        #endregion ** events
    }
}

/*
 * Implements an outlook-style side bar as an ItemsControl: one item is selected, its header, large
 * icon and content are pushed into template presenters, and every item is also listed in a menu
 * whose entries toggle that item's visibility. Dependency property callbacks forward to instance
 * handlers, and nearly all of them end in ParentUpdate, which rebuilds the menu, re-measures the
 * item panel, syncs each container's IsSelected and refills the presenters. SelectedIndex and
 * SelectedItem are kept consistent through FixSelectedIndex, and _desiredIndex remembers an index
 * that was out of range when set until enough items arrive. Drag helpers on template parts change
 * the overflow boundary (FirstOverflowIndex) and the expanded width, and MeasureOverride applies
 * that width. Template parts are optional and may be null until OnApplyTemplate runs, so every use
 * of them is null-checked.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using FennoRa.OutlookBar.Resources;

namespace FennoRa.OutlookBar
{
    /// <summary>
    /// Represents a control that contains multiple panels of content, each of which can be accessed by clicking the tab.
    /// </summary>
	[TemplatePart(Name = ExpandButtonElementName, Type = typeof(Button))]
    [TemplatePart(Name = HeaderPresenterElementName, Type = typeof(ContentPresenter))]
    [TemplatePart(Name = ContentPresenterElementName, Type = typeof(ContentPresenter))]
    [TemplatePart(Name = ContentSplitterElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = OverflowBackgroundElementName, Type = typeof(FrameworkElement))]
	[TemplatePart(Name = HorizontalResizerElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = DropButtonElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = MenuElementName, Type = typeof(C1HierarchicalPresenter))]
    [TemplatePart(Name = IconPresenterElementName, Type = typeof(ContentPresenter))]
    [TemplateVisualState(Name = "Collapsed", GroupName = "ExpansionStates")]
    [TemplateVisualState(Name = "Expanded", GroupName = "ExpansionStates")]
    [TemplateVisualState(Name = "Left", GroupName = "DockStates")]
    [TemplateVisualState(Name = "Right", GroupName = "DockStates")]
    public class C1OutlookBar : ItemsControl
    {

        /// <summary>
        /// XAML for a DataTemplate whose ContentPresenter content is the {0} placeholder;
        /// GetDefaultDataTemplate fills it with a binding built from DisplayMemberPath.
        /// </summary>
        const string DefaultDataTrmplateDisplayMemberPath = "<DataTemplate xmlns=\"http" + "://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">" +
                                                             " <ContentPresenter Content=\"{0}\" /> </DataTemplate>";

        /// <summary>
        /// Template part names; they must match the TemplatePart attributes on the class and the
        /// x:Name values in the control template.
        /// </summary>
        internal const string ExpandButtonElementName = "ExpandButton";
        internal const string HeaderPresenterElementName = "HeaderPresenter";
        internal const string ContentPresenterElementName = "ContentPresenter";
        internal const string ContentSplitterElementName = "ContentSplitter";
        internal const string OverflowBackgroundElementName = "OverflowBackground";
		internal const string HorizontalResizerElementName = "HorizontalResizer";
        internal const string DropButtonElementName = "DropButton";
        internal const string MenuElementName = "Menu";
        internal const string IconPresenterElementName = "IconPresenter";
        /// <summary>
        /// Cached so that repeated calls hand back the same automation peer instead of creating a
        /// new one each time.
        /// </summary>
        private AutomationPeer _peer;
        
        /// <summary>
        /// Item panel of this bar; it is null until assigned from outside this class, and the
        /// splitter handler and ParentUpdate skip it while it is null.
        /// </summary>
        internal C1OutlookPanel Panel;
        /// <summary>
        /// Per-instance command objects; they hold a back-reference to this bar and are raised from
        /// OnItemsChanged and OnFirstOverflowIndexChanged, so they must exist before either runs.
        /// </summary>
        private ShowMoreButtons _showMoreButtonsCommand;
        private ShowFewerButtons _showFewerButtonsCommand;
        /// <summary>
        /// Index that was requested while it was out of range; -1 means nothing is pending.
        /// OnItemsChanged applies it as soon as Items.Count exceeds it.
        /// </summary>
        private int _desiredIndex = -1;

        /// <summary>
        /// Width that follows the resizer while a drag is in progress; NaN means no drag, so
        /// MeasureOverride falls back to ExpandedWidth.
        /// </summary>
        private double dragExpandedWidth = double.NaN; // for splitter

        internal Button _elementExpandButton;
        internal ContentPresenter _elementHeaderPresenter;
        internal ContentPresenter _elementContentPresenter;
        internal FrameworkElement _elementContentSplitter;
        internal FrameworkElement _elementOverflowBackground;
        internal FrameworkElement _elementHorizontalResizer;
        internal FrameworkElement _elementDropButton;
        internal C1HierarchicalPresenter _elementMenu;
        internal ContentPresenter _elementIconPresenter;

        #region Automation Peer
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The factory can return null, in which case the base peer is returned and the factory
            // is asked again on the next call.
            if (_peer == null )
            {
                _peer = AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1OutlookBar));
            }

            return _peer ?? base.OnCreateAutomationPeer();
        }
        #endregion

        #region Libraries (no dependency properties)
        internal C1OutlookItem OutlookItemFromItem(object item)
        {
            // An item that is already a C1OutlookItem is its own container; any other data item is
            // looked up through the generator, which gives null if no container exists yet.
            C1OutlookItem outlookItem = item as C1OutlookItem;
            if (outlookItem != null)
                return outlookItem;
            return (C1OutlookItem)ItemContainerGenerator.ContainerFromItem(item);
        }

        internal C1OutlookItem OutlookItemFromIndex(int index)
        {
            // Same lookup as OutlookItemFromItem but by position; index must be within
            // 0..Items.Count-1, because Items[index] is read first.
            C1OutlookItem outlookItem = Items[index] as C1OutlookItem;
            if (outlookItem != null)
                return outlookItem;
            return (C1OutlookItem)ItemContainerGenerator.ContainerFromIndex(index);
        }

        internal int IndexFromOutlookItem(C1OutlookItem item)
        {
            // Null maps to -1, the same value used for no selection.
            if (item == null)
                return -1;

            // A container that sits in Items directly is found there; a generated container is not
            // in Items, so its index comes from the generator.
            int index = Items.IndexOf(item);
            if (index != -1)
                return index;
            return ItemContainerGenerator.IndexFromContainer(item);
        }

        /// <summary>
        /// Set CustomDefaultValues for the properties whose type is not static.
        /// </summary>
        private void SetCustomDefaultValues()
        {
            // Each bar gets its own pair of command objects bound to itself, and both are exposed
            // through the read-only command properties for template bindings.
            _showMoreButtonsCommand = new ShowMoreButtons();
            _showMoreButtonsCommand.OutlookBar = this;
            ShowMoreButtonsCommand = _showMoreButtonsCommand;
            _showFewerButtonsCommand = new ShowFewerButtons();
            _showFewerButtonsCommand.OutlookBar = this;
            ShowFewerButtonsCommand = _showFewerButtonsCommand;            

            // Localization
            FennoRa_OutlookBar.Culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
        }

        #endregion        

		#region Initializing templates
        /// <summary>
        /// Called from OnApplyTemplate for "IconPresenter" part.
        /// </summary>
        private void InitializeIconPresenterPart()
        { }

        /// <summary>
        /// Called from OnApplyTemplate for "HeaderPresenter" part.
        /// </summary>
        private void InitializeHeaderPresenterPart()
        { }

        /// <summary>
        /// Called from OnApplyTemplate for "ContentPresenter" part.
        /// </summary>
        private void InitializeContentPresenterPart()
        { }

        /// <summary>
        /// Called from OnApplyTemplate for "OverflowBackground" part.
        /// </summary>
        private void InitializeOverflowBackgroundPart()
        { }

        /// <summary>
        /// Called from OnApplyTemplate for "DropButton" part.
        /// </summary>
        private void InitializeDropButtonPart()
        { }

        /// <summary>
        /// Called from OnApplyTemplate for "Menu" part.
        /// </summary>
        private void InitializeMenuPart()
        { }

        /// <summary>
        /// Called from OnApplyTemplate for "ExpandButton" part.
        /// </summary>
        private void InitializeExpandButtonPart()
        {
            // The expand button simply flips IsExpanded; the property callback then refreshes the
            // presenters, the measure and the visual state.
            _elementExpandButton.Click += (s, e) =>
            {
                IsExpanded = !IsExpanded;
            };
        }

		#endregion Initializing templates

		#region On Template/Application Events
        /// <summary>
        /// Called before applying template.
        /// </summary>
        private void OnBeforeApplyTemplate()
        {
            // Clears the presenters of the previous template before new parts are fetched, so
            // content objects are released from the old presenters before ParentUpdate places them
            // in the new ones; a UI element can have only one visual parent.
            if (_elementIconPresenter != null)
                _elementIconPresenter.Content = null;
            if (_elementHeaderPresenter != null)
                _elementHeaderPresenter.Content = null;
            if (_elementContentPresenter != null)
                _elementContentPresenter.Content = null;
        }

        /// <summary>
        /// Called after applying template.
        /// </summary>
        private void OnAfterApplyTemplate()
        {
            // Fills the freshly found presenters and menu from the current selection.
            ParentUpdate();
        }
        #endregion

        #region ItemsControl Overrides
        /// <summary>
        /// Only C1OutlookItem instances serve as their own container; any other data item gets a
        /// new C1OutlookItem from GetContainerForItemOverride.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is C1OutlookItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new C1OutlookItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // Every container gets a back-reference to this bar. For a generated container, the
            // data item becomes the header and the bar's item and icon templates are copied onto
            // it.
            base.PrepareContainerForItemOverride(element, item);

            C1OutlookItem outlookItem = (C1OutlookItem)element;
            outlookItem.OutlookBar = this;
            if (item != outlookItem)
            {
                outlookItem.Header = item;
                outlookItem.HeaderTemplate = ItemTemplate;
                outlookItem.LargeIconTemplate = LargeIconTemplate;
                outlookItem.SmallIconTemplate = SmallIconTemplate;
            }

            // Update Appearance
            outlookItem.SetBinding(BackgroundProperty
              , this, m => m.ItemBackground);
            // The appearance bindings are set on every container, including items added directly
            // as C1OutlookItem, so the bar's brushes and border settings flow to each item.
            outlookItem.SetBinding(ForegroundProperty
              , this, m => m.ItemForeground);
            outlookItem.SetBinding(BorderBrushProperty
              , this, m => m.BorderBrush);
            outlookItem.SetBinding(BorderThicknessProperty
              , this, m => m.BorderThickness);
            outlookItem.SetBinding(C1OutlookItem.MouseOverBrushProperty
              , this, m => m.MouseOverBrush);
            outlookItem.SetBinding(C1OutlookItem.SelectedBackgroundProperty
              , this, tc => tc.SelectedBackground);
        }

        /// <summary>
        /// Adds nothing to the base behaviour.
        /// </summary>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
        }

        /// <summary>
        /// The item count has changed, so the "show more" command may have switched between enabled
        /// and disabled.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            _showMoreButtonsCommand.OnCanExecuteChanged();

            // Restore Index
            if (0 <= _desiredIndex && _desiredIndex < Items.Count)
            {
                // A pending index is restored once it fits. Example: SelectedIndex set to 3 while
                // the bar is empty is parked in _desiredIndex; when the fourth item arrives,
                // SelectedIndex becomes 3.
                SelectedIndex = _desiredIndex;
            }
            else
            {
                // With nothing pending, an item that arrives already flagged IsSelected takes the
                // selection. The loop does not stop at the first match, so the last flagged item
                // wins, and _desiredIndex is saved around the set because a valid index clears it.
                for (int i = 0; i < Items.Count; i++)
                {
                    C1OutlookItem item = Items[i] as C1OutlookItem;
                    if (item == null)
                        continue;
                    item.OutlookBar = this;
                    if (item.IsSelected)
                    {
                        int desiredIndex = _desiredIndex;
                        SelectedIndex = i;
                        _desiredIndex = desiredIndex;
                    }
                }
            }

            // The menu is rebuilt and the selection repaired after every change, so removing the
            // selected item moves the selection to its new index or to item 0.
            UpdateMenuItems();
            FixSelectedIndex();
        }
        /// <summary>
        /// While a drag is running, the dragged width is used instead of ExpandedWidth. A width at
        /// or below MinWidth collapses the bar, and a width above MaxWidth is capped.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {

            // for manual resizing
            double expandedWidth = double.IsNaN(dragExpandedWidth) ? ExpandedWidth : dragExpandedWidth;

            // for minwidth
            if (expandedWidth <= MinWidth)
            {
                // Collapsing from inside measure triggers OnIsExpandedChanged, which calls
                // InvalidateMeasure again, so a later pass measures the collapsed layout.
                IsExpanded = false;
            }
            if (expandedWidth >= MaxWidth)
            {
                expandedWidth = MaxWidth;
            }

            // Expanded: children are measured with at most the expanded width, and the result is
            // widened to at least that width. Example: available 1000 and expanded width 400
            // measure the children at 400 and report a width of max(child width, 400).
            if (IsExpanded)
            {
                availableSize.Width = Math.Min(availableSize.Width, expandedWidth);
                Size desiredSize = base.MeasureOverride(availableSize);
                desiredSize.Width = Math.Max(desiredSize.Width, expandedWidth);
                return desiredSize;
            }
            else
            {
                // Collapsed: the base measure decides the width without any cap.
                return base.MeasureOverride(availableSize);
            }
        }

        #endregion ItemsControl Overrides

        #region Property Change Handlers

        /// <summary>
        /// Negative widths are corrected to 0. Setting ExpandedWidth re-enters this handler once;
        /// an already non-negative value is written back unchanged and raises no further callback.
        /// Example: -50 becomes 0.
        /// </summary>
        private void OnExpandedWidthChanged(double oldValue)
        {
            // Normalize
            ExpandedWidth = Math.Max(ExpandedWidth, 0.0);

            InvalidateMeasure();
        }
        private void OnSelectedIndexChanged(int oldValue)
        {
            // Normalizes the new index. -1 clears SelectedItem and any pending index; values below
            // -1 are reset to -1; an index past the end is parked in _desiredIndex; a valid index
            // loads SelectedItem from Items.
            if (SelectedIndex == -1)
            {
                SelectedItem = null;
                _desiredIndex = -1;
            }
            else if (SelectedIndex < -1)
            {
                SelectedIndex = -1;
            }
            else if (Items.Count <= SelectedIndex)
            {
                // Out-of-range example: 3 with two items. Setting -1 re-enters this handler, which
                // clears _desiredIndex, so 3 is saved first and written back after the nested call
                // returns.
                int desiredIndex = SelectedIndex;
                SelectedIndex = -1;
                _desiredIndex = desiredIndex;
            }
            else
            {
                // Setting SelectedItem runs OnSelectedItemChanged, whose FixSelectedIndex finds
                // the index already matching, so the two properties settle without looping.
                SelectedItem = Items[SelectedIndex];
                _desiredIndex = -1;
            }

            // Sync Controls' content
            ParentUpdate();
        }
        private void OnSelectedItemChanged(object oldValue)
        {
            // SelectedItem wins over a stale index: the index is recomputed from the item so that
            // the two always agree.
            FixSelectedIndex();

            // Sync Controls' content
            ParentUpdate();
        }
        private void FixSelectedIndex()
        {
            // The index is recomputed when it is -1, past the end, or points at a different item;
            // IndexOf gives -1 when the item is null or not in Items.
            if ((SelectedIndex == -1
              || Items.Count <= SelectedIndex
              || Items[SelectedIndex] != SelectedItem))
            {
                SelectedIndex = Items.IndexOf(SelectedItem);
            }
            // A non-empty bar never stays without a selection: it falls back to item 0, keeping
            // any pending index so that OnItemsChanged can still restore it later.
            if (SelectedIndex == -1 && 0 < Items.Count)
            {
                int desiredIndex = _desiredIndex;
                SelectedIndex = 0;
                _desiredIndex = desiredIndex;
            }
        }
        /// <summary>
        /// These handlers only resync the presenters and menu; the old values are not used.
        /// </summary>
        private void OnCollapsedContentChanged(object oldValue)
        {
            // Sync Controls' content
            ParentUpdate();
        }

        private void OnCollapsedTemplateChanged(DataTemplate oldValue)
        {
            // Sync Controls' content
            ParentUpdate();
        }
        private void OnIsExpandedChanged(bool oldValue)
        {
            // The presenters switch between the selected content and CollapsedContent, and the
            // width rule in MeasureOverride changes, so both a refresh and a new measure are
            // needed.
            ParentUpdate();
            InvalidateMeasure();
        }
        private void OnContentTemplateChanged(DataTemplate oldValue)
        {
            // Sync Controls' content
            ParentUpdate();
        }

        private void OnSmallIconTemplateChanged(DataTemplate oldValue)
        {
            // Sync Icons
            ParentUpdate();
        }
        private void OnLargeIconTemplateChanged(DataTemplate oldValue)
        {
            ParentUpdate();
        }

        /// <summary>
        /// Moving the overflow boundary can enable or disable both commands, so both raise
        /// CanExecuteChanged before the panel is re-measured through ParentUpdate.
        /// </summary>
        private void OnFirstOverflowIndexChanged(int oldValue)
        {
            _showMoreButtonsCommand.OnCanExecuteChanged();
            _showFewerButtonsCommand.OnCanExecuteChanged();

            ParentUpdate();
        }
        #endregion

        private void InitializeContentSplitterPart()
        {
            // Dragging the content splitter moves the boundary between full-size items and
            // overflow items by whole item heights.
            C1DragHelper dragHelper = new C1DragHelper( _elementContentSplitter, C1DragHelperMode.TranslateXY );
            dragHelper.DragDelta += ( s, e ) =>
            {
                if ( Panel == null )
                    return;

                // Pointer position relative to the item panel; a negative Y means the pointer is
                // above the panel's top edge.
                Point p = e.GetPosition( Panel );
                // The loop variable is declared outside the loops because its final value is the
                // new FirstOverflowIndex.
                int i;
                if ( p.Y < 0 )
                {
                    // Pointer above the panel: walk forward from Panel.itemEnd, adding child
                    // heights until the pointer is covered. Example: Y = -50, children 30 high,
                    // itemEnd 4: after child 4, Y = -20; after child 5, Y = 10, so i = 5. If the
                    // children run out, i ends at Children.Count.
                    for ( i = Panel.itemEnd; i < Panel.Children.Count; i++ )
                    {
                        p.Y += Panel.Children[ i ].DesiredSize.Height;
                        if ( 0 <= p.Y )
                            break;
                    }
                }
                else
                {
                    // Pointer inside or below the panel: walk back from Panel.itemEnd, subtracting
                    // the height of the child before i until Y goes negative. Example: Y = 50,
                    // children 30 high, itemEnd 4: 20 after child 3, -10 after child 2, so i = 3.
                    // The lowest possible result is 0.
                    for ( i = Panel.itemEnd; 0 < i; i-- )
                    {
                        p.Y -= Panel.Children[ i - 1 ].DesiredSize.Height;
                        if ( p.Y < 0 )
                            break;
                    }
                }
                // The property callback refreshes the commands and re-measures the panel through
                // ParentUpdate.
                FirstOverflowIndex = i;
            };
        }
        private void InitializeHorizontalResizerPart()
        {
			// Dragging the horizontal resizer sets a live width, double-tapping it toggles
			// expansion, and the width is committed to ExpandedWidth only when the drag ends.
			C1DragHelper dragHelper = new C1DragHelper(_elementHorizontalResizer, C1DragHelperMode.TranslateXY);
            dragHelper.DragDelta += (s, e) =>
            {
                Point p = e.GetPosition(this);
                double pX = p.X;
                // The pointer X relative to the root visual is used to clamp the drag to the
                // host's visible width: any amount past the right edge or left of 0 is taken off
                // the local X, as if the pointer had stopped at the edge.
                double pScreenX = e.GetPosition( Application.Current.RootVisual() ).X;
                if ( Application.Current.Host().Content.ActualWidth < pScreenX )
                    pX -= pScreenX - Application.Current.Host().Content.ActualWidth;
                else if ( pScreenX < 0 )
                    pX -= pScreenX;

                // Docked left, the bar's right edge follows the pointer, so the width is the local
                // X. Docked right, the left edge moves. Example: ActualWidth 400 and pointer at X
                // = 100 give a width of 300.
                if (Dock == C1HorizontalDock.Left)
                {
                    dragExpandedWidth = pX;
                }
                else
                {
                    dragExpandedWidth = ActualWidth - pX;
                }

                // Dragging to MinWidth or below collapses the bar live, and dragging back out
                // expands it again.
                IsExpanded = MinWidth < dragExpandedWidth;

                InvalidateMeasure();
            };
            // A drag that ends collapsed keeps the previous ExpandedWidth. Resetting to NaN hands
            // the width back to ExpandedWidth in MeasureOverride.
            dragHelper.DragCompleted += (s, e) =>
            {
                if (IsExpanded)
                    ExpandedWidth = dragExpandedWidth;
                dragExpandedWidth = double.NaN;
            };

			// Double-tap toggles expansion without touching the width.
			C1TapHelper tapHelper = new C1TapHelper(_elementHorizontalResizer, false);
            tapHelper.DoubleTapped += ( s, e ) =>
            {
                IsExpanded = !IsExpanded;
            };
        }

        #region Helpers

        internal bool ValidatePath(object value)
        {
            // In design mode only strings count as valid icon values, and at run time only
            // ImageSource values do; any other value, including null, is rejected.
            if(PlatformIndependent.IsInDesignMode(this))
            {
                if(value is string)
                    return true;
                return false;
            }
            if(value is ImageSource)
                return true;
            return false;
        }

        private void UpdateMenuItems()
        {
            // Without a menu part there is nothing to build; the menu is filled again on every
            // ParentUpdate after the template is applied.
            if(_elementMenu == null)
                return;

            // The menu is rebuilt from scratch, one entry per item in Items order, so it never
            // keeps entries for removed items.
            _elementMenu.Items.Clear();

            for(int i = 0; i < Items.Count; i++)
            {
                C1MenuItem item = new C1MenuItem();
                C1OutlookItem outlookItem = Items[i] as C1OutlookItem;
                ContentPresenter content = new ContentPresenter();      

                
                // In case Item is not outlookItem
                if(outlookItem == null)
                {
                    // For a plain data item, the item itself is the header. With DisplayMemberPath
                    // set and a non-null item, the generated binding template is used; otherwise
                    // the bar's ItemTemplate is used.
                    item.Header = Items[i];
                    if(!string.IsNullOrEmpty(DisplayMemberPath) && Items[i] != null)
                    {                        
                            item.HeaderTemplate = GetDefaultDataTemplate(); 
                    }
                    else
                        item.HeaderTemplate = ItemTemplate;

                    // The icon presenter shows the data item only if there is a small icon
                    // template to render it, or no ItemTemplate at all; otherwise it stays empty
                    // while its template is still set to SmallIconTemplate.
                    if(SmallIconTemplate != null || ItemTemplate == null)
                        content.Content = Items[i];

                    content.ContentTemplate = SmallIconTemplate;
                }
                else
                {
                    // For a C1OutlookItem the entry mirrors that item's own header and header
                    // template, and the icon content starts as its SmallIcon.
                    item.Header = outlookItem.Header;
                    item.HeaderTemplate = outlookItem.HeaderTemplate;

                    // Setting the SmallIcon
                    content.Content = outlookItem.SmallIcon;

                    // The item's own small icon template takes precedence. Without it, only an
                    // icon value that passes ValidatePath gets a template, from the bar's
                    // SmallIconTemplate or else the item's default data template.
                    if(outlookItem.SmallIconTemplate != null)
                    {
                        content.ContentTemplate = outlookItem.SmallIconTemplate;
                    }
                    else
                    {
                        if(ValidatePath(outlookItem.SmallIcon))
                        {
                            // A BitmapImage with a source URI is shown through that URI string so
                            // it can pass through a template.
                            if(outlookItem.SmallIcon is BitmapImage)
                            {
                                // A BitmapImage with no UriSource stays as the content object
                                // itself.
                                BitmapImage image = outlookItem.SmallIcon as BitmapImage;
                                if(image.UriSource != null)
                                    content.Content = image.UriSource.OriginalString;
                            }
                            if(SmallIconTemplate != null)
                                content.ContentTemplate = SmallIconTemplate;
                            else
                            {
                                if(outlookItem.SmallIconTemplate != null)
                                {
                                    content.ContentTemplate = outlookItem.SmallIconTemplate;
                                }
                                else
                                {
                                    content.ContentTemplate = outlookItem.GetDefaultDataTemplate();
                                }
                            }
                        }
                    }
                }
                     
                // Looks up the container for this position; for plain data items it is null until
                // the generator has created one, and then the entry gets no icon and no click
                // handler.
                outlookItem = OutlookItemFromIndex(i);
                if (outlookItem != null)
                {
                    // The icon is wrapped in a padded border whose background shows
                    // SelectedBackground while the item's container is visible, marking visible
                    // items in the menu.
                    Border border = new Border();
                    border.Padding = new Thickness(2);
                    border.Margin = new Thickness(1);

                    if (outlookItem.Visibility == Visibility.Visible)
                    {
                        border.SetBinding(Border.BackgroundProperty, new Binding().From(this, x => x.SelectedBackground));
                    }
                    border.Child = content;
                    item.Icon = border;

                    // Clicking an entry toggles the container between Visible and Collapsed and
                    // updates the highlight to match. The handler captures this iteration's
                    // container and border, so each entry affects only its own item.
                    item.Click += (s, e) =>
                    {
                        if (outlookItem != null)
                        {
                            outlookItem.Visibility = outlookItem.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
                            if (outlookItem.Visibility == Visibility.Visible)
                            {
                                border.SetBinding(Border.BackgroundProperty, new Binding().From(this, x => x.SelectedBackground));
                            }
                            else
                            {
                                border.ClearValue(Border.BackgroundProperty);
                            }
                        }
                    };
                }

                _elementMenu.Items.Add(item);
                
            }

            
        }

        // Function to get the DefaultDataTemplate Based on the given DisplayMemberPath
        private DataTemplate GetDefaultDataTemplate()
        {
            // No template is produced for a null, empty or "." path; callers then keep their
            // template null. Example: "Name" yields a template whose ContentPresenter content is
            // {Binding Name}.
            if (DisplayMemberPath == null || DisplayMemberPath == "." || DisplayMemberPath == "") return null;

            string xaml = string.Format(DefaultDataTrmplateDisplayMemberPath, "{" + "Binding " + DisplayMemberPath + "}" + "");

            // The template is parsed at run time, so a path that is not valid binding syntax
            // surfaces as a XAML load failure here.
            return PlatformIndependent.C1LoadXaml<DataTemplate>(xaml);
        }

        internal void ParentUpdate()
        {
            // Central refresh: menu, panel measure, IsSelected flags, then the header, icon and
            // content presenters, in that order. It may run before the template is applied, so
            // each part is checked for null.
            UpdateMenuItems();

            if(Panel != null)
            {
                Panel.InvalidateMeasure();
            }

            // Exactly one container, the one at SelectedIndex, ends up flagged as selected; with
            // SelectedIndex -1 all are cleared. Items without a generated container are skipped.
            for(int i = 0; i < Items.Count; i++)
            {
                C1OutlookItem item = OutlookItemFromIndex(i);
                if(item != null)
                {
                    item.IsSelected = (i == SelectedIndex);
                }
            }

            object header, content;
            DataTemplate headerTemplate, contentTemplate;
            // With no selection or a collapsed bar, the content area shows CollapsedContent and
            // CollapsedTemplate and the header is emptied.
            if(SelectedIndex == -1 || !IsExpanded)
            {
                content = CollapsedContent;
                contentTemplate = CollapsedTemplate;
                header = null;
                headerTemplate = null;
            }
            else
            {
                // A selected C1OutlookItem supplies its header and content. If the item has no
                // local ContentTemplate, the bar's ItemTemplate and ContentTemplate are used for
                // both; otherwise the item's own header and content templates are.
                C1OutlookItem outlookItem = SelectedItem as C1OutlookItem;
                if(outlookItem != null)
                {
                    header = outlookItem.Header;
                    content = outlookItem.Content;
                    if(outlookItem.ReadLocalValue(ContentControl.ContentTemplateProperty) == DependencyProperty.UnsetValue)
                    {
                        headerTemplate = ItemTemplate;
                        contentTemplate = ContentTemplate;
                    }
                    else
                    {
                        headerTemplate = outlookItem.HeaderTemplate;
                        contentTemplate = outlookItem.ContentTemplate;
                    }
                }
                else
                {
                    // A plain data item is shown as both header and content, through the bar's
                    // templates.
                    header = content = SelectedItem;
                    headerTemplate = ItemTemplate;
                    contentTemplate = ContentTemplate;
                }
            }

            // Update Header
            if(_elementHeaderPresenter != null)
            {
                _elementHeaderPresenter.Content = header;
                // With DisplayMemberPath set and no header template chosen, the generated binding
                // template renders the header.
                if(!(string.IsNullOrEmpty(DisplayMemberPath)) && headerTemplate == null)
                {
                    headerTemplate = GetDefaultDataTemplate(); 
                }

                // Update large icon
                if(_elementIconPresenter != null && SelectedIndex >= 0 && SelectedIndex < Items.Count)
                {
                    // The large icon comes from a C1OutlookItem's LargeIcon, or is the data item
                    // itself, always rendered through the bar's LargeIconTemplate. This update
                    // sits inside the header branch, so it runs only when the template has a
                    // header presenter.
                    object item = Items[SelectedIndex];
                    if(item is C1OutlookItem)
                    {
                        _elementIconPresenter.Content = ((C1OutlookItem)item).LargeIcon;
                    }
                    else
                    {
                        _elementIconPresenter.Content = item;
                    }
                    _elementIconPresenter.ContentTemplate = LargeIconTemplate;
                }

                FastUpdateTemplate(_elementHeaderPresenter, headerTemplate);
            }
            if(_elementContentPresenter != null)
            {
                // None replaces the content on every selection change. Cache keeps one presenter
                // per previously shown item and only toggles their visibility. Any other mode
                // leaves the content presenter untouched.
                switch (UnselectedContentMode)
                {
                    case UnselectedContentMode.None:
                        _elementContentPresenter.Content = content;
                        FastUpdateTemplate(_elementContentPresenter, contentTemplate);

                        break;

                    case UnselectedContentMode.Cache:

                        // The ContentGrid type marks a grid this code created; any other content
                        // in the presenter is replaced with a new grid on the first Cache-mode
                        // refresh.
                        ContentGrid grid = _elementContentPresenter.Content as ContentGrid;
                        if(grid == null)
                        {
                            grid = new ContentGrid();
                            _elementContentPresenter.Content = grid;
                        }

                        bool hasContent = false;
                        // The index advances only when a child is kept, because RemoveAt shifts
                        // the next child into the current slot. Presenters for items no longer in
                        // Items are emptied and dropped, the selected item's presenter is
                        // refreshed and shown, and the others are collapsed.
                        for(int i = 0; i < grid.Children.Count; )
                        {
                            ItemPresenter itemPresenter = (ItemPresenter)grid.Children[i];
                            if(!Items.Contains(itemPresenter.Item))
                            {
                                itemPresenter.Content = null;
                                grid.Children.RemoveAt(i);
                            }
                            else if(itemPresenter.Item == SelectedItem)
                            {
                                itemPresenter.Visibility = Visibility.Visible;
                                itemPresenter.Content = content;
                                FastUpdateTemplate(itemPresenter, contentTemplate);
                                hasContent = true;
                                ++i;
                            }
                            else
                            {
                                itemPresenter.Visibility = Visibility.Collapsed;
                                ++i;
                            }
                        }

                        // The first time an item is shown in Cache mode it gets a new presenter,
                        // which later refreshes keep alive while it is collapsed.
                        if(!hasContent && SelectedItem != null)
                        {
                            ItemPresenter presenter = new ItemPresenter();
                            presenter.Item = SelectedItem;
                            presenter.Content = content;
                            FastUpdateTemplate(presenter, contentTemplate);
                            grid.Children.Add(presenter);
                        }

                        break;
                    default:
                        break;
                }
                
            }
        }

        /// <summary>
        /// Writes the template only when it differs from the presenter's current one, so a repeated
        /// refresh with the same template leaves the presenter's template alone.
        /// </summary>
        internal static void FastUpdateTemplate(ContentPresenter presenter, DataTemplate contentTemplate)
        {
            if(presenter.ContentTemplate != contentTemplate)
                presenter.ContentTemplate = contentTemplate;
        }

        #endregion Helpers

        #region Internal Classes

        /// <summary>
        /// Marker type that lets Cache mode recognize its own grid in the content presenter.
        /// </summary>
        class ContentGrid : Grid
        { }

        /// <summary>
        /// Content presenter that remembers which data item it shows, so Cache mode can match it
        /// with SelectedItem and with Items.
        /// </summary>
        class ItemPresenter : ContentPresenter
        {
            public object Item;
        }

        /// <summary>
        /// Raises the overflow boundary by one item, so one more item is shown at full size, up to
        /// Items.Count.
        /// </summary>
        class ShowMoreButtons : ICommand
        {
            public C1OutlookBar OutlookBar;
            public bool CanExecute(object parameter)
            {
                // Enabled while some item is still beyond the boundary. Example: 7 items with
                // FirstOverflowIndex 5 give true; Execute makes it 6, then 7, where CanExecute
                // turns false.
                return OutlookBar.FirstOverflowIndex < OutlookBar.Items.Count;
            }
            public void OnCanExecuteChanged()
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
            /// <summary>
            /// Initialized with an empty handler so OnCanExecuteChanged can raise the event without
            /// a null check.
            /// </summary>
            public event EventHandler CanExecuteChanged = (s, e) => { };
            public void Execute(object parameter)
            {
                OutlookBar.FirstOverflowIndex = Math.Min(OutlookBar.FirstOverflowIndex + 1, OutlookBar.Items.Count);
            }
        }

        /// <summary>
        /// Lowers the overflow boundary by one item, so one fewer item is shown at full size, never
        /// below 0.
        /// </summary>
        class ShowFewerButtons : ICommand
        {
            public C1OutlookBar OutlookBar;
            public bool CanExecute(object parameter)
            {
                return 0 < OutlookBar.FirstOverflowIndex;
            }
            public void OnCanExecuteChanged()
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
            public event EventHandler CanExecuteChanged = (s, e) => { };
            public void Execute(object parameter)
            {
                // Clamped at 0, so executing when CanExecute is false leaves the value at 0; each
                // change goes through the property callback, which re-raises CanExecuteChanged on
                // both commands.
                OutlookBar.FirstOverflowIndex = Math.Max(0, OutlookBar.FirstOverflowIndex - 1);
            }
        }

        #endregion Internal Classes

        /// <summary>
        /// Maps Dock to the "Left"/"Right" states of the DockStates group; any other Dock value
        /// leaves the current state unchanged.
        /// </summary>
        protected void ChangeVisualStateDock(bool useTransitions)
        {
			
            if (this.Dock == C1HorizontalDock.Right)
            {
                VisualStateHelper.GoToState(this, "Right", useTransitions);
            }
            if (this.Dock == C1HorizontalDock.Left)
            {
                VisualStateHelper.GoToState(this, "Left", useTransitions);
            }
        }
        /// <summary>
        /// Maps IsExpanded to the "Expanded"/"Collapsed" states; exactly one of the two calls runs.
        /// </summary>
        protected void ChangeVisualStateExpansion(bool useTransitions)
        {
            if (!this.IsExpanded)
            {
                VisualStateHelper.GoToState(this, "Collapsed", useTransitions);
            }
            if (this.IsExpanded)
            {
                VisualStateHelper.GoToState(this, "Expanded", useTransitions);
            }
        }

		#region Public Properties

		/// <summary>
		/// Gets or sets the property of the Dock.
		/// </summary>
		public C1HorizontalDock Dock
		{
			get { return (C1HorizontalDock)GetValue(DockProperty); }
			set { SetValue(DockProperty, value); }
		}

		/// <summary>
		/// Identifies the Dock dependency property.
		/// </summary>
		public static readonly DependencyProperty DockProperty =
			DependencyProperty.Register("Dock", typeof(C1HorizontalDock), typeof(C1OutlookBar),  new PropertyMetadata(OnDockPropertyChanged));

		/// <summary>
		/// Only the visual state changes with Dock; the resizer's width formula reads Dock anew
		/// during each drag.
		/// </summary>
		private static void OnDockPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1OutlookBar source = d as C1OutlookBar;
			source.ChangeVisualStateDock(true);
		}

		/// <summary>
		/// Gets or sets the unselected content mode of C1OutlookBar.
		/// </summary>
		public UnselectedContentMode UnselectedContentMode
		{
			// Read on every ParentUpdate; changing it has no callback, so the new mode takes
			// effect at the next refresh.
			get { return (UnselectedContentMode)GetValue(UnselectedContentModeProperty); }
			set { SetValue(UnselectedContentModeProperty, value); }
		}

		/// <summary>
		/// Identifies the UnselectedContentMode dependency property.
		/// </summary>
		public static readonly DependencyProperty UnselectedContentModeProperty =
			DependencyProperty.Register("UnselectedContentMode", typeof(UnselectedContentMode), typeof(C1OutlookBar),  null);

		/// <summary>
		/// Gets or sets the property of the SelectedIndex.
		/// </summary>
		public int SelectedIndex
		{
			// Defaults to -1, no selection; OnSelectedIndexChanged normalizes every value written
			// here.
			get { return (int)GetValue(SelectedIndexProperty); }
			set { SetValue(SelectedIndexProperty, value); }
		}

		/// <summary>
		/// Identifies the SelectedIndex dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectedIndexProperty =
			DependencyProperty.Register("SelectedIndex", typeof(int), typeof(C1OutlookBar),
			  new PropertyMetadata(-1, OnSelectedIndexPropertyChanged));

		/// <summary>
		/// Occurs when the SelectedIndex property value changes.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<int>> SelectedIndexChanged;

		/// <summary>
		/// The instance handler runs before the event is raised, so subscribers see an index that
		/// has already been normalized. Nested corrections raise their own events, so one set can
		/// raise more than one event.
		/// </summary>
		private static void OnSelectedIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1OutlookBar source = d as C1OutlookBar;
			int oldValue = (int)e.OldValue;
			source.OnSelectedIndexChanged(oldValue);

			if(source.SelectedIndexChanged != null && source._throwSelectedIndexChanged)
			{
				source.SelectedIndexChanged(source,
				  new PropertyChangedEventArgs<int>
				  {
					  OldValue = (int)e.OldValue,
					  NewValue = (int)e.NewValue
				  });
			}
		}
        /// <summary>
        /// SelectedIndexChanged is raised only while this flag is true; it starts true.
        /// </summary>
        private bool _throwSelectedIndexChanged = true;

		/// <summary>
		/// Gets or sets the property of the SelectedItem.
		/// </summary>
		public object SelectedItem
		{
			get { return GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}

		/// <summary>
		/// Identifies the SelectedItem dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectedItemProperty =
			DependencyProperty.Register("SelectedItem", typeof(object), typeof(C1OutlookBar),  
			  new PropertyMetadata(OnSelectedItemPropertyChanged));

		/// <summary>
		/// Occurs when the SelectedItem property value changes.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<object>> SelectedItemChanged;

		/// <summary>
		/// As with SelectedIndex, FixSelectedIndex and ParentUpdate run before subscribers are
		/// notified.
		/// </summary>
		private static void OnSelectedItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1OutlookBar source = d as C1OutlookBar;
			object oldValue = e.OldValue;
			source.OnSelectedItemChanged(oldValue);

			if(source.SelectedItemChanged != null && source._throwSelectedItemChanged)
			{
				source.SelectedItemChanged(source,
				  new PropertyChangedEventArgs<object>
				  {
					  OldValue = e.OldValue,
					  NewValue = e.NewValue
				  });
			}
		}
        /// <summary>
        /// SelectedItemChanged is raised only while this flag is true; it starts true.
        /// </summary>
        private bool _throwSelectedItemChanged = true;

		/// <summary>
		/// Gets or sets the property of the IsExpanded.
		/// </summary>
		public bool IsExpanded
		{
			// Starts false, so the bar begins collapsed until this is set, the expand button is
			// clicked or the resizer is dragged past MinWidth.
			get { return (bool)GetValue(IsExpandedProperty); }
			set { SetValue(IsExpandedProperty, value); }
		}

		/// <summary>
		/// Identifies the IsExpanded dependency property.
		/// </summary>
		public static readonly DependencyProperty IsExpandedProperty =
			DependencyProperty.Register("IsExpanded", typeof(bool), typeof(C1OutlookBar),  new PropertyMetadata(OnIsExpandedPropertyChanged));


		private static void OnIsExpandedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1OutlookBar source = d as C1OutlookBar;
			bool oldValue = (bool)e.OldValue;
			source.OnIsExpandedChanged(oldValue);

			// Transitions play on property changes, while Loaded and OnApplyTemplate set the
			// states without transitions.
			source.ChangeVisualStateExpansion(true);
		}

		/// <summary>
		/// Gets or sets the property of the CollapsedContent.
		/// </summary>
		public object CollapsedContent
		{
			get { return GetValue(CollapsedContentProperty); }
			set { SetValue(CollapsedContentProperty, value); }
		}

		/// <summary>
		/// Identifies the CollapsedContent dependency property.
		/// </summary>
		public static readonly DependencyProperty CollapsedContentProperty =
			DependencyProperty.Register("CollapsedContent", typeof(object), typeof(C1OutlookBar),  new PropertyMetadata(OnCollapsedContentPropertyChanged));


		private static void OnCollapsedContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1OutlookBar source = d as C1OutlookBar;
			object oldValue = e.OldValue;
			source.OnCollapsedContentChanged(oldValue);
		}

		/// <summary>
		/// Gets or sets the property of the CollapsedTemplate.
		/// </summary>
		public DataTemplate CollapsedTemplate
		{
			get { return (DataTemplate)GetValue(CollapsedTemplateProperty); }
			set { SetValue(CollapsedTemplateProperty, value); }
		}

		/// <summary>
		/// Identifies the CollapsedTemplate dependency property.
		/// </summary>
		public static readonly DependencyProperty CollapsedTemplateProperty =
			DependencyProperty.Register("CollapsedTemplate", typeof(DataTemplate), typeof(C1OutlookBar),  new PropertyMetadata(OnCollapsedTemplatePropertyChanged));


		private static void OnCollapsedTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1OutlookBar source = d as C1OutlookBar;
			DataTemplate oldValue = (DataTemplate)e.OldValue;
            source.OnCollapsedTemplateChanged(oldValue);
		}

		/// <summary>
		/// Gets or sets the property of the ContentTemplate.
		/// </summary>
		public DataTemplate ContentTemplate
		{
			get { return (DataTemplate)GetValue(ContentTemplateProperty); }
			set { SetValue(ContentTemplateProperty, value); }
		}

		/// <summary>
		/// Identifies the ContentTemplate dependency property.
		/// </summary>
		public static readonly DependencyProperty ContentTemplateProperty =
			DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(C1OutlookBar),  new PropertyMetadata(OnContentTemplatePropertyChanged));


		private static void OnContentTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1OutlookBar source = d as C1OutlookBar;
			DataTemplate oldValue = (DataTemplate)e.OldValue;
            source.OnContentTemplateChanged(oldValue);
		}

		/// <summary>
		/// Gets or sets the property of the SmallIconTemplate.
		/// </summary>
		public DataTemplate SmallIconTemplate
		{
			get { return (DataTemplate)GetValue(SmallIconTemplateProperty); }
			set { SetValue(SmallIconTemplateProperty, value); }
		}

		/// <summary>
		/// Identifies the SmallIconTemplate dependency property.
		/// </summary>
		public static readonly DependencyProperty SmallIconTemplateProperty =
			DependencyProperty.Register("SmallIconTemplate", typeof(DataTemplate), typeof(C1OutlookBar),  new PropertyMetadata(OnSmallIconTemplatePropertyChanged));


		private static void OnSmallIconTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1OutlookBar source = d as C1OutlookBar;
			DataTemplate oldValue = (DataTemplate)e.OldValue;
            source.OnSmallIconTemplateChanged(oldValue);
		}

		/// <summary>
		/// Gets or sets the property of the FirstOverflowIndex.
		/// </summary>
		public int FirstOverflowIndex
		{
			// Defaults to 5, so without changes up to the first five items are shown above the
			// overflow boundary.
			get { return (int)GetValue(FirstOverflowIndexProperty); }
			set { SetValue(FirstOverflowIndexProperty, value); }
		}

		/// <summary>
		/// Identifies the FirstOverflowIndex dependency property.
		/// </summary>
		public static readonly DependencyProperty FirstOverflowIndexProperty =
			DependencyProperty.Register("FirstOverflowIndex", typeof(int), typeof(C1OutlookBar),  new PropertyMetadata(5, OnFirstOverflowIndexPropertyChanged));


		private static void OnFirstOverflowIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1OutlookBar source = d as C1OutlookBar;
			int oldValue = (int)e.OldValue;
            source.OnFirstOverflowIndexChanged(oldValue);
		}

		/// <summary>
		/// Gets or sets the property of the LargeIconTemplate.
		/// </summary>
		public DataTemplate LargeIconTemplate
		{
			// Read by ParentUpdate and copied to generated containers in
			// PrepareContainerForItemOverride. It has no change callback, so containers that
			// already exist keep the old template.
			get { return (DataTemplate)GetValue(LargeIconTemplateProperty); }
			set { SetValue(LargeIconTemplateProperty, value); }
		}

		/// <summary>
		/// Identifies the LargeIconTemplate dependency property.
		/// </summary>
		public static readonly DependencyProperty LargeIconTemplateProperty =
			DependencyProperty.Register("LargeIconTemplate", typeof(DataTemplate), typeof(C1OutlookBar),  null);

		/// <summary>
		/// Gets or sets the property of the ItemBackground.
		/// </summary>
		public Brush ItemBackground
		{
			get { return (Brush)GetValue(ItemBackgroundProperty); }
			set { SetValue(ItemBackgroundProperty, value); }
		}

		/// <summary>
		/// Identifies the ItemBackground dependency property.
		/// </summary>
		public static readonly DependencyProperty ItemBackgroundProperty =
			DependencyProperty.Register("ItemBackground", typeof(Brush), typeof(C1OutlookBar),  null);

		/// <summary>
		/// Gets or sets the property of the ItemForeground.
		/// </summary>
		public Brush ItemForeground
		{
			get { return (Brush)GetValue(ItemForegroundProperty); }
			set { SetValue(ItemForegroundProperty, value); }
		}

		/// <summary>
		/// Identifies the ItemForeground dependency property.
		/// </summary>
		public static readonly DependencyProperty ItemForegroundProperty =
			DependencyProperty.Register("ItemForeground", typeof(Brush), typeof(C1OutlookBar),  null);

		/// <summary>
		/// Gets or sets the property of the ExpandedWidth.
		/// </summary>
		public double ExpandedWidth
		{
			// Defaults to 400; negative values are corrected to 0, and MeasureOverride caps the
			// value at MaxWidth when measuring.
			get { return (double)GetValue(ExpandedWidthProperty); }
			set { SetValue(ExpandedWidthProperty, value); }
		}

		/// <summary>
		/// Identifies the ExpandedWidth dependency property.
		/// </summary>
		public static readonly DependencyProperty ExpandedWidthProperty =
			DependencyProperty.Register("ExpandedWidth", typeof(double), typeof(C1OutlookBar),  new PropertyMetadata(400.0, OnExpandedWidthPropertyChanged));


		private static void OnExpandedWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1OutlookBar source = d as C1OutlookBar;
			double oldValue = (double)e.OldValue;
            source.OnExpandedWidthChanged(oldValue);
		}

		/// <summary>
		/// Gets or sets the property of the ShowMoreButtonsCommand.
		/// </summary>
		public ICommand ShowMoreButtonsCommand
		{
			// The private setter means only SetCustomDefaultValues assigns these commands;
			// templates bind to them.
			get { return (ICommand)GetValue(ShowMoreButtonsCommandProperty); }
			private set { SetValue(ShowMoreButtonsCommandProperty, value); }
		}

		/// <summary>
		/// Identifies the ShowMoreButtonsCommand dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowMoreButtonsCommandProperty =
			DependencyProperty.Register("ShowMoreButtonsCommand", typeof(ICommand), typeof(C1OutlookBar),  null);

		/// <summary>
		/// Gets or sets the property of the ShowFewerButtonsCommand.
		/// </summary>
		public ICommand ShowFewerButtonsCommand
		{
			get { return (ICommand)GetValue(ShowFewerButtonsCommandProperty); }
			private set { SetValue(ShowFewerButtonsCommandProperty, value); }
		}

		/// <summary>
		/// Identifies the ShowFewerButtonsCommand dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowFewerButtonsCommandProperty =
			DependencyProperty.Register("ShowFewerButtonsCommand", typeof(ICommand), typeof(C1OutlookBar),  null);

		/// <summary>
		/// Gets or sets the property of the MouseOverBrush.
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
			DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1OutlookBar),  null);

		/// <summary>
		/// Gets or sets the property of the SelectedBackground.
		/// </summary>
		public Brush SelectedBackground
		{
			get { return (Brush)GetValue(SelectedBackgroundProperty); }
			set { SetValue(SelectedBackgroundProperty, value); }
		}

		/// <summary>
		/// Identifies the SelectedBackground dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectedBackgroundProperty =
			DependencyProperty.Register("SelectedBackground", typeof(Brush), typeof(C1OutlookBar),  null);

		#endregion Public Properties

		/// <summary>
		/// Initializes a new instance of the <see cref="C1OutlookBar"/> class.
		/// </summary>
		public C1OutlookBar()
		{
            // define default style
            DefaultStyleKey = typeof(C1OutlookBar);

            // Visual states are set again on Loaded without transitions, so the first display
            // shows the current Dock and expansion without animation.
            Loaded += (s, e) =>
            {
                ChangeVisualStateDock(false);
                ChangeVisualStateExpansion(false);
            };

            // Set Custom default Values
            SetCustomDefaultValues();
		}

		/// <summary>
		/// When overridden in a derived class, is invoked when the application code or internal processes (such as a
		/// rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate()"/>. In simplest terms, this means the method
		/// is called just before a UI element displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			// Must run before the part fields are overwritten, since it clears content through the
			// old parts.
			OnBeforeApplyTemplate();

			// GetTemplateChild appends a message here for any problem found by
			// VerifyTemplateChild; every part is requested with required set to false.
			string errorMessages = string.Empty;
			base.OnApplyTemplate();

			#region Parts

			// Each part, when present, gets its initializer, which attaches the drag, tap and
			// click handlers to that element.
			_elementExpandButton = GetTemplateChild<Button>(ExpandButtonElementName, false, ref errorMessages);
			if(_elementExpandButton != null)
			{
				InitializeExpandButtonPart();
			}
            _elementHeaderPresenter = GetTemplateChild<ContentPresenter>(HeaderPresenterElementName, false, ref errorMessages);
            if(_elementHeaderPresenter != null)
            {
                InitializeHeaderPresenterPart();
            }
            _elementContentPresenter = GetTemplateChild<ContentPresenter>(ContentPresenterElementName, false, ref errorMessages);
            if(_elementContentPresenter != null)
            {
                InitializeContentPresenterPart();
            }
            _elementContentSplitter = GetTemplateChild<FrameworkElement>(ContentSplitterElementName, false, ref errorMessages);
            if(_elementContentSplitter != null)
            {
                InitializeContentSplitterPart();
            }
            _elementOverflowBackground = GetTemplateChild<FrameworkElement>(OverflowBackgroundElementName, false, ref errorMessages);
            if(_elementOverflowBackground != null)
            {
                InitializeOverflowBackgroundPart();
            }
			_elementHorizontalResizer = GetTemplateChild<FrameworkElement>(HorizontalResizerElementName, false, ref errorMessages);
			if (_elementHorizontalResizer != null)
			{
				InitializeHorizontalResizerPart();
			}
            _elementDropButton = GetTemplateChild<FrameworkElement>(DropButtonElementName, false, ref errorMessages);
            if(_elementDropButton != null)
            {
                InitializeDropButtonPart();
            }
            _elementMenu = GetTemplateChild<C1HierarchicalPresenter>(MenuElementName, false, ref errorMessages);
            if(_elementMenu != null)
            {
                InitializeMenuPart();
            }
            _elementIconPresenter = GetTemplateChild<ContentPresenter>(IconPresenterElementName, false, ref errorMessages);
            if(_elementIconPresenter != null)
            {
                InitializeIconPresenterPart();
            }
			#endregion Parts

			#region Verify Error Messages

			// Collected errors throw, except when no template is set or in design mode, where the
			// method returns before the visual states and ParentUpdate.
			if (!string.IsNullOrEmpty(errorMessages))
			{
				// don't even try to author the parts/states for a designtime error
				if (Template == null)
					return;

				if (PlatformIndependent.IsInDesignMode(this))
					return;

				throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1OutlookBar.\nDetails: {0}", errorMessages));
			}
			#endregion Verify Error Messages

            
			// States are applied without transitions because the template has just been created.
			ChangeVisualStateDock(false);
			ChangeVisualStateExpansion(false);

			// Runs last so that the presenters and menu are filled only after all parts are known.
			OnAfterApplyTemplate();
		}
        // Verify TemplatePart for OnApplyTemplate
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            // Hides the base GetTemplateChild to check the found element's type; an element of the
            // wrong type comes back as null.
            DependencyObject child = base.GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);
            return child as T;
        }
        // Verify TemplateResource for OnApplyTemplate
        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            // Looks the name up in the given root element's resources and checks its type; a
            // missing or mismatched resource comes back as null.
            var resource = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
            return resource as T;
        }
        // Verify Storyboard Resource for OnApplyTemplate
        private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            // Storyboard-typed shortcut for the resource lookup.
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }
    
    }
}

/*
 * Hosts the items panel for a GroupedListBox, or for one group inside it, and keeps that panel's
 * children in step with an ItemContainerGenerator. When the template is applied, it finds its
 * owner and generator, either through an enclosing GroupItem or through the nearest
 * GroupedListBox. It then loads a panel from the group style's panel template or from the owner's
 * PanelTemplate and places it inside the Border that is its first visual child. After that,
 * generator ItemsChanged notifications add, remove, replace or regenerate containers in the panel.
 * The fields _generator, _owner, _panel and _root form the shared state, and UseGenerator and
 * ClearPanel are the only paths that tear it down.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Media;

namespace FennoRa.Schedule
{
    public class C1ItemsPresenter : Control, IItemsChangedListener
    {
        /// <summary>
        /// Starting with the default group panel template means a template exists even if no owner
        /// or group style supplies one. The Unloaded handler drops the generator and panel only
        /// when IsInVisualTree and IsInAlivePage both report false, so a temporary unload keeps the
        /// generated containers.
        /// </summary>
        public C1ItemsPresenter()
        {
            _panelTemplate = GroupStyle.DefaultGroupPanel;
            DefaultStyleKey = typeof(C1ItemsPresenter);
            this.Unloaded += (s, e) =>
            {
                if (!this.IsInVisualTree() && !this.IsInAlivePage())
                {
                    UseGenerator(null);
                    ClearPanel();
                }
            };
        }

        #region Public
        /// <summary>
        /// The generator currently connected; it changes only through UseGenerator.
        /// </summary>
        internal ItemContainerGenerator Generator
        {
            get
            {
                return _generator;
            }
        }

        internal GroupedListBox Owner
        {
            get
            {
                return _owner;
            }
        }
        
        /// <summary>
        /// Goes from the group item to its visual parent, which is the panel hosting it, and then
        /// upward to the nearest presenter. For nested groups this yields the parent-level
        /// presenter. Returns null for a null group item or a parent that is not a UIElement.
        /// </summary>
        internal static C1ItemsPresenter FromGroupItem(GroupItem groupItem)
        {
            if (groupItem == null)
                return null;

            UIElement panel = VisualTreeHelper.GetParent(groupItem) as UIElement;
            
            if(panel == null)
                return null;
            
            return panel.GetParentOfType(typeof(C1ItemsPresenter)) as C1ItemsPresenter;
        }

        internal static C1ItemsPresenter FromPanel(Panel panel)
        {
            if (panel == null)
                return null;

            return panel.GetParentOfType(typeof(C1ItemsPresenter)) as C1ItemsPresenter;
        }
        #endregion

        #region Protected

        #region public methods
        /// <summary>
        /// Attaching after the base call means the templated Border is already the first visual
        /// child, which OnTemplateChanged requires.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            AttachToOwner();
        }
        #endregion public methods

        /// <summary>
        /// The root Border always gets the whole arrange rectangle, and the full arrangeSize is
        /// reported back whether or not a root exists.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            if (_root != null)
                _root.Arrange(new Rect(new Point(0, 0), arrangeSize));

            return arrangeSize;
        }

        /// <summary>
        /// Without a root Border the presenter asks for zero size; otherwise it reports the root's
        /// desired size under the same constraint.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            if(_root != null)
            {
                _root.Measure(constraint);
                return _root.DesiredSize;
            }
            return new Size();
        }
        #endregion Protected

        #region Privavte methods
        /// <summary>
        /// There are two cases. Inside a GroupItem, the owner is inherited from the parent-level
        /// presenter and the generator is the group item's own sub-generator. At top level, the
        /// owner is the nearest GroupedListBox and the generator is its ItemContainerGenerator.
        /// </summary>
        private void AttachToOwner()
        {
            ItemContainerGenerator generator = null;
            GroupedListBox owner = null;

            GroupItem groupItem = this.GetParentOfType(typeof(GroupItem)) as GroupItem;

            if (groupItem != null)
            {
                C1ItemsPresenter parentPresenter = FromGroupItem(groupItem);
                if (parentPresenter != null)
                    owner = parentPresenter.Owner;
                generator = groupItem.Generator;
            }
            else
            {
                owner = this.GetParentOfType(typeof(GroupedListBox)) as GroupedListBox;

                if (owner != null)
                    generator = owner.ItemContainerGenerator;
            }

            _owner = owner;

            // Switching the generator before reading its GroupStyle makes sure the listener and
            // the style come from the same generator.
            UseGenerator(generator);

            GroupStyle groupStyle = null;

            if (generator != null)
                groupStyle = generator.GroupStyle;

            // The group style's panel takes precedence over the owner's PanelTemplate; if neither
            // exists, the previous template is kept, which at first is the default group panel.
            if (groupStyle != null)
            {
                _panelTemplate = groupStyle.Panel;
            }
            else if (owner != null)
            {
                _panelTemplate = owner.PanelTemplate;
            }

            OnTemplateChanged();
        }

        /// <summary>
        /// Clearing _root first means that any early return leaves measure and arrange treating the
        /// presenter as empty.
        /// </summary>
        private void OnTemplateChanged()
        {
            _root = null;

            if (_panelTemplate == null)
            {
                return;
            }

            // The old panel is emptied and loses its IsItemsHost flag before the new content is
            // loaded, so containers are never left in a discarded panel.
            if (_panel != null)
                ClearPanel();

            _panel = _panelTemplate.LoadContent() as Panel;
            if (_panel != null && VisualTreeHelper.GetChildrenCount(this) > 0)
            {
                // The panel is shown only if the first visual child is a Border; any other child
                // leaves _root null, and the loaded panel is not displayed.
                _root = VisualTreeHelper.GetChild(this, 0) as Border;

                if (_root == null)
                {
                    return;
                }

                _root.Child = _panel;

                // Marks the loaded panel as the items host through the attached property declared
                // at the end of this class.
                _panel.SetValue(C1ItemsPresenter.IsItemsHostProperty, true);

                // if generation has already occurred, and the panel is new,
                // then the items have been removed from the old panel without
                // telling the generator that they're gone. Take care of that
                // now, or else we'll get child elements in the new panel
                // without the generator having been told about them.
                if (_panel.Children.Count == 0)
                {
                    reGenerateChildren(_panel);
                }
            }
        }

        /// <summary>
        /// Does nothing when the same generator is passed again. Otherwise it disconnects the old
        /// listener and releases the old generator before subscribing to the new one. Passing null
        /// detaches completely, which is how unloading and owner disposal tear down.
        /// </summary>
        private void UseGenerator(ItemContainerGenerator generator)
        {

            if (generator != _generator)
            {
                if (_generator != null)
                {
                    _itemsChangedListener.Disconnect();
                    _itemsChangedListener = null;
                    _generator.Release();
                }

                _generator = generator;

                if (_generator != null)
                {
                    // Uses WeakItemsChangedListener, with this presenter as the listener, to
                    // subscribe to the generator's item changes.
                    _itemsChangedListener = WeakItemsChangedListener.CreateIfNecessary(generator, this);
                }
            }
        }
        #endregion

        #region IItemsChangedListener Members        
        /// <summary>
        /// If the owner is gone or disposed, the presenter detaches and drops the owner, so later
        /// notifications have nothing to act on. Otherwise each collection action is mapped to a
        /// panel edit. Move has no case, so the children stay as they are, but measure is still
        /// invalidated and the owner is marked loaded.
        /// </summary>
        void IItemsChangedListener.OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            if (_owner == null || _owner.IsDisposed)
            {
                UseGenerator(null);
                ClearPanel();
                _owner = null;
                return;
            }

            if (_panel == null)
                return;

            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    addChildren(_panel, args.Position, args.ItemCount);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    // Remove uses ItemUICount rather than ItemCount because only items that had
                    // realized containers have children in the panel.
                    removeChildren(_panel, args.Position, args.ItemUICount);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    replaceChildren(_panel, args.Position, args.ItemCount);
                    break;

                case NotifyCollectionChangedAction.Reset:
                    reGenerateChildren(_panel);
                    break;
            }
            _panel.InvalidateMeasure();
            _owner.IsLoaded = true;
        }
        #endregion
       
        // manipulate the panel's collection of children to reflect additions to
        // the items collection, starting at the given position.
        private void addChildren(Panel panel, GeneratorPosition pos, int itemCount)
        {
            // New containers go right after the child at pos.Index. For example, with pos.Index 2
            // and itemCount 2, they are inserted at panel indices 3 and 4. Each container is
            // prepared after it has joined the panel.
            using (_generator.StartAt(pos, GeneratorDirection.Forward))
            {
                UIElementCollection panelChildren = panel.Children;

                for (int i = 0; i < itemCount; ++i)
                {
                    UIElement child = _generator.GenerateNext() as UIElement;
                    if (child != null)
                    {
                        panelChildren.Insert(pos.Index + 1 + i, child);
                        _generator.PrepareItemContainer(child);
                    }
                }
            }
        }

        // manipulate the panel's collection of children to reflect replacement of
        // items in the items collection.  Use a clear and re-generate because we don't
        // know if the generator reused or removed the old containers.
        private void reGenerateChildren(Panel panel)
        {
            // Without a generator there is nothing to generate from, so the panel is left
            // untouched.
            if (_generator == null)
                return;

            UIElementCollection panelChildren = panel.Children;

            // clean the panel in case we are replacing the children.
            if (panelChildren != null && panelChildren.Count > 0)
            {
                // The generator's record is cleared together with the panel so that both agree
                // there are no containers before generation starts again.
                _generator.RemoveAll();
                panelChildren.Clear();
            }

            UIElement child;
            // Position (-1, 0) moving forward starts before the first item, so every item is
            // generated in order and appended.
            using (_generator.StartAt(new GeneratorPosition(-1, 0), GeneratorDirection.Forward))
            {
                // Generation stops at the first result that is null or not a UIElement.
                while ((child = _generator.GenerateNext() as UIElement) != null)
                {
                    panelChildren.Add(child);
                    _generator.PrepareItemContainer(child);
                }
            }
        }


        // manipulate the panel's collection of children to reflect removal
        // from the items collection, starting at the given position.
        private void removeChildren(Panel panel, GeneratorPosition pos, int containerCount)
        {
            // Removing at the same index repeatedly works because later children shift down. For
            // example, with pos.Index 3 and a count of 2, the children originally at 3 and 4 are
            // removed.
            UIElementCollection panelChildren = panel.Children;
            for (; containerCount > 0; --containerCount)
            {
                panelChildren.RemoveAt(pos.Index);
            }
        }

        // manipulate the panel's collection of children to reflect replacement of
        // items in the items collection, starting at the given position.
        private void replaceChildren(Panel panel, GeneratorPosition pos, int itemCount)
        {
            // Containers are written over the children at pos.Index onward instead of inserted.
            // For example, with pos.Index 1 and itemCount 2, children 1 and 2 are swapped for new
            // containers.
            using (_generator.StartAt(pos, GeneratorDirection.Forward))
            {
                UIElementCollection panelChildren = panel.Children;

                for (int i = 0; i < itemCount; i++)
                {
                    UIElement child = _generator.GenerateNext() as UIElement;
                    if (child != null)
                    {
                        // Replaced containers overwrite the existing children from the replaced
                        // container's own index, keeping the child count unchanged.
                        panelChildren[pos.Index + i] = child;
                        _generator.PrepareItemContainer(child);
                    }
                }
            }
        }

        // clear the collection of children from the panel.
        private void ClearPanel()
        {
            // Removes the children and the IsItemsHost flag, then forgets the panel, so
            // OnTemplateChanged loads a fresh one next time.
            if (_panel != null)
            {
                _panel.Children.Clear();

                _panel.ClearValue(C1ItemsPresenter.IsItemsHostProperty);
                _panel = null;
            }
        }

        private void OnUnloaded(object s, RoutedEventArgs e)
        {
            if (!this.IsInVisualTree() && !this.IsInAlivePage())
            {
                UseGenerator(null);
                ClearPanel();
            }
        }

        #region Fields    
        /// <summary>
        /// Attached boolean, false by default; it is set to true only on the panel that
        /// OnTemplateChanged installs.
        /// </summary>
        internal static readonly DependencyProperty IsItemsHostProperty = DependencyProperty.RegisterAttached
            ("IsItemsHost",  typeof(bool), typeof(C1ItemsPresenter), new PropertyMetadata(false));

        private ItemContainerGenerator _generator;
        private GroupedListBox _owner;
        private DataTemplate _panelTemplate;
        private Panel _panel;
        /// <summary>
        /// Held so that UseGenerator can disconnect it when the generator changes.
        /// </summary>
        private WeakItemsChangedListener _itemsChangedListener;
        /// <summary>
        /// The Border taken from the first visual child; it hosts the panel and is the only element
        /// this presenter measures and arranges.
        /// </summary>
        private Border _root;
        #endregion Fields
    }
}

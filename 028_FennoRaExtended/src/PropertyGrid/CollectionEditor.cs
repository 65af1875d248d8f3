/*
 * Edits properties whose type implements IList by placing a CollectionEditorControl inside the
 * pop-up window that AdvancedEditor opens from its button. The constructor copies the editor and
 * attribute lists from the parent grid, binds the inner control's style and add/remove/sort
 * settings to this editor's properties, and subscribes to the inner control's change events.
 * Attach must run before any change event, because it sets the property group whose MemberName
 * names every event raised. Inner ValueChanging and ValueChanged are re-raised through this
 * editor's own events, and a Cancel set by a listener is copied back to the inner control's
 * arguments.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using FennoRa.Resources;

namespace FennoRa.Extended.PropertyGrid
{
    public class CollectionEditor : AdvancedEditor, ITypeEditorControl
    {
        #region Style
        public Style EditorStyle
        {
            get { return (Style)GetValue(EditorStyleProperty); }
            set { SetValue(EditorStyleProperty, value); }
        }
        public static readonly DependencyProperty EditorStyleProperty =
            DependencyProperty.Register("EditorStyle", typeof(Style), typeof(CollectionEditor), null);

        public Style SelectorStyle
        {
            get { return (Style)GetValue(SelectorStyleProperty); }
            set { SetValue(SelectorStyleProperty, value); }
        }
        public static readonly DependencyProperty SelectorStyleProperty =
            DependencyProperty.Register("SelectorStyle", typeof(Style), typeof(CollectionEditor), null);
        #endregion

        #region "Can Add, Remove, Sort"

        public bool CanUserAddItems
        {
            get { return (bool)GetValue(CanUserAddItemsProperty); }
            set { SetValue(CanUserAddItemsProperty, value); }
        }

        public static readonly DependencyProperty CanUserAddItemsProperty =
            DependencyProperty.Register("CanUserAddItems", typeof(bool), typeof(CollectionEditor), new PropertyMetadata(true));

        public bool CanUserRemoveItems
        {
            get { return (bool)GetValue(CanUserRemoveItemsProperty); }
            set { SetValue(CanUserRemoveItemsProperty, value); }
        }

        public static readonly DependencyProperty CanUserRemoveItemsProperty =
            DependencyProperty.Register("CanUserRemoveItems", typeof(bool), typeof(CollectionEditor), new PropertyMetadata(true));

        public bool CanUserSortItems
        {
            get { return (bool)GetValue(CanUserSortItemsProperty); }
            set { SetValue(CanUserSortItemsProperty, value); }
        }
        public static readonly DependencyProperty CanUserSortItemsProperty =
            DependencyProperty.Register("CanUserSortItems", typeof(bool), typeof(CollectionEditor), new PropertyMetadata(true));

        #endregion
        #region Fields

        string _valuePropertyName = "ItemsSource";

        private PropertyChangedEventHandler _valueChanged;
        private EventHandler<PropertyCommitChangesEventsArgs> _valueChanging;

        private C1PropertyGrid _parent;
        private PropertyGroup _selectedGroup;
        #endregion

        #region Ctors (1)

        public CollectionEditor(C1PropertyGrid parent)
        {
            _parent = parent;
            CollectionEditorControl ce = new CollectionEditorControl();
            ce.AvailableEditors = _parent.AvailableEditors;
            ce.PropertyAttributes = _parent.PropertyAttributes;
            ce.MethodAttributes = _parent.MethodAttributes;
            ce.ValueChanging += new EventHandler<CommitChangesEventsArgs>(innerEditor_ValueChanging);
            ce.ValueChanged += new EventHandler(innerEditor_ValueChanged);

            // Each binding uses this editor as its source, so EditorStyle, SelectorStyle and the
            // three CanUser flags set on this editor reach the inner control without any further
            // code.
            ce.SetBinding(CollectionEditorControl.EditorStyleProperty, new Binding().From(this, x => x.EditorStyle));
            ce.SetBinding(CollectionEditorControl.SelectorStyleProperty, new Binding().From(this, x => x.SelectorStyle));
            ce.SetBinding(CollectionEditorControl.CanUserAddItemsProperty, new Binding().From(this, x => x.CanUserAddItems));
            ce.SetBinding(CollectionEditorControl.CanUserRemoveItemsProperty, new Binding().From(this, x => x.CanUserRemoveItems));
            ce.SetBinding(CollectionEditorControl.CanUserSortItemsProperty, new Binding().From(this, x => x.CanUserSortItems));

            Label = FennoRa.Resources.FennoRa_Extended.AdvancedEditor_Collection;
            Editor = ce;
        }
        #endregion Ctors

        #region ITypeEditorControl Members

        /// <summary>
        /// The new editor shares the same parent grid and takes only the three CanUser flags;
        /// EditorStyle and SelectorStyle are not copied.
        /// </summary>
        public virtual ITypeEditorControl Create()
        {
            return new CollectionEditor(_parent)
            {
                CanUserAddItems = CanUserAddItems,
                CanUserRemoveItems = CanUserRemoveItems,
                CanUserSortItems = CanUserSortItems
            };
        }

        /// <summary>
        /// Gets a value indicatin whether current editor supports a specified
        /// property.
        /// </summary>
        /// <param name="Property">Property to support.</param>
        /// <returns>True if editor supports this property, false otherwise.</returns>
        public virtual bool Supports(PropertyAttribute Property)
        {
            // Only the declared property type is checked. For example, List<int> or int[]
            // implement IList and return true, while a type that is only IEnumerable returns
            // false.
            return typeof(IList).IsAssignableFrom(Property.PropertyInfo.PropertyType);
        }

        /// <summary>
        /// Attaches an editor to the property.
        /// </summary>
        /// <param name="property">Property to edit.</param>
        public virtual void Attach(PropertyAttribute property)
        {
            // The previous group is passed in and the returned group replaces it; OnValueChanged
            // and OnValueChanging later read its MemberName.
            _selectedGroup = PropertyGroupHelper.InitGroupbyPropertyAttribute(_selectedGroup, property);
            Attach(_selectedGroup);
        }

        public void Attach(PropertyGroup group)
        {
            // Binds the inner control's ItemsSourceProperty to the group, using "ItemsSource" as
            // the value member name.
            BindingHelper.BindEditor((CollectionEditorControl)Editor, _valuePropertyName, CollectionEditorControl.ItemsSourceProperty, group, null);
            // assign window style.
            Style s = new Style();
            s.TargetType = typeof(C1Window);

            // For a group whose MemberName is "Items", the header is the localized
            // collection-editor text followed by ": Items". The text is also kept in windowHeader
            // for OnWindowCreated.
            windowHeader = string.Format("{0}: {1}", FennoRa.Resources.FennoRa_Extended.AdvancedEditor_CollectionEditor, group.MemberName);
            s.Setters.Add(new Setter(C1Window.HeaderProperty, windowHeader));
            s.Setters.Add(new Setter(C1Window.MinWidthProperty, 400d));
            WindowStyle = s;
        }

        private string windowHeader;

        public void SetDefaultValue()
        {
            (Editor as CollectionEditorControl).ItemsSource = null;
        }

        /// <summary>
        /// The base class calls this only once, when the window is first built on the first open.
        /// The header therefore comes from the latest Attach before that first open.
        /// </summary>
        protected override void OnWindowCreated(C1Window win)
        {
            base.OnWindowCreated(win);
            win.Header = windowHeader;
            win.MinWidth = 400d;
        }

        public virtual void Detach(PropertyAttribute property)
        {
            CollectionEditor inner = Editor as CollectionEditor;
            if (inner != null)
            {
                // remove changed listener
                inner.ValueChanged -= innerEditor_ValueChanged;
            }
        }

        public event PropertyChangedEventHandler ValueChanged
        {
            // Handlers are kept in a plain delegate field, so the field is null when nobody is
            // subscribed; the raise methods check for this.
            add { _valueChanged = (PropertyChangedEventHandler)Delegate.Combine(_valueChanged, value); }
            remove { _valueChanged = (PropertyChangedEventHandler)Delegate.Remove(_valueChanged, value); }
        }

        public event EventHandler<PropertyCommitChangesEventsArgs> ValueChanging {
            add { _valueChanging = (EventHandler<PropertyCommitChangesEventsArgs>)Delegate.Combine(_valueChanging, value); }
            remove { _valueChanging = (EventHandler<PropertyCommitChangesEventsArgs>)Delegate.Remove(_valueChanging, value); }
        }

        /// <summary>
        /// Requires a prior Attach, since the event argument reads _selectedGroup.MemberName.
        /// </summary>
        protected void OnValueChanged()
        {
            if (_valueChanged != null)
                _valueChanged(this, new PropertyChangedEventArgs(_selectedGroup.MemberName));
        }

        protected void OnValueChanging(CommitChangesEventsArgs args)
        {
            if (_valueChanging != null)
            {
                // The inner arguments are copied into a property-aware argument so listeners also
                // see the property name and the old and new lists.
                PropertyCommitChangesEventsArgs e = new PropertyCommitChangesEventsArgs()
                {
                    PropertyName = _selectedGroup.MemberName,
                    Cancel = args.Cancel,
                    NewList = args.NewList,
                    OldList = args.OldList
                };

                _valueChanging(this, e);
                // Copying Cancel back lets any listener veto the inner control's change. With no
                // subscribers, args.Cancel is left as it was.
                args.Cancel = e.Cancel;
            }
        }

        /// <summary>
        /// Items are reloaded before the base method builds the window, places it at this control's
        /// top-left corner, shows it modally and raises WindowOpened. This makes the list show the
        /// property's current contents each time the window opens.
        /// </summary>
        protected override void OnOpenButtonClick(object sender, RoutedEventArgs e)
        {
            CollectionEditorControl cec = Editor as CollectionEditorControl;
            if (cec != null)
                cec.ReloadItems();
            base.OnOpenButtonClick(sender, e);
        }

        void innerEditor_ValueChanged(object sender, EventArgs e)
        {
            OnValueChanged();
        }

        /// <summary>
        /// Forwarding the same argument object is what lets OnValueChanging write Cancel back to
        /// the inner control.
        /// </summary>
        void innerEditor_ValueChanging(object sender, CommitChangesEventsArgs e)
        {
            OnValueChanging(e);
        }
        #endregion
    }
}

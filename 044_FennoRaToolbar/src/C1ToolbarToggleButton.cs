namespace FennoRa.Toolbar
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    
    /// <summary>
    /// This class represents a <see cref="C1ToolbarToggleButton"/> control.
    /// </summary>
    public class C1ToolbarToggleButton : ToggleButton, IC1ToolbarControl
    {
        #region ** fields

        // Text label title of the button.
        public static readonly DependencyProperty LabelTitleProperty = DependencyProperty.Register(
             "LabelTitle", 
             typeof(string), 
             typeof(C1ToolbarToggleButton),
             new PropertyMetadata(
               string.Empty, 
               new PropertyChangedCallback(OnButtonChanged)));

        // Source for the button's square icon for the small sized button.
        public static readonly DependencyProperty SmallImageSourceProperty = DependencyProperty.Register(
             "SmallImageSource", 
             typeof(ImageSource), 
             typeof(C1ToolbarToggleButton),
             new PropertyMetadata(
               null, 
               new PropertyChangedCallback(OnButtonChanged)));

        // Source for the button's icon for the large sized button.
        public static readonly DependencyProperty LargeImageSourceProperty = DependencyProperty.Register(
             "LargeImageSource", 
             typeof(ImageSource), 
             typeof(C1ToolbarToggleButton),
             new PropertyMetadata(
               null, 
               new PropertyChangedCallback(OnButtonChanged)));

        // Gets or sets the name for the group to which a C1ToolbarToggleButton belongs. 
        public static readonly DependencyProperty GroupNameProperty = DependencyProperty.Register(
                                                                          "GroupName",
                                                                          typeof(string),
                                                                          typeof(C1ToolbarToggleButton),
                                                                          new PropertyMetadata(
                                                                              null, 
                                                                              new PropertyChangedCallback(
                                                                                OnGroupNameChanged)));
        
        // Changes the background color of target when the mouse is over the control.
        public static readonly DependencyProperty MouseOverBrushProperty = DependencyProperty.Register(
                                                                               "MouseOverBrush", 
                                                                               typeof(Brush), 
                                                                               typeof(C1ToolbarToggleButton), 
                                                                               null);

        // Changes the background color of target when the control has been pressed.
        public static readonly DependencyProperty PressedBrushProperty = DependencyProperty.Register(
                                                                             "PressedBrush", 
                                                                             typeof(Brush), 
                                                                             typeof(C1ToolbarToggleButton), 
                                                                             null);
        
        /// <summary>
        /// The state last requested by ChangeState, resolved on each measure pass.
        /// </summary>
        private string _state;
        // Table used for grouping RadioButtons together (automatic group management):
        // Key is group name
        // Value is a list of weak references to elements that are part of the automatic management
        private static Dictionary<string, List<WeakReference>> _groupNameToElements;
        #endregion ** fields    

        /// <summary>
        /// Call this method to set custom default values after InitializeComponent() has been called in ctor.
        /// </summary>
        private void SetCustomDefaultValues()
        {
            // An empty name only allocates the table, because Register returns early for empty
            // names.
            Register(string.Empty, this);
            
            // Set license key
            C1Toolbar.LicenseHelper(typeof(C1ToolbarToggleButton), this);
        }

        private static void OnButtonChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            FrameworkElement fe = (FrameworkElement)obj;
            fe.InvalidateMeasure();
        }

        #region IC1ToolbarControl

        #region ** properties

        #region ** dependency properties

        /// <summary>
        /// Gets or sets the text label title for the <see cref="C1ToolbarToggleButton"/>.
        /// </summary>
        public string LabelTitle
        {
            get
            {
                return (string)this.GetValue(LabelTitleProperty);
            }

            set
            {
                this.SetValue(LabelTitleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the source for the <see cref="C1ToolbarToggleButton"/>'s small 
        /// square icon.
        /// </summary>
        public ImageSource SmallImageSource
        {
            get
            {
                return (ImageSource)this.GetValue(SmallImageSourceProperty);
            }

            set
            {
                this.SetValue(SmallImageSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the source for the <see cref="C1ToolbarToggleButton"/>'s large 
        /// square icon.
        /// </summary>
        public ImageSource LargeImageSource
        {
            get
            {
                return (ImageSource)this.GetValue(LargeImageSourceProperty);
            }

            set
            {
                this.SetValue(LargeImageSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the name for the group to which a C1ToolbarToggleButton belongs.
        /// </summary>
        public string GroupName
        {
            get
            {
                return (string)this.GetValue(GroupNameProperty);
            }

            set
            {
                this.SetValue(GroupNameProperty, value);
            }
        }

        #endregion ** dependency properties

        /// <summary>
        /// Gets or sets a <see cref="Brush"/> value to use as 
        /// the background color when the mouse pointer is over a <see cref="C1ToolbarToggleButton"/>.
        /// </summary>
        public Brush MouseOverBrush
        {
            get
            {
                return (Brush)this.GetValue(MouseOverBrushProperty);
            }

            set
            {
                this.SetValue(MouseOverBrushProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="Brush"/> value to use as 
        /// the background color when the <see cref="C1ToolbarToggleButton"/> is clicked.
        /// </summary>
        public Brush PressedBrush
        {
            get
            {
                return (Brush)this.GetValue(PressedBrushProperty);
            }

            set
            {
                this.SetValue(PressedBrushProperty, value);
            }
        }
        #endregion ** properties

        void IC1ToolbarControl.FireClick()
        {
            this.OnClick();
        }

        void IC1ToolbarControl.ChangeState(string state)
        {
            // The state depends on which image and label are set; the measure pass below applies
            // it.
            _state = state;
            InvalidateMeasure();
        }
        #endregion

        protected override Size MeasureOverride(Size availableSize)
        {           
            // A requested state is resolved again on every measure pass for the current image and
            // label; without one, the default state is used.
            string state = ButtonHelper.GetState(_state, LargeImageSource, SmallImageSource, LabelTitle);
            if (!string.IsNullOrEmpty(state))
            {
                VisualStateManager.GoToState(this, state, false);
            }
            else
            {
                VisualStateManager.GoToState(this, ButtonHelper.GetDefaultState(LargeImageSource, SmallImageSource, LabelTitle), false);
            }

            return base.MeasureOverride(availableSize);
        }
        
        /// <summary>
        /// Changes the IsChecked property to the indicated value, and performs all
        /// logic pertaining to grouping.
        /// </summary>
        protected override void OnToggle()
        {
            // Other buttons in the group are unchecked before this button toggles.
            this.UpdateRadioButtonGroup();

            // A checked button that belongs to a group cannot be unchecked by clicking it.
            if (this.IsChecked == true && !string.IsNullOrEmpty(this.GroupName))
            {
                // 1. Cannot turn off a radio button if it is already checked
                // 2. Other radio buttons in this group will be unchecked
                // Ignore base's toggle logic
                return;
            }
            else
            {
                // Perform default toggling behavior
                base.OnToggle();
            }
        }

        /// <summary>
        /// Called when the value of the <seealso cref="GroupName" /> property changes.
        /// </summary>
        /// <param name="sender">Target <seealso cref="C1ToolbarToggleButton" />.</param>
        /// <param name="args">The event arguments.</param>
        private static void OnGroupNameChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1ToolbarToggleButton button = sender as C1ToolbarToggleButton;
            string oldValue = (string)args.OldValue;
            // The button moves from the old group to the new one. A null or empty old name finds
            // no list, because only non-empty names are registered.
            Unregister(oldValue, button);
            string newValue = (string)args.NewValue;
            Register(newValue, button);
        }

        /// <summary>
        /// Registers a button with a group name for automatic management.
        /// </summary>
        /// <param name="groupName">Grouping name to use to lookup automatic group.</param>
        /// <param name="button">RadioButton being registered.</param>
        private static void Register(string groupName, C1ToolbarToggleButton button)
        {
            if (_groupNameToElements == null)
            {
                // If we've never had a RadioButton before, then allocate the dictionary
                _groupNameToElements = new Dictionary<string, List<WeakReference>>(1);
            }

            if (String.IsNullOrEmpty(groupName))
            {
                return;
            }

            List<WeakReference> elements = null;
            // A new list is created when the name is unknown or its entry is null. Otherwise dead
            // references are removed first, so the list does not grow without bound.
            if ((!_groupNameToElements.TryGetValue(groupName, out elements)) || (elements == null))
            {
                // If we've never had a RadioButton in this group, 
                //   create an entry in the table
                elements = new List<WeakReference>(1);
                _groupNameToElements[groupName] = elements;
            }
            else
            {
                // If we have had a RadioButton in this group, 
                //   quickly remove dead references so there's less to waste space.
                PurgeExpiredReferences(elements, null);
            }

            // Add our new element to the end
            elements.Add(new WeakReference(button));
        }

        /// <summary>
        /// Unregisters a button with a group name for automatic management.
        /// </summary>
        /// <param name="groupName">Grouping name to use to lookup automatic group.</param>
        /// <param name="button">RadioButton being unregistered.</param>
        private static void Unregister(string groupName, C1ToolbarToggleButton button)
        {
            // Empty group name is fine
            if (groupName == null)
            {
                groupName = "";
            }

            List<WeakReference> elements = null;
            if ((_groupNameToElements != null) &&
                (_groupNameToElements.TryGetValue(groupName, out elements)) &&
                (elements != null))
            {
                // Remove all dead references and all references to
                // the element being unregistered.
                PurgeExpiredReferences(elements, button);
                // An empty list is removed so that unused group names do not stay in the table.
                if (elements.Count == 0)
                {
                    _groupNameToElements.Remove(groupName);
                }
            }
        }

        /// <summary>
        /// Removes dead references and references to a certain element from a list of elements.
        /// </summary>
        /// <param name="elements">List of elements to search.</param>
        /// <param name="elementToRemove">If non-null, this element will also be removed from the list.</param>
        private static void PurgeExpiredReferences(List<WeakReference> elements, object elementToRemove)
        {
            int i = 0;
            // The index only moves forward when nothing is removed, so removals do not skip an
            // entry.
            while (i < elements.Count)
            {
                // Quickly remove dead references so there's less to waste space
                object element = elements[i].Target;
                if ((element == null) || (element == elementToRemove))
                {
                    elements.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }            
        }

        /// <summary>
        /// This method returns the parent of the object passed in.
        /// It is similar to <seealso cref="FrameworkElement.Parent" />, except
        /// it follows the chain of parents up to the topmost one.
        /// </summary>
        /// <param name="obj">Object to find the real parent of.</param>
        /// <returns>Real parent of the object passed in.</returns>
        private static DependencyObject GetParent(DependencyObject obj)
        {
            // This returns null when the object has no parent, so two parentless buttons count as
            // sharing a root.
            DependencyObject parent = null;
            while (true)
            {
                FrameworkElement parentFE = obj as FrameworkElement;
                if (parentFE != null && parentFE.Parent != null)
                {
                    parent = parentFE.Parent;
                    obj = parent;
                }
                else
                {
                    break;
                }
            }

            return parent;
        }

        /// <summary>
        /// Ensures that the IsChecked property of any other toggle buttons
        /// in this button's group are unchecked.
        /// </summary>
        private void UpdateRadioButtonGroup()
        {
            string groupName = GroupName;
            if (!String.IsNullOrEmpty(groupName))
            {
                // Only buttons under the same top-level logical root are unchecked, so one group
                // name used in separate trees stays independent.
                DependencyObject parent = GetParent(this);
                // The indexer throws when the name is absent. Registration through the GroupName
                // callback normally ensures the name is present.
                List<WeakReference> elements = _groupNameToElements[groupName];
                int i = 0;
                while (i < elements.Count)
                {
                    C1ToolbarToggleButton button = elements[i].Target as C1ToolbarToggleButton;
                    if (button == null)
                    {
                        // Remove if item is null
                        elements.RemoveAt(i);
                    }
                    else
                    {
                        if (button != this)
                        {
                            if (button.IsChecked == true && parent == GetParent(button))
                            {
                                button.IsChecked = false;
                            }
                        }

                        i++;
                    }
                }
            }
        }

        #region ** object model

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ToolbarToggleButton"/> class.
        /// </summary>
        public C1ToolbarToggleButton()
        {
            this.DefaultStyleKey = typeof(C1ToolbarToggleButton);
            this.SetCustomDefaultValues();
        }
        #endregion ** object model
    }
}

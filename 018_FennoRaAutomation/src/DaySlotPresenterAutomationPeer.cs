namespace FennoRa.Automation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Automation.Peers;
    using System.Windows.Automation.Provider;

    /// <summary>
    /// Exposes <see cref="DaySlotPresenter"/> types to automation framework.
    /// </summary>
    public class DaySlotPresenterAutomationPeer : SelectorItemAutomationPeer, ISelectionItemProvider
    {
        /// <summary>
        /// Both references are stored as object and read through dynamic in every member, so this
        /// peer compiles without a direct reference to the presenter or calendar types.
        /// </summary>
        private object _owner;
        private object _calendar;

        /// <summary>
        /// Initializes a new instance of the <see cref="DaySlotPresenterAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="calendar">The calendar.</param>
        public DaySlotPresenterAutomationPeer(FrameworkElement owner, Control calendar) 
            : base(owner, FrameworkElementAutomationPeer.FromElement(calendar) as SelectorAutomationPeer)
        {
            _owner = owner;
            _calendar = calendar;
        }

        /// <summary>
		/// Gets the string that describes the class of the object that is associated with this automation peer. 
		/// </summary>
		/// <returns></returns>
        protected override string GetClassNameCore()
        {
            // The owner is held as object and reached through dynamic, so the class name comes
            // from the runtime type of the presenter and member lookups fail only at run time if
            // the owner lacks them.
            return (DaySlotPresenter as dynamic).GetType().Name;
        }

        /// <summary>
        /// Overrides the <see cref="M:System.Windows.Automation.Peers.AutomationPeer.GetLocalizedControlTypeCore"/> method to return the value of the LocalizedControlType property.
        /// </summary>
        /// <returns>
        /// Returns the localized control type, "day".
        /// </returns>
        protected override string GetLocalizedControlTypeCore()
        {
            // This fixed text is the control type shown to users, while the automation control
            // type below stays ListItem.
            return "day";
        }

        /// <summary>
        /// Gets the string that identifies the automation peer.
        /// </summary>
        /// <returns></returns>
        protected override string GetAutomationIdCore()
        {
            // The automation id, accelerator key and access key are always empty, so tools must
            // identify the cell by its name, the long date.
            return string.Empty;
        }

        /// <summary>
        /// Gets the accelerator key for the control.
        /// </summary>
        /// <returns>The accelerator key.</returns>
        protected override string GetAcceleratorKeyCore()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns a string containing the access key or keys that are assigned to the
        /// object that is associated with this <see cref="T:System.Windows.Automation.Peers.AutomationPeer" />.
        /// </summary>
        /// <returns>The access key.</returns>
        protected override string GetAccessKeyCore()
        {
            return string.Empty;
        }
        
        /// <summary>
        /// Overrides the <see cref="M:System.Windows.Automation.Peers.AutomationPeer.GetClickablePointCore"/> method to return a screen point
        /// that can be used to initiate a click event without interference from 
        /// other user interface elements or by overlapping elements.
        /// </summary>
        /// <returns>The clickable point.</returns>
        protected override Point GetClickablePointCore()
        {
            return new Point();
        }

        /// <summary>
        /// Gets a value that indicates whether the element can accept keyboard input.
        /// </summary>
        /// <returns>The keyboard focusable state.</returns>
        protected override bool IsKeyboardFocusableCore()
        {
            return true;
        }

        /// <summary>
        /// Gets a value that indicates whether the element is a required field in a form.
        /// </summary>
        /// <returns>True if required.</returns>
        protected override bool IsRequiredForFormCore()
        {
            return false;
        }

        /// <summary>
        /// Overrides the <see cref="M:System.Windows.Automation.Peers.AutomationPeer.GetAutomationControlTypeCore"/> method to return a user-interface automation 
        /// control type that is appropriate for the object that is 
        /// associated with this <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/>.
        /// </summary>
        /// <returns></returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.ListItem;
        }

        /// <summary>
        /// Gets the text that describes the object that is associated with this automation peer.
        /// </summary>
        /// <returns></returns>
        protected override string GetNameCore()
        {
            var cell = (DaySlotPresenter as dynamic).DaySlot;
            // An empty slot or a missing DaySlot yields an empty name, so padding cells report no
            // date. The cast to DateTime? and .Value throw if Date is null on a non-empty slot, so
            // a non-empty slot must carry a date.
            return cell != null && !cell.Empty ? ((DateTime?)cell.Date).Value.ToLongDateString() : "";
        }

        /// <summary>
		/// Overrides the <see cref="M:System.Windows.Automation.Peers.AutomationPeer.GetHelpTextCore"/> method to return the string that is returned by the <see cref="M:System.Windows.Automation.Peers.AutomationPeer.GetNameCore"/> method, without the accelerator key.
        /// </summary>
		/// <returns></returns>
        protected override string GetHelpTextCore()
        {
            // Help text repeats the name, so tools that read only help text still announce the
            // long date, and it is empty for an empty slot.
            return GetNameCore();
        } 

        /// <summary>
        /// Gets a string that communicates the visual status of the item in a microsoft UI automation control pattern.
        /// </summary>
        /// <returns></returns>
        protected override string GetItemStatusCore()
        {
            return string.Empty;
        }

        /// <summary>
        /// Returns the object that supports the specified control pattern of the element that is associated with this automation peer.
        /// </summary>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // Answering SelectionItem with this peer routes select, add and remove requests to the
            // calendar's SelectedDates instead of the base item behaviour; all other patterns fall
            // through to the base class.
            if (patternInterface == PatternInterface.SelectionItem)
                return this;
            return base.GetPattern(patternInterface);
        }

        /// <summary>
        /// Gets a value indicating whether the element is enabled.
        /// </summary>
        /// <returns></returns>
        protected override bool IsEnabledCore()
        {
            // Enabled and focused state are read live from the presenter on every query, so they
            // follow the control without any change notification from this peer.
            return (DaySlotPresenter as dynamic).IsEnabled;
        }

        /// <summary>
		/// Overrides the <see cref="M:System.Windows.Automation.Peers.AutomationPeer.GetBoundingRectangleCore"/> method to return the bounds, in screen coordinates, of the UI element represented by the automation peer.
        /// </summary>
        /// <returns></returns>
        protected override Rect GetBoundingRectangleCore()
        {
			// The bounds are always empty and the clickable point is always the origin, so tools
			// cannot locate the cell on screen through this peer.
			return Rect.Empty;
        }

        /// <summary>
        /// Overrides the <see cref="M:System.Windows.Automation.Peers.AutomationPeer.GetLabeledByCore"/>
        /// method to return a <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> for a <see cref="T:System.Windows.Controls.Label"/>
        /// that is targeted to a specific control.
        /// </summary>
        /// <returns></returns>
        protected override AutomationPeer GetLabeledByCore()
        {
            return null;
        }

        /// <summary>
        /// Overrides the <see cref="M:System.Windows.Automation.Peers.AutomationPeer.GetOrientationCore"/> method to return an enumeration
        /// of the AutomationPeer class of the control.
        /// </summary>
        /// <returns></returns>
        protected override AutomationOrientation GetOrientationCore()
        {
            return AutomationOrientation.None;
        }

        /// <summary>
        /// Overrides the <see cref="M:System.Windows.Automation.Peers.AutomationPeer.HasKeyboardFocusCore"/> method to return whether the element
        /// has keyboard focus.
        /// </summary>
        /// <returns></returns>
        protected override bool HasKeyboardFocusCore()
        {
            // Focus is reported from the presenter's own IsFocused value, while
            // IsKeyboardFocusableCore always answers true whatever the slot holds.
            return (DaySlotPresenter as dynamic).IsFocused;
        }

        /// <summary>
		/// Overrides the <see cref="M:System.Windows.Automation.Peers.AutomationPeer.IsPasswordCore"/> method to return false.
        /// </summary>
        /// <returns></returns>
        protected override bool IsPasswordCore()
        {
            return false;
        }

        /// <summary>
		/// Overrides the <see cref="M:System.Windows.Automation.Peers.AutomationPeer.IsOffscreenCore"/> method to return false.
        /// </summary>
        /// <returns></returns>
        protected override bool IsOffscreenCore()
        {
            // The cell is always reported as on screen, whether or not it is actually visible.
            return false;
        }

		/// <summary>
		/// Gets the DaySlotPresenter instance.
		/// </summary>
		protected object DaySlotPresenter
		{
			// This returns the FrameworkElement passed to the constructor, typed as object.
			get
			{
				return this._owner;
			}
		}

		/// <summary>
		/// Gets the Calendar instance.
		/// </summary>
		protected object Calendar
		{
			// This returns the calendar control passed to the constructor, which is also the
			// source of the parent selector peer given to the base class.
			get
			{
				return this._calendar;
			}
		}

        /// <summary>
        /// Adds this item to the collection of selected items. 
        /// <see cref="System.Windows.Automation.Provider.ISelectionItemProvider" />.
        /// </summary>
        public void AddToSelection()
        {
            (Calendar as dynamic).SelectedDates.Add(((DateTime?)(DaySlotPresenter as dynamic).DaySlot.Date).Value);
        }
        
        /// <summary>
        /// Gets a value that indicates whether an item is selected. 
        /// <see cref="System.Windows.Automation.Provider.ISelectionItemProvider" />.
        /// </summary>
        public bool IsSelected
        {
            // Selection state is read from the day slot rather than from the calendar's
            // SelectedDates, so it matches what the cell itself shows as selected.
            get { return (DaySlotPresenter as dynamic).DaySlot.IsSelected; }
        }
        
        /// <summary>
        /// Removes this item from the selection. 
        /// <see cref="System.Windows.Automation.Provider.ISelectionItemProvider" />.
        /// </summary>
        public void RemoveFromSelection()
        {
            (Calendar as dynamic).SelectedDates.Remove(((DateTime?)(DaySlotPresenter as dynamic).DaySlot.Date).Value);
        }

        /// <summary>
        /// Selects the current element.
        /// <see cref="System.Windows.Automation.Provider.ISelectionItemProvider" />.
        /// </summary>
        public void Select()
        {
            DateTime date = ((DateTime?)(DaySlotPresenter as dynamic).DaySlot.Date).Value;
            (Calendar as dynamic).SelectedDates.BeginUpdate();
            (Calendar as dynamic).SelectedDates.Clear();
            // Clearing first and adding inside one BeginUpdate/EndUpdate pair makes Select replace
            // the whole selection with this single date, so listeners see one change rather than
            // an empty selection followed by an add.
            (Calendar as dynamic).SelectedDates.Add(date);
            (Calendar as dynamic).SelectedDates.EndUpdate();
        }
        
        /// <summary>
        /// Gets the UI Automation provider that implements <see cref="System.Windows.Automation.Provider.ISelectionProvider" /> 
        /// and acts as the container for the calling object, if the object is enumerated as part 
        /// of a selection. 
        /// <see cref="System.Windows.Automation.Provider.ISelectionItemProvider" />.
        /// </summary>
        public IRawElementProviderSimple SelectionContainer
        {
            get
            {
                // The calendar's peer is looked up on every read rather than cached, so the
                // container reflects whatever peer the calendar has at that moment; this may be
                // null if none has been created.
                AutomationPeer peer = FrameworkElementAutomationPeer.FromElement(Calendar as dynamic);
                return peer == null ? null : this.ProviderFromPeer(peer);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Provider;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace FennoRa.Automation
{
    /// <summary>
    /// Represents <see cref="C1Input.C1Calendar"/> control in "Microsoft UI Automation".
    /// </summary>
    public class C1CalendarAutomationPeer : FrameworkElementAutomationPeer, ISelectionProvider
    {
        private FrameworkElement _owner;

        /// <summary>
        /// C1Calendar automation peer.
        /// </summary>
        /// <param name="owner">C1Calendar instance.</param>
        public C1CalendarAutomationPeer(FrameworkElement owner)
            : base(owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Gets the AutomationControlType for this class.
        /// </summary>
        /// <returns></returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Calendar;
        }

        /// <summary>
        /// Gets the element's class control name.
        /// </summary>
        /// <returns></returns>
        protected override string GetClassNameCore()
        {
            // Reports the runtime type name, so a subclass of the calendar is reported under its
            // own name.
            return _owner.GetType().Name;
        }

        /// <summary>
        /// Gets the object that supports the specified pattern.
        /// </summary>
        /// <param name="patternInterface">Name of pattern.</param>
        /// <returns>Object as it used pattern.</returns>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // This peer itself serves the Selection pattern. Every other pattern request goes to
            // the base peer.
            if (patternInterface == PatternInterface.Selection)
                return this;
            else
                return base.GetPattern(patternInterface);
        }

        /// <summary>
        /// Gets a human readable string that describes the type of control this 
        /// automation element is for.
        /// </summary>
        /// <returns></returns>
        protected override string GetLocalizedControlTypeCore()
        {
            return "calendar";
        }

        /// <summary>
        /// Gets a human readable string that identifies this particular element.
        /// </summary>
        /// <returns></returns>
        protected override string GetNameCore()
        {
            string name = base.GetNameCore();
            // Falls back to the labelling element's name only when no name is set on the control
            // itself. The result may still be null or empty.
            if (string.IsNullOrEmpty(name))
            {
                AutomationPeer peer = GetLabeledByCore();
                if (peer != null)
                    name = peer.GetName();
            }
            return name;
        }

        /// <summary>
        /// Returns a list of AutomationPeer that represents the children elements of the current
        /// automation element.
        /// </summary>
        /// <returns></returns>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            List<AutomationPeer> children = base.GetChildrenCore() ?? new List<AutomationPeer>();

            // Scans from the last child backwards, so when several list boxes are present the last
            // one is the one whose days are exposed.
            for (int i = children.Count - 1; i >= 0; i--)
            {
                AutomationPeer child = children[i];
                if (child is ListBoxAutomationPeer)
                {
                    // The first list box found replaces the whole child list. The calendar's other
                    // children are dropped and only its day cells are exposed.
                    children = ((ListBoxAutomationPeer)child).GetChildren();
                    List<AutomationPeer> list = new List<AutomationPeer>();
                    // The foreach casts every list box child to ListBoxItemAutomationPeer, so a
                    // child of any other peer type throws an InvalidCastException.
                    foreach (ListBoxItemAutomationPeer item in children)
                    {
                        // Each list box item is skipped and its first child, the day cell, is
                        // reported in its place. An item with no children would throw here.
                        list.Add(item.GetChildren()[0]);
                    }
                    return list;
                }
            }
            return children;
        }
        #region ** fields

        /// <summary>
        /// Gets the C1Calendar control.
        /// </summary>
        protected dynamic Calendar
        {
            get { return _owner; }
        }

        #endregion

        #region ** IsReadOnly

        /// <summary>
        /// Gets a value indicating whether the calendar user can't modify the value of the calendar.
        /// </summary>
        protected virtual bool IsReadOnly
        {
            get
            {
                // IsEnabled is read through a dynamic owner, so a missing member fails at run time
                // rather than at compile time.
                return Calendar.IsEnabled == false;
            }
        }

        #endregion

        #region ** ISelectionProvider

        /// <summary>
        /// Gets a value indicating whether the calendar can allow multiple options to be selected.
        /// </summary>
        public bool CanSelectMultiple
        {
            get
            {
                // Multiple selection is reported only when MaxSelectionCount exceeds 1. For
                // example, 1 gives false and 7 gives true.
                return Calendar.MaxSelectionCount > 1;
            }
        }

        /// <summary>
        /// Returns a collection of UI Automation providers that represent all the options that
        /// are currently selected in a container element.
        /// </summary>
        /// <returns></returns>
        public IRawElementProviderSimple[] GetSelection()
        {
            List<IRawElementProviderSimple> items = new List<IRawElementProviderSimple>();

            // Returns early with no selection when there are no selected dates, which avoids
            // walking every day cell.
            if (Calendar.SelectedDates != null && Calendar.SelectedDates.Count > 0)
            {
                var children = base.GetChildren();
                // Every direct child is cast to C1CalendarItemAutomationPeer. Any other kind of
                // child at this level throws.
                foreach (C1CalendarItemAutomationPeer child in children)
                {
                    var grandchildren = child.GetChildren();
                    foreach (AutomationPeer grandchild in grandchildren)
                    {
                        // Only day slot peers reporting IsSelected are collected. Other
                        // grandchildren are ignored.
                        if (grandchild is DaySlotPresenterAutomationPeer && ((DaySlotPresenterAutomationPeer)grandchild).IsSelected)
                        {
                            items.Add(this.ProviderFromPeer(grandchild));
                        }
                    }
                }
            }
            // An empty selection is reported as null rather than as an empty array.
            if (items.Count > 0)
                return items.ToArray();
            else
                return null;
        }

        /// <summary>
        /// Gets a value indicating whether this UI Automation provider requires at least one
        /// child element to be selected.
        /// </summary>
        public bool IsSelectionRequired
        {
            get
            {
                // Clients are told that an empty selection is allowed.
                return false;
            }
        }

        #endregion
    }
}

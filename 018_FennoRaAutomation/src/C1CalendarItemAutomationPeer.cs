using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;
#if C1NAVIGATION
using FennoRa.Navigation;
#elif C1ANALUTIL
using FennoRa.Analysis;
#elif C1RIBBON
using FennoRa.Ribbon;
#elif C1GALLERY
using FennoRa.Pickers;
#elif C1INPUT
using FennoRa.Input;
#elif C1GAUGE
using FennoRa.Gauge;
#elif C1EDITOR
using FennoRa.Editors;
#elif C1REPORT
using FennoRa.Report;
#else
using System.Windows.Automation;
#endif

namespace FennoRa.Automation
{
  /// <summary>
  /// AutomationPeer class for C1Calendar
  /// </summary>
  public class C1CalendarItemAutomationPeer : System.Windows.Automation.Peers.FrameworkElementAutomationPeer
  {
    // Member variable to hold owner
    private dynamic _owner;

    /// <summary>
    /// Creates a new C1CalendarItemAutomationPeer
    /// </summary>
    /// <param name="owner">The C1Calendar owner.</param>
    public C1CalendarItemAutomationPeer(FrameworkElement owner)
        : base(owner)
    {
        _owner = owner;
    }

    /// <summary>
    /// Which type of control is this as far as AT is concerned?
    /// </summary>
    /// <returns>Returns the Class name string</returns>
    protected override string GetClassNameCore()
    {
        return _owner.GetType().Name;
    }

    /// <summary>
    /// Localized string presented back to the AT 
    /// </summary>
    /// <returns>Returns Text string.</returns>
    protected override string GetLocalizedControlTypeCore()
    {
        return "month";
    }

    /// <summary>
    /// Returns the name of the calendar item owner.
    /// </summary>
    /// <returns>Returns a string which represents calendar item name.</returns>
    protected override string GetNameCore()
    {
        string name = base.GetNameCore();
        if (string.IsNullOrEmpty(name))
        {
            name = Calendar.MonthFullName + " " + Calendar.Year.ToString();
        }
        return name;
    }

    /// <summary>
    /// Gets the collection of child elements of the C1CalendarItemAutomationPeer. 
    /// </summary>
    /// <returns>Returns a list of child AutomationPeer elements.</returns>
    protected override List<AutomationPeer> GetChildrenCore()
    {
        List<AutomationPeer> list = base.GetChildrenCore() ?? new List<AutomationPeer>();
        List<AutomationPeer> res = new List<AutomationPeer>();
        foreach (AutomationPeer item in list)
        {
            if (item is DaySlotPresenterAutomationPeer)
            {
                res.Add(item);
            }
            else if (item is RepeatButtonAutomationPeer)
            {
                if (!item.IsOffscreen())
                {
                    res.Add(item);
                }
            }
            else if (item is ListBoxAutomationPeer)
            {
                List<AutomationPeer> children = ((ListBoxAutomationPeer)item).GetChildren();
                if (children != null)
                {
                    foreach (AutomationPeer child in children)
                    {
                        if (child is DaySlotPresenterAutomationPeer)
                        {
                            if (!string.IsNullOrEmpty(child.GetName()))
                            {
                                res.Add(child);
                            }
                        }
                    }
                }
            }
        }
        return res;
    }

        /// <summary>
        /// Gets a value that indicates whether the calendar item is read-only.
        /// </summary>
        protected virtual bool IsReadOnly
        {
            get
            {
                return !Calendar.IsEnabled;
            }
        }

        // Get owner
        protected dynamic Calendar
        {
            get
            {
                return _owner;
            }
        }
    }
}

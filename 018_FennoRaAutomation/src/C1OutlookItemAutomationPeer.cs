using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace FennoRa.Automation
{
  /// <summary>
  /// Provides automation peer for <see cref="C1OutlookItem">C1OutlookItem</see> class.
  /// </summary>
  public class C1OutlookItemAutomationPeer : FrameworkElementAutomationPeer, ISelectionItemProvider
  {
    /// <summary>
    /// Owner members are bound at run time through the dynamic binder, so an owner lacking Header,
    /// IsSelected or OutlookBar fails only when that member is first used.
    /// </summary>
    private dynamic _owner;
    
    /// <summary>
    /// Initializes a new instance of the <see cref="C1OutlookItemAutomationPeer"/> class.
    /// </summary>
    /// <param name="owner">The owner <see cref="FrameworkElement">element</see>.</param>
    public C1OutlookItemAutomationPeer(FrameworkElement owner) : base(owner)
    {
      _owner = owner;
    }

    /// <summary>
    /// Returns String that represents the name of the <see cref="C1OutlookItem">C1OutlookItem</see> object.
    /// </summary>
    protected override string GetNameCore()
    {
      // Convert.ToString turns a null header into an empty string rather than throwing, and
      // formats non-string headers.
      return Convert.ToString(_owner.Header);
    }

    /// <summary>
    /// Gets the control type for the element that is associated 
    /// with the UI Automation peer.
    /// </summary>
    /// <returns>The <see cref="AutomationControlType"/> constant.</returns>
    protected override AutomationControlType GetAutomationControlTypeCore()
    {
      return AutomationControlType.Custom;
    }

    /// <summary>
    /// Gets the type name of the <see cref="C1OutlookItem">C1OutlookItem</see> 
    /// that is associated with this UI Automation peer.
    /// </summary>
    /// <returns>Returns the type name of <see cref="C1OutlookItem">C1OutlookItem</see>.</returns>
    protected override string GetClassNameCore()
    {
      // The runtime type is reported, so a subclass reports its own name.
      return _owner.GetType().Name;
    }
    
    /// <summary>
    /// Returns a pattern interface if it is supported on this item.
    /// </summary>
    /// <param name="patternInterface">A value from the System.Windows.Automation.Peers.PatternInterface enumeration.</param>
    /// <returns>A pattern interface that supports the pattern that is specified by patternInterface, or null.</returns>
    public override object GetPattern(PatternInterface patternInterface)
    {
      // Returning this lets automation clients reach the explicit ISelectionItemProvider members
      // below.
      if (patternInterface == System.Windows.Automation.Peers.PatternInterface.SelectionItem)
        return this;

      return base.GetPattern(patternInterface);
    }

    void ISelectionItemProvider.AddToSelection()
    {
      _owner.IsSelected = true;
    }

    void ISelectionItemProvider.RemoveFromSelection()
    {
      _owner.IsSelected = false;
    }

    void ISelectionItemProvider.Select()
    {
      // Select and AddToSelection behave the same here; this peer itself touches no other item's
      // selection.
      _owner.IsSelected = true;
    }

    bool ISelectionItemProvider.IsSelected
    {
      get { return _owner.IsSelected; }
    }

    IRawElementProviderSimple ISelectionItemProvider.SelectionContainer
    {
      get 
      { 
        // FromElement returns an existing peer only; it does not create one for the bar.
        FrameworkElementAutomationPeer parent = FrameworkElementAutomationPeer.FromElement(_owner.OutlookBar);
        return parent == null ? null : base.ProviderFromPeer(parent);
      }
    }
  }
}

/*
 * Supplies UI Automation peers for gauge controls and an outlook bar. The linear gauge peer
 * reports its orientation from the gauge, and the knob peer reports itself as editable. The
 * outlook bar peer exposes its own ExpandCollapse and Selection patterns, reading and writing the
 * owner's IsExpanded and SelectedItem at run time.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Automation.Peers;
namespace FennoRa.Automation
{
	public class C1LinearGaugeAutomationPeer : C1GaugeAutomationPeer
	{
		public C1LinearGaugeAutomationPeer(System.Windows.FrameworkElement owner) : base(owner)
		{
		}
		protected override System.Windows.Automation.Peers.AutomationOrientation GetOrientationCore()
		{
			// Only Vertical maps to Vertical; any other orientation reports Horizontal.
			return (Gauge.Orientation == System.Windows.Controls.Orientation.Vertical) ? System.Windows.Automation.Peers.AutomationOrientation.Vertical : System.Windows.Automation.Peers.AutomationOrientation.Horizontal;
		}
	}
}
namespace FennoRa.Automation
{
	public class C1KnobAutomationPeer : C1GaugeAutomationPeer
	{
		public C1KnobAutomationPeer(System.Windows.FrameworkElement owner) : base(owner)
		{
		}
		protected override bool IsReadOnly
		{
			get
			{
				// Returns false so clients treat the knob's value as editable.
				return false;
			}
		}
	}
}
namespace FennoRa.Automation
{
	public class C1OutlookBarAutomationPeer : FrameworkElementAutomationPeer, IExpandCollapseProvider, ISelectionProvider
	{
		/// <summary>
		/// Stored as dynamic so IsExpanded and SelectedItem are bound at run time; an owner lacking
		/// them fails only when a member is used.
		/// </summary>
		private dynamic _owner;
		public C1OutlookBarAutomationPeer(FrameworkElement owner) : base(owner)
		{
			_owner = owner;
		}
		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			return AutomationControlType.Custom;
		}
		protected override string GetClassNameCore()
		{
			// Reports the owner's runtime type name, such as a subclass name.
			return _owner.GetType().Name;
		}
		public override object GetPattern(PatternInterface patternInterface)
		{
			// The peer itself implements both patterns, so it returns itself.
			if (patternInterface == PatternInterface.ExpandCollapse)
			{
				return this;
			}
			if (patternInterface == PatternInterface.Selection)
			{
				return this;
			}
			return base.GetPattern(patternInterface);
		}
		void IExpandCollapseProvider.Collapse()
		{
			// A disabled owner throws before IsExpanded changes.
			if (IsEnabled() == false)
			{
				throw new ElementNotEnabledException();
			}
			_owner.IsExpanded = false;
		}
		void IExpandCollapseProvider.Expand()
		{
			if (IsEnabled() == false)
			{
				throw new ElementNotEnabledException();
			}
			_owner.IsExpanded = true;
		}
		ExpandCollapseState IExpandCollapseProvider.ExpandCollapseState
		{
			get
			{
				// Only Expanded or Collapsed is ever reported.
				return _owner.IsExpanded ? ExpandCollapseState.Expanded : ExpandCollapseState.Collapsed;
			}
		}
		bool ISelectionProvider.CanSelectMultiple
		{
			get
			{
				return false;
			}
		}
		bool ISelectionProvider.IsSelectionRequired
		{
			get
			{
				return true;
			}
		}
		IRawElementProviderSimple[] ISelectionProvider.GetSelection()
		{
			var list = new List<IRawElementProviderSimple>();
			// Converted from dynamic, so a non-FrameworkElement selection throws here.
			FrameworkElement element = _owner.SelectedItem;
			if (element != null)
			{
				AutomationPeer peer = FrameworkElementAutomationPeer.FromElement(element);
				// If the selected element has no peer yet, an empty array is returned.
				if (peer != null)
				{
					IRawElementProviderSimple provider = ProviderFromPeer(peer);
					list.Add(provider);
				}
			}
			return list.ToArray();
		}
	}
}

using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Collections.Generic;

namespace FennoRa.Automation
{
	/// <summary>
	/// Automation Peer for C1TileView
	/// </summary>
	public class C1TileViewAutomationPeer : FrameworkElementAutomationPeer, ISelectionProvider
	{
		/// <summary>
		/// Held as dynamic so MaximizedItem can be read without a compile-time reference to the
		/// tile control type.
		/// </summary>
		dynamic _owner;

		/// <summary>
		/// A constructor of C1TileViewAutomationPeer which passed the owner as a parameter
		/// </summary>
		/// <param name="owner">Represents a C1TileView</param>
		public C1TileViewAutomationPeer(FrameworkElement owner)
			: base(owner)
		{
			_owner = owner;
		}

		#region overrides
		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			return AutomationControlType.Pane;
		}

		protected override string GetClassNameCore()
		{
			return _owner.GetType().Name;
		}

		public override object GetPattern(PatternInterface patternInterface)
		{
			if (patternInterface == PatternInterface.Selection)
			{
				return this;
			}
			return base.GetPattern(patternInterface);
		}
		#endregion

		#region ISelectionProvider
		/// <summary>
		/// Gets an indicating whether child elements support selecting multiple child elements.
		/// </summary>
		bool ISelectionProvider.CanSelectMultiple
		{
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating whether selection is required.
		/// </summary>
		bool ISelectionProvider.IsSelectionRequired
		{
			get { return false; }
		}

		/// <summary>
		/// Gets an array of UI Automation providers, each representing a selected element.
		/// </summary>
		/// <returns>Returns {IRawElementProviderSimple}</returns>
		IRawElementProviderSimple[] ISelectionProvider.GetSelection()
		{
			List<IRawElementProviderSimple> result = new List<IRawElementProviderSimple>();
			// MaximizedItem is bound at run time; the cast throws if it returns something that is
			// not a FrameworkElement, and null means no tile is enlarged.
			FrameworkElement item = (FrameworkElement)_owner.MaximizedItem;
			if (item != null)
			{
				// FromElement only finds an existing peer and does not create one, so a tile whose
				// peer was never built is left out.
				AutomationPeer peer = FrameworkElementAutomationPeer.FromElement(item);
				if (peer != null)
				{
					IRawElementProviderSimple provider = ProviderFromPeer(peer);
					result.Add(provider);
				}
			}
			// Returns an empty array, never null, when nothing is enlarged or the tile has no
			// peer; at most one provider, matching CanSelectMultiple.
			return result.ToArray();
		}
		#endregion
	}
}

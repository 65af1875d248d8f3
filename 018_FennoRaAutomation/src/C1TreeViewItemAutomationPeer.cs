/*
 * Exposes a tree-view item to UI Automation as a TreeItem whose name, expand/collapse, selection
 * and scroll-into-view requests are answered by the wrapped element. GetPattern returns the peer
 * itself for all three patterns. The owner's members are bound at run time, so an owner lacking
 * one of them fails only when the request needing it is made.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

namespace FennoRa.Automation
{
	public class C1TreeViewItemAutomationPeer : FrameworkElementAutomationPeer, IExpandCollapseProvider, ISelectionItemProvider, IScrollItemProvider
	{
		/// <summary>
		/// Declared dynamic so Header, Items, IsExpanded and the other owner members are bound at
		/// run time rather than against FrameworkElement.
		/// </summary>
		dynamic _owner;

		public C1TreeViewItemAutomationPeer(FrameworkElement owner)
			: base(owner)
		{
			_owner = owner;
		}

		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			return AutomationControlType.TreeItem;
		}

		protected override string GetClassNameCore()
		{
			return _owner.GetType().Name;
		}

		public override object GetPattern(PatternInterface patternInterface)
		{
			if (patternInterface == PatternInterface.ExpandCollapse)
				return this;
			if (patternInterface == PatternInterface.SelectionItem)
				return this;
			if (patternInterface == PatternInterface.ScrollItem)
				return this;
			return base.GetPattern(patternInterface);
		}

		protected override string GetNameCore()
		{
			string name = base.GetNameCore();
			// Name falls back in order: the framework name, then the labelling element's name,
			// then the header's ToString.
			if (string.IsNullOrEmpty(name))
			{
				AutomationPeer peer = GetLabeledByCore();
				if (peer != null)
				{
					name = peer.GetName();
				}
				if (string.IsNullOrEmpty(name) && (_owner.Header != null))
				{
					name = _owner.Header.ToString();
				}
			}
			return name;
		}


		void IExpandCollapseProvider.Collapse()
		{
			// Disabled items reject the call with ElementNotEnabledException instead of changing
			// state.
			if (!IsEnabled())
				throw new ElementNotEnabledException();
			_owner.Collapse();
		}

		void IExpandCollapseProvider.Expand()
		{
			if (!IsEnabled())
				throw new ElementNotEnabledException();
			_owner.Expand();
		}

		ExpandCollapseState IExpandCollapseProvider.ExpandCollapseState
		{
			get
			{
				// An item with no children reports LeafNode whatever its IsExpanded value.
				if (_owner.Items.Count == 0)
					return ExpandCollapseState.LeafNode;
				else if (_owner.IsExpanded)
					return ExpandCollapseState.Expanded;
				else
					return ExpandCollapseState.Collapsed;
			}
		}

		void ISelectionItemProvider.AddToSelection()
		{
			Select(true);
		}

		void ISelectionItemProvider.RemoveFromSelection()
		{
			// Selection changes only set the item's own IsSelected; Select behaves the same as
			// AddToSelection.
			Select(false);
		}

		void ISelectionItemProvider.Select()
		{
			Select(true);
		}

		bool ISelectionItemProvider.IsSelected
		{
			get { return _owner.IsSelected; }
		}

		IRawElementProviderSimple ISelectionItemProvider.SelectionContainer
		{
			get
			{
				AutomationPeer peer = (AutomationPeer)FrameworkElementAutomationPeer.FromElement(_owner.TreeView);
				// Null when the owning tree view has no automation peer.
				return peer == null ? null : ProviderFromPeer(peer);
			}
		}

		void IScrollItemProvider.ScrollIntoView()
		{
			_owner.EnsureVisible();
		}

		private void Select(bool value = true)
		{
			_owner.IsSelected = value;
		}

	}

}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Automation.Peers;

using FennoRa;

using System.Windows;
using System.Windows.Controls;



namespace FennoRa.Automation
{

	/// <summary>   
	/// Exposes <see cref="C1DataGrid" /> types to UI Automation.   
	/// </summary>
	public class DataGridGroupingPresenterAutomationPeer : FrameworkElementAutomationPeer
	{
		/// <summary>
		/// Kept as object so the cell peer's pattern of late-bound member access can apply; this
		/// class only assigns it.
		/// </summary>
		private object _owner;

		/// <summary>
		/// Initializes a new instance of the <see cref="DataGridGroupingPresenterAutomationPeer" /> class.
		/// </summary>
		/// <param name="owner">The element associated with this automation peer.</param>
		public DataGridGroupingPresenterAutomationPeer(FrameworkElement owner)
			: base(owner)
		{
			_owner = owner;
		}

		/// <summary>
		/// Gets the name of the class corresponding to the element associated with 
		/// this automation peer.
		/// </summary>
		/// <returns>
		/// Owning element class name.
		/// </returns>
		protected override string GetClassNameCore()
		{
			return "DataGridGroupingPresenter";
		}

		/// <summary>
		/// Gets the control type corresponding to the element associated
		/// with this automation peer.
		/// </summary>
		/// <returns>
		/// The control type of the element associated with this automation peer.
		/// </returns>
		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			// Reported as a pane because it only groups the header items below it.
			return AutomationControlType.Pane;
		}

		/// <summary>   
		/// Gets the child automation peers, limited to the column header peers when there are any.
		/// </summary>
		/// <returns>The child automation peers.</returns>
		protected override List<AutomationPeer> GetChildrenCore()
		{
			List<AutomationPeer> peers = base.GetChildrenCore();
			// A null list from the base is passed through unchanged rather than replaced with an
			// empty one.
			if (peers != null)
				if (peers.Count(child => child is DataGridColumnHeaderPresenterAutomationPeer) > 0)
					return peers.Where(child => child is DataGridColumnHeaderPresenterAutomationPeer).ToList();
			// When no column header peers are present, every child is exposed as is, so an empty
			// grouping area still reports its other content.
			return peers;
		}
	}
}

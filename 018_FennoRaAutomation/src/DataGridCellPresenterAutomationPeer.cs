using System.Windows.Automation.Peers;

using FennoRa;

using System.Windows;
using System.Windows.Controls;


using System;

namespace FennoRa.Automation
{
	/// <summary>   
	/// Exposes <see cref="DataGridCell" /> types to UI Automation.   
	/// </summary>
	public class DataGridCellPresenterAutomationPeer : FrameworkElementAutomationPeer
	{
		private object _owner;

		/// <summary>
		/// Initializes a new instance of the <see cref="DataGridCellPresenterAutomationPeer" /> class.
		/// </summary>
		/// <param name="owner">The element associated with this automation peer.</param>
		public DataGridCellPresenterAutomationPeer(FrameworkElement owner)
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
			return "DataGridCellPresenter";
		}

		/// <summary>
		/// Gets the name of the element associated with this automation peer.
		/// </summary>
		/// <returns>
		/// Name of the element associated with this automation peer.
		/// </returns>
		protected override string GetNameCore()
		{
			string name = base.GetNameCore();
			// An explicit name wins; the label and then the position are only fallbacks, tried in
			// that order.
			if (string.IsNullOrEmpty(name))
			{
				var labeledBy = GetLabeledByCore();
				if (labeledBy != null)
				{
					name = labeledBy.GetName();
				}
				// The owner is read through dynamic, so a missing Row or Column member fails at
				// run time, not at compile time.
				if (string.IsNullOrEmpty(name) && ((dynamic)_owner).Row != null && ((dynamic)_owner).Column != null)
				{
					// Uses the row index and the column's display position, so a column moved to
					// third place reads as "Cell 4,2" for row 4.
					name = string.Format("Cell {0},{1}", ((dynamic)_owner).Row.Index,
								 ((dynamic)_owner).Column.DisplayIndex);
				}
			}
			return name;
		}
	}
}

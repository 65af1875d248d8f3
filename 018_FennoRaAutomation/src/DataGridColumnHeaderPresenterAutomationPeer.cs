/*
 * Automation peer that reports a data grid column header presenter as a Header control. Its name
 * comes from the element's own automation name, then the peer of the element labeling it, then the
 * column's display index.
 */
using System.Windows;
using System.Windows.Automation.Peers;

namespace FennoRa.Automation
{
	public class DataGridColumnHeaderPresenterAutomationPeer : FrameworkElementAutomationPeer
	{
		/// <summary>
		/// Kept as object and read through dynamic, so Column and DisplayIndex are resolved against
		/// the owner's runtime type.
		/// </summary>
		private object _owner;

		public DataGridColumnHeaderPresenterAutomationPeer( FrameworkElement owner )
			: base( owner )
		{
			_owner = owner;
		}

		protected override string GetClassNameCore()
		{
			return "DataGridColumnHeaderPresenter";
		}

		protected override AutomationControlType GetAutomationControlTypeCore()
		{
			return AutomationControlType.Header;
		}

		protected override string GetNameCore()
		{
			string name = base.GetNameCore();

			if ( string.IsNullOrEmpty( name ) )
			{
				AutomationPeer labeled = GetLabeledByCore();
				if ( labeled != null )
					name = labeled.GetName();

				// Reached only when neither the element nor its labeling peer supplies a name;
				// DisplayIndex 0 gives "Column 0", and an owner whose Column is null gets plain
				// "Column".
				if ( string.IsNullOrEmpty(name) )
				{
					//default: Column + display index of the column. Ex: Column 1
					if ( ( _owner as dynamic ).Column != null )
						name = string.Format( "Column {0}", ( _owner as dynamic ).Column.DisplayIndex );
					else
						name = "Column"; //Row header doesn't have any column, then name = default Column
				}
			}

			return name;
		}
	}
}

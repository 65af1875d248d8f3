/*
 * Automation peer that reports a data grid row header presenter as a Header control, named from
 * its own automation name, then its labeling element's peer, then the row's Index.
 */
using System.Windows;
using System.Windows.Automation.Peers;

namespace FennoRa.Automation
{
	public class DataGridRowHeaderPresenterAutomationPeer : FrameworkElementAutomationPeer
	{
		private object _owner;

		public DataGridRowHeaderPresenterAutomationPeer( FrameworkElement owner )
			: base( owner )
		{
			_owner = owner;
		}

		protected override string GetClassNameCore()
		{
			return "DataGridRowHeaderPresenter";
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

				// Reads Row.Index through dynamic binding on the owner's runtime type, so Index 4
				// gives "Row 4"; with a null Row the name is left null or empty, with no plain
				// "Row" fallback.
				if ( string.IsNullOrEmpty( name ) )
				{
					//default: Row + index of the row. Ex: Row 1
					if ( ( _owner as dynamic ).Row != null )
						name = string.Format( "Row {0}", ( _owner as dynamic ).Row.Index );
				}
			}

			return name;
		}
	}
}

/*
 * Contract for a floatie host that wraps a Control, can be shown or hidden, and reports whether it
 * is active and visible, plus its form, location, opacity and designer event service.
 */
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace C1.Util.Design.Floaties
{
	internal interface IFloatieHost
	{
		Control Control
		{
			get;
		}

		[SpecialName]
		bool IsActive();

		[SpecialName]
		Form HostForm();

		[SpecialName]
		Point Location();

		[SpecialName]
		double Opacity();

		void Show();

		void Hide();

		[SpecialName]
		bool IsVisible();

		[SpecialName]
		IDesignerEventService DesignerEventService();
	}
}

/*
 * Exposes one target both as a WinForms Control and as an IComponent.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace C1.Util.Design.Floaties
{
	internal interface IFloatieTarget
	{
		[SpecialName]
		Control TargetControl();

		[SpecialName]
		IComponent TargetComponent();
	}
}

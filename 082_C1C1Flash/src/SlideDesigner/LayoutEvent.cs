using System;
using System.Windows.Forms;

namespace C1.C1Flash.SlideDesigner
{
	/// <summary>
	/// Represents the method that will handle the LayoutEvent event.
	/// </summary>
	[Serializable]
	internal delegate void LayoutEventHandler(object sender, LayoutEventArgs e);
}

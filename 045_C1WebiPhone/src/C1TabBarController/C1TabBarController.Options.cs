using System;
using System.Runtime.InteropServices;

namespace C1.Web.iPhone.C1TabBarController
{
	/// <summary>
	/// Represents the method that will handle the <see cref="C1TabBarController.C1SelectedIndexChanged"/> event of a <see cref="C1TabBarController"/>.
	/// </summary>
	[Serializable]
	[ComVisible(true)]
	public delegate void C1SelectedIndexChangedEventHandler(C1SelectedIndexChangedEventArgs e);

	/// <summary>
	/// Specifies how <see cref="C1TabBarController"/> manages opposite orientation views scrolling.
	/// </summary>
	public enum MultiViewBehaviorMode
	{
		/// <summary>
		/// Allow to scroll <see cref="C1TabBarController"/> views with configured navigation list or not. 
		/// Allows optimization of horizontal orientation appearance on devices with smaller screens (like iPhone). 
		/// </summary>
		Auto,
		
		/// <summary>
		/// Scroll <see cref="C1TabBarController"/> view on horizontal orientation only when swiping.
		/// </summary>
		Gesture
	}
}

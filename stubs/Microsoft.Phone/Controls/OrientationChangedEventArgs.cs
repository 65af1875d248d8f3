// Stand-in for the phone platform's Microsoft.Phone.Controls.OrientationChangedEventArgs: the
// orientation that a frame or page has taken.
using System;

namespace Microsoft.Phone.Controls
{
	public class OrientationChangedEventArgs : EventArgs
	{
		public OrientationChangedEventArgs(PageOrientation orientation)
		{
			Orientation = orientation;
		}

		public PageOrientation Orientation { get; private set; }
	}
}

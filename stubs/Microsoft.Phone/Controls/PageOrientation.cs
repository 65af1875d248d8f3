// Stand-in for the phone platform's Microsoft.Phone.Controls.PageOrientation: the orientations a
// page can take; the specific ones hold the flag of their kind (Portrait or Landscape).
using System;

namespace Microsoft.Phone.Controls
{
	[Flags]
	public enum PageOrientation
	{
		None = 0,
		Portrait = 1,
		Landscape = 2,
		PortraitUp = 5,
		PortraitDown = 9,
		LandscapeLeft = 18,
		LandscapeRight = 34,
	}
}

// Stand-in for the phone platform's Microsoft.Phone.Shell.IApplicationBar: the bar of icon buttons
// at the bottom of a page (PhoneApplicationPage.ApplicationBar).
using System.Collections;

namespace Microsoft.Phone.Shell
{
	public interface IApplicationBar
	{
		bool IsVisible { get; set; }

		IList Buttons { get; }
	}
}

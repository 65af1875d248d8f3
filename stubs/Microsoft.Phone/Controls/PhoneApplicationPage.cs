// Stand-in for the phone platform's Microsoft.Phone.Controls.PhoneApplicationPage: a page with an
// application bar, told of the back key by its frame (PhoneApplicationFrame).
using System;
using System.ComponentModel;
using System.Windows.Controls;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
	public class PhoneApplicationPage : Page
	{
		public IApplicationBar ApplicationBar { get; set; }

		public PageOrientation Orientation { get; internal set; }

		public event EventHandler<CancelEventArgs> BackKeyPress;

		protected internal virtual void OnBackKeyPress(CancelEventArgs e)
		{
			if (BackKeyPress != null)
				BackKeyPress(this, e);
		}
	}
}

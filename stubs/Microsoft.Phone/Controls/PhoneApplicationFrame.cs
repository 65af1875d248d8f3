// Stand-in for the phone platform's Microsoft.Phone.Controls.PhoneApplicationFrame: the root visual
// of a phone application, a navigation frame that shows the current page. The device's orientation
// sensor is not rebuilt: the orientation is set, and changing it raises OrientationChanged. The
// hardware back key is the keyboard's browser-back key: it raises BackKeyPress on the frame, then
// on the page, and goes back when no handler cancels it.
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace Microsoft.Phone.Controls
{
	public class PhoneApplicationFrame : Frame
	{
		private PageOrientation _orientation = PageOrientation.PortraitUp;

		public PageOrientation Orientation
		{
			get { return _orientation; }
			set
			{
				if (_orientation == value)
					return;
				_orientation = value;
				var page = Content as PhoneApplicationPage;
				if (page != null)
					page.Orientation = value;
				if (OrientationChanged != null)
					OrientationChanged(this, new OrientationChangedEventArgs(value));
			}
		}

		public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

		public event EventHandler<CancelEventArgs> BackKeyPress;

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled || e.Key != Key.BrowserBack)
				return;
			e.Handled = true;
			var args = new CancelEventArgs();
			if (BackKeyPress != null)
				BackKeyPress(this, args);
			var page = Content as PhoneApplicationPage;
			if (!args.Cancel && page != null)
				page.OnBackKeyPress(args);
			if (!args.Cancel && CanGoBack)
				GoBack();
		}
	}
}

// Stand-in for the phone platform's Microsoft.Phone.Shell.SystemTray: whether the status bar at the
// top of the screen shows. A desktop window has none, so the value is only kept.
namespace Microsoft.Phone.Shell
{
	public static class SystemTray
	{
		private static bool _isVisible = true;

		public static bool IsVisible
		{
			get { return _isVisible; }
			set { _isVisible = value; }
		}
	}
}

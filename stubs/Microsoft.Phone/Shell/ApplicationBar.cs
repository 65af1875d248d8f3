// Stand-in for the phone platform's Microsoft.Phone.Shell.ApplicationBar: the application bar that a
// page is given, holding its icon buttons. The shell draws it, not the page, and it is not rebuilt.
using System.Collections;

namespace Microsoft.Phone.Shell
{
	public class ApplicationBar : IApplicationBar
	{
		private readonly ArrayList _buttons = new ArrayList();

		public ApplicationBar()
		{
			IsVisible = true;
		}

		public bool IsVisible { get; set; }

		public IList Buttons
		{
			get { return _buttons; }
		}
	}
}

// Stand-in for the phone platform's Microsoft.Phone.Shell.ApplicationBarIconButton: a button of the
// application bar; the shell raises Click when it is pressed (PerformClick here).
using System;

namespace Microsoft.Phone.Shell
{
	public class ApplicationBarIconButton
	{
		public ApplicationBarIconButton()
		{
			IsEnabled = true;
		}

		public ApplicationBarIconButton(Uri iconUri) : this()
		{
			IconUri = iconUri;
		}

		public Uri IconUri { get; set; }

		public string Text { get; set; }

		public bool IsEnabled { get; set; }

		public event EventHandler Click;

		public void PerformClick()
		{
			if (IsEnabled && Click != null)
				Click(this, EventArgs.Empty);
		}
	}
}

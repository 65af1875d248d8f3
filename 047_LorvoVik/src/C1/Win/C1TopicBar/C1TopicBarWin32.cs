using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace C1.Win.C1TopicBar
{
	/// <summary>
	/// The Win32 structures and system settings that the topic bar reads, in managed code: the
	/// settings come from <see cref="SystemInformation"/>, so the bar runs where user32 is absent.
	/// </summary>
	internal static class C1TopicBarWin32
	{
		private const int SPI_GETMENUANIMATION = 0x1002;

		/// <summary>
		/// A Win32 rectangle (left, top, right, bottom), as the theme API takes it.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct RECT
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;

			public RECT(Rectangle rc)
			{
				Left = rc.Left;
				Top = rc.Top;
				Right = rc.Right;
				Bottom = rc.Bottom;
			}
		}

		/// <summary>
		/// Reads a system setting into <paramref name="value"/>; returns false, leaving it
		/// unchanged, for a setting that is not read here.
		/// </summary>
		internal static bool SystemParametersInfo(int action, int param, ref bool value, int winIni)
		{
			if (action != SPI_GETMENUANIMATION)
				return false;
			value = SystemInformation.IsMenuAnimationEnabled;
			return true;
		}
	}
}

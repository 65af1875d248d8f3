/*
 * Constructs the player: it sets the default style key, hooks the load, enable and mouse enter and
 * leave handlers, then builds the media element, item view and timers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Runtime.CompilerServices;

namespace FennoRa.MediaPlayer
{
	public partial class C1MediaPlayer
	{
		public C1MediaPlayer()
		{
			DefaultStyleKey = typeof(C1MediaPlayer);
			Loaded += this_Loaded;
			IsEnabledChanged += this_IsEnabledChanged;
			this.MouseEnter += C1Control_MouseEnter;
			this.MouseLeave += C1Control_MouseLeave;
			SetCustomDefaultValues();
		}
	}
}

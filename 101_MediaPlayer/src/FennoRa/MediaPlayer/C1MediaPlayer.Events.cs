/*
 * Keeps the visual states in step with loading, enabling and hovering. Loading snaps all three
 * state groups, and mouse enter or leave toggles IsMouseOver only when the pointer reported is a
 * mouse.
 */
using System.Windows;
using System.Windows.Input;

namespace FennoRa.MediaPlayer
{
    public partial class C1MediaPlayer
    {
		private void this_Loaded(object sender, RoutedEventArgs e)
		{
			ChangeVisualStateIdle(false);
			ChangeVisualStateMedia(false);
			ChangeVisualStateCommon(false);
		}
		private void this_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Disabling clears hover, so on re-enabling the control lands in Normal rather than
			// MouseOver.
			if (!this.IsEnabled)
			{
				this.IsMouseOver = false;
			}
			ChangeVisualStateCommon(true);
		}
		private void C1Control_MouseLeave(object sender, MouseEventArgs e)
		{
			if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Mouse)
			{
				this.IsMouseOver = false;
			}
		}
		private void C1Control_MouseEnter(object sender, MouseEventArgs e)
		{
			if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Mouse)
			{
				this.IsMouseOver = true;
			}
		}
    }
}

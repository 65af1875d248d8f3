/*
 * Draws combo buttons, push buttons, checkboxes, tree glyphs, header cells and edit borders with
 * visual-style renderers when Application.RenderWithVisualStyles is true, and otherwise with
 * ControlPaint or Win32.DrawBorder3D. The draw methods return true when the visual-style branch
 * was taken, and false after classic drawing or when nothing was drawn. Dispose and Close are
 * empty, so an instance holds nothing to release and needs no call order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.C1Flash.Util
{
    internal class XpTheme : IDisposable
    {
		internal XpTheme()
		{
		}

        void IDisposable.Dispose()
        {
        }

		// Test if XP visual styles are supported
		internal bool Enabled
		{
			// Read on every access, so the result follows theme changes while the program runs.
			get	{ return Application.RenderWithVisualStyles; }
		}

		// Close XP visual styling
        internal void Close()
        {
        }

		// Paint combo button using Visual Styles
		internal bool DrawComboButton(Graphics g, Rectangle rc, System.Windows.Forms.ButtonState state)
		{
			if (Enabled)
			{
				// Even with styles on, a theme that lacks the drop-down part falls through to
				// ControlPaint and returns false.
				if (ComboBoxRenderer.IsSupported)
				{
					ComboBoxRenderer.DrawDropDownButton(g, rc, System.Windows.Forms.VisualStyles.ComboBoxState.Normal);
					return true;
				}
			}

			ControlPaint.DrawComboButton(g, rc, state);
			return false;
		}

		// Paint button using Visual Styles
		internal bool DrawButton(Graphics g, Rectangle rc, ButtonState state)
		{
			if (this.Enabled)
			{
				// Pressed state
				System.Windows.Forms.VisualStyles.PushButtonState bs = System.Windows.Forms.VisualStyles.PushButtonState.Normal;

				// Pushed maps to Pressed and Flat to Hot. Every other state stays Normal.
				switch (state)
				{
					case ButtonState.Pushed:
						bs = System.Windows.Forms.VisualStyles.PushButtonState.Pressed;
						break;

					case ButtonState.Flat:
						bs = System.Windows.Forms.VisualStyles.PushButtonState.Hot;
						break;
				}

				ButtonRenderer.DrawButton(g, rc, bs);
				return true;
			}

			// Visual Styles not available -- use classic GDI drawing
			ControlPaint.DrawButton(g, rc, state);
			return false;
		}

		// Paint checkbox using Visual Styles
		internal bool DrawCheckbox(Graphics g, Rectangle rc, CheckState cs)
		{
			// Checked state
			if (Enabled)
			{
				// Themed checkboxes draw at their natural glyph size from the top-left of rc, so
				// the rectangle's size is not used.
				switch (cs)
				{
					case CheckState.Checked:
						// Themed checkboxes are drawn at the location of rc.
						CheckBoxRenderer.DrawCheckBox(g, rc.Location, System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal);
						break;

					case CheckState.Indeterminate:
						CheckBoxRenderer.DrawCheckBox(g, rc.Location, System.Windows.Forms.VisualStyles.CheckBoxState.MixedNormal);
						break;

					case CheckState.Unchecked:
						CheckBoxRenderer.DrawCheckBox(g, rc.Location, System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
						break;
				}

				return true;
			}

			// Visual Styles not available -- use classic GDI drawing
			ButtonState bs = ButtonState.Normal;
			// On the classic path, Checked maps to Checked and Indeterminate to Inactive.
			// Unchecked stays Normal.
			if (cs == CheckState.Checked)
				bs = ButtonState.Checked;
			if (cs == CheckState.Indeterminate)
				bs = ButtonState.Inactive;

			ControlPaint.DrawCheckBox(g, rc, bs);
			return false;
		}

		// Paint tree collapse/expand button using Visual Styles
		internal bool DrawTreeButton(Graphics g, Rectangle rc, bool collapsed)
		{
			if (Enabled)
			{
				System.Windows.Forms.VisualStyles.VisualStyleElement element =
					(collapsed) ? System.Windows.Forms.VisualStyles.VisualStyleElement.TreeView.Glyph.Closed :
					System.Windows.Forms.VisualStyles.VisualStyleElement.TreeView.Glyph.Opened;
				// This check prevents constructing a VisualStyleRenderer for an undefined element,
				// since that constructor throws.
				if (System.Windows.Forms.VisualStyles.VisualStyleRenderer.IsElementDefined(element))
				{
					System.Windows.Forms.VisualStyles.VisualStyleRenderer vsr = new System.Windows.Forms.VisualStyles.VisualStyleRenderer(element);
					// Drawing is limited to the current clip bounds, truncated to whole pixels.
					vsr.DrawBackground(g, rc, Rectangle.Truncate(g.ClipBounds));
					return true;
				}
			}

			// Returns false when the themed glyph was not drawn, and with visual styles off
			// nothing is drawn at all.
			return false;
		}

		// Paint column header using Visual Styles
		internal bool DrawHeader(Graphics g, Rectangle rc, Brush br, Border3DStyle bs, int state)
		{
			if (Enabled)
			{
				// A state of 1 selects the normal header look; any other value selects the hot
				// look.
				System.Windows.Forms.VisualStyles.VisualStyleElement element =
					(state == 1) ? System.Windows.Forms.VisualStyles.VisualStyleElement.Header.Item.Normal :
					System.Windows.Forms.VisualStyles.VisualStyleElement.Header.Item.Hot;
				if (System.Windows.Forms.VisualStyles.VisualStyleRenderer.IsElementDefined(element))
				{
					System.Windows.Forms.VisualStyles.VisualStyleRenderer vsr = new System.Windows.Forms.VisualStyles.VisualStyleRenderer(element);
					vsr.DrawBackground(g, rc, Rectangle.Truncate(g.ClipBounds));
				}

				// Returns true whenever styles are on, even if the element is undefined and
				// nothing was drawn. In that case br and bs are ignored.
				return true;
			}

			if (br != null)
				g.FillRectangle(br, rc);

			// Adjust is skipped because Win32.DrawBorder3D has no case for it and would throw.
			if (bs != Border3DStyle.Adjust)
				Win32.DrawBorder3D(g, rc, bs);

			return false;
		}

		// Paint editbox border using Visual Styles
		internal bool DrawBorder(Graphics g, Rectangle rc, bool enabled)
		{
			if (Enabled)
			{
                System.Windows.Forms.VisualStyles.VisualStyleElement element =
                    (enabled) ? System.Windows.Forms.VisualStyles.VisualStyleElement.TextBox.TextEdit.Normal :
                    System.Windows.Forms.VisualStyles.VisualStyleElement.TextBox.TextEdit.Disabled;
                if (System.Windows.Forms.VisualStyles.VisualStyleRenderer.IsElementDefined(element))
				{
                    System.Windows.Forms.VisualStyles.VisualStyleRenderer vsr = new System.Windows.Forms.VisualStyles.VisualStyleRenderer(element);
					// The border takes the theme's own border color, from the Disabled element
					// when enabled is false.
					Color c = vsr.GetColor(System.Windows.Forms.VisualStyles.ColorProperty.BorderColor);
					ControlPaint.DrawBorder(g, rc, c, ButtonBorderStyle.Solid);
				}

				return true;
			}

			// The classic fallback uses WindowFrame for both enabled and disabled boxes.
			ControlPaint.DrawBorder(g, rc, SystemColors.WindowFrame, ButtonBorderStyle.Solid);
			return false;
		}
	}
}

/*
 * Draws combo buttons, push buttons, check boxes, tree glyphs, headers and borders with
 * visual-style renderers when the application renders with visual styles, and otherwise with
 * ControlPaint or Win32.DrawBorder3D. A Draw method returns true when its themed branch ran and
 * false for the classic branch; DrawTreeButton also returns false when it drew nothing. The class
 * has no fields, so construction, Dispose and Close do no work.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using C1.C1Flash.Util;

namespace C1.C1Flash.Util
{
	internal class XpTheme : IDisposable
	{
		internal XpTheme()
		{
		}

		#region IDisposable Members

		void IDisposable.Dispose()
		{
		}

		#endregion

		// check whether we're enabled
		internal bool Enabled
		{
			// Read on every call, so a change of theme while the program runs is seen without
			// creating a new instance.
			get { return Application.RenderWithVisualStyles; }
		}
		// close the theme
		internal void Close()
		{
		}

		// drawing functions:

		internal bool DrawComboButton(Graphics g, Rectangle rc, ButtonState state)
		{
			// The themed branch always passes ComboBoxState.Normal, so the state argument only
			// affects the ControlPaint branch.
			if (this.Enabled && ComboBoxRenderer.IsSupported)
			{
				ComboBoxRenderer.DrawDropDownButton(g, rc, System.Windows.Forms.VisualStyles.ComboBoxState.Normal);
				return true;
			}
			else
			{
				ControlPaint.DrawComboButton(g, rc, state);
			}
			return false;
		}
		internal bool DrawButton(Graphics g, Rectangle rc, ButtonState state)
		{
			if (this.Enabled)
			{
				System.Windows.Forms.VisualStyles.PushButtonState styleState = System.Windows.Forms.VisualStyles.PushButtonState.Normal;
				// Pushed maps to Pressed and Flat maps to Hot; every other ButtonState draws as
				// Normal.
				switch (state)
				{
					case ButtonState.Pushed:
						styleState = System.Windows.Forms.VisualStyles.PushButtonState.Pressed;
						break;
					case ButtonState.Flat:
						styleState = System.Windows.Forms.VisualStyles.PushButtonState.Hot;
						break;
				}
				ButtonRenderer.DrawButton(g, rc, styleState);
				return true;
			}
			else
			{
				ControlPaint.DrawButton(g, rc, state);
			}
			return false;
		}
		internal bool DrawCheckbox(Graphics g, Rectangle rc, CheckState cs)
		{
			if (this.Enabled)
			{
				// A themed check box is drawn at rc.Location at the renderer's own glyph size; the
				// classic branch scales to fill all of rc.
				switch (cs)
				{
					case CheckState.Checked:
						// Themed check boxes are drawn at the location of rc.
						System.Windows.Forms.CheckBoxRenderer.DrawCheckBox(g, rc.Location, System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal);
						break;
					case CheckState.Indeterminate:
						System.Windows.Forms.CheckBoxRenderer.DrawCheckBox(g, rc.Location, System.Windows.Forms.VisualStyles.CheckBoxState.MixedNormal);
						break;
					case CheckState.Unchecked:
						System.Windows.Forms.CheckBoxRenderer.DrawCheckBox(g, rc.Location, System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
						break;
				}
				return true;
			}
			else
			{
				// The classic branch has no mixed state, so Indeterminate is shown as Inactive.
				ButtonState state = ButtonState.Normal;
				if (cs == CheckState.Checked)
					state = ButtonState.Checked;
				if (cs == CheckState.Indeterminate)
					state = ButtonState.Inactive;
				ControlPaint.DrawCheckBox(g, rc, state);
			}
			return false;
		}
		internal bool DrawTreeButton(Graphics g, Rectangle rc, bool collapsed)
		{
			if (this.Enabled)
			{
				System.Windows.Forms.VisualStyles.VisualStyleElement element = collapsed ? 
					System.Windows.Forms.VisualStyles.VisualStyleElement.TreeView.Glyph.Closed :
					System.Windows.Forms.VisualStyles.VisualStyleElement.TreeView.Glyph.Opened;
				// The check comes first because a VisualStyleRenderer cannot be built for an
				// element the current theme does not define.
				if (System.Windows.Forms.VisualStyles.VisualStyleRenderer.IsElementDefined(element))
				{
					System.Windows.Forms.VisualStyles.VisualStyleRenderer renderer = new System.Windows.Forms.VisualStyles.VisualStyleRenderer(element);
					// ClipBounds is a RectangleF, so it is truncated to whole pixels for the
					// renderer's clip.
					renderer.DrawBackground(g, rc, Rectangle.Truncate(g.ClipBounds));
					return true;
				}
			}
			// This returns false when no themed glyph was drawn.
			return false;
		}
		internal bool DrawHeader(Graphics g, Rectangle rc, Brush br, Border3DStyle bs, int state)
		{
			if (this.Enabled)
			{
				// State 1 selects the Normal header item, and any other value selects Hot.
				System.Windows.Forms.VisualStyles.VisualStyleElement element = state == 1 ? 
					System.Windows.Forms.VisualStyles.VisualStyleElement.Header.Item.Normal :
					System.Windows.Forms.VisualStyles.VisualStyleElement.Header.Item.Hot;
				if (System.Windows.Forms.VisualStyles.VisualStyleRenderer.IsElementDefined(element))
				{
					System.Windows.Forms.VisualStyles.VisualStyleRenderer renderer = new System.Windows.Forms.VisualStyles.VisualStyleRenderer(element);
					renderer.DrawBackground(g, rc, Rectangle.Truncate(g.ClipBounds));
				}
				// Returns true even when the theme does not define the element and nothing was
				// drawn.
				return true;
			}
			else
			{
				if (br != null)
				{
					g.FillRectangle(br, rc);
				}
				// Adjust means no border at all; any other style goes to DrawBorder3D.
				if (bs != Border3DStyle.Adjust)
				{
					Win32.DrawBorder3D(g, rc, bs);
				}
			}
			return false;
		}
		internal bool DrawBorder(Graphics g, Rectangle rc, bool enabled)
		{
			if (this.Enabled)
			{
				System.Windows.Forms.VisualStyles.VisualStyleElement element = enabled ? 
					System.Windows.Forms.VisualStyles.VisualStyleElement.TextBox.TextEdit.Normal : 
					System.Windows.Forms.VisualStyles.VisualStyleElement.TextBox.TextEdit.Disabled;
				if (System.Windows.Forms.VisualStyles.VisualStyleRenderer.IsElementDefined(element))
				{
					System.Windows.Forms.VisualStyles.VisualStyleRenderer renderer = new System.Windows.Forms.VisualStyles.VisualStyleRenderer(element);
					// Only the border color comes from the theme; the line itself is drawn by
					// ControlPaint as a solid one-pixel border.
					Color color = renderer.GetColor(System.Windows.Forms.VisualStyles.ColorProperty.BorderColor);
					ControlPaint.DrawBorder(g, rc, color, ButtonBorderStyle.Solid);
				}
				return true;
			}
			else
			{
				// draw flat border
				ControlPaint.DrawBorder(g, rc, SystemColors.WindowFrame, ButtonBorderStyle.Solid);
			}
			return false;
		}
	}
}

/*
 * Color drop-down tools for the rich text box. C1ColorTool shows one Proxy as both content and
 * header. Picking a solid brush through the proxy's Selection applies it and stores it as
 * LastSelection, and checking the proxy reapplies that stored brush. Every application goes
 * through OnBrushSelected, which trims the selection and calls the subclass's SetValue for each
 * edit range inside one history group. C1BorderColorTool is the variant that sets border brushes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FennoRa.RichTextBox.Resources;

namespace FennoRa.RichTextBox
{
	public abstract class C1ColorTool : FennoRa.Toolbar.C1ToolbarDropDown
	{
		#region ** options

		public Brush Brush
		{
			get
			{
				return (Brush)GetValue(BrushProperty);
			}
			set
			{
				SetValue(BrushProperty, value);
			}
		}
		#endregion
		#region ** fields
		/// <summary>
		/// Created once in the constructor and shared by content, header and the open/close
		/// handler, so all of them see the same selection state.
		/// </summary>
		private Proxy _proxy;
		
		#endregion

		#region ** constructor
		public C1ColorTool()
		{
			C1RichTextTool.Initialize(this, RichTextBoxProperty);
			_proxy = new Proxy(this);
			// Mirrors the drop-down state into the proxy; the IsChecked setter suppresses the
			// proxy's change callback, so this write never reapplies a brush.
			IsDropDownOpenChanged += (s, e) =>
			{
				_proxy.IsChecked = IsDropDownOpen;
			};
		}

		#endregion

		#region ** overrides

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			object p = _proxy;
			Content = _proxy;
			Header = p;
		}
		#endregion

		public C1RichTextBox RichTextBox
		{
			get
			{
				return (C1RichTextBox)GetValue(RichTextBoxProperty);
			}
			set
			{
				SetValue(RichTextBoxProperty, value);
			}
		}
		#region ** implementation



		/// <summary>
		/// Does nothing without an attached box. The brush, which may be null when reapplying
		/// before any pick, is passed to SetValue unchanged.
		/// </summary>
		private void OnBrushSelected(Brush brush)
		{
			if (this.RichTextBox == null)
				return;
			using (new Documents.DocumentHistoryGroup(RichTextBox.DocumentHistory))
			{
				var range = this.RichTextBox.Selection;
				// split out of scope characters
				range.TrimRuns();
				RichTextBox.Selection = range;

				foreach (var r in range.EditRanges)
				{
					SetValue(r, brush);
				}
				RichTextBox.Focus();
			}
		}
		
		protected abstract void SetValue(Documents.C1TextRange range, Brush brush);

        /// <summary>
        /// Changing Brush only updates the proxy's LastSelection, so it alters which brush a check
        /// reapplies without touching the document.
        /// </summary>
        public static readonly DependencyProperty BrushProperty = DependencyProperty.Register(
    "Brush",
    typeof(Brush),
    typeof(C1ColorTool),
    new PropertyMetadata(new PropertyChangedCallback((d, a) =>
    {
        var ct = (C1ColorTool)d;
        // pass it in to the proxy, which knows which brush to use.
        ct._proxy.SetValue(Proxy.LastSelectionProperty, a.NewValue);

    }))
);

        public static readonly DependencyProperty RichTextBoxProperty = C1RichTextTool.RegisterProperty(typeof(C1ColorTool));

		/// <summary>
		/// Enumerates lazily, so each read builds new brushes. The sequence holds 10 base colors,
		/// then 5 shade rows of those 10 (50 more), then 10 fixed colors, giving 70 brushes in that
		/// order.
		/// </summary>
		internal static IEnumerable<Brush> Brushes
		{
			get
			{
				return GenerateLuminance(
					new Color[] { Rgb(0xffffff), Rgb(0x0), Rgb(0xeeece1), Rgb(0x1f497d), Rgb(0x4f81bd),   Rgb(0xc0504d),   Rgb(0x9bbb59),   Rgb(0x8064a2),   Rgb(0x4bacc6),   Rgb(0xf79646) }
					)
						.Concat(new Color[] {
						
						  Rgb(0xC00000),
						  Rgb(0xFF0000),
						  Rgb(0xFFC000),
						  Rgb(0xFFFF00),
						  Rgb(0x92D050),
						  Rgb(0x00B050),
						  Rgb(0x00B0F0),
						  Rgb(0x0070C0),
						  Rgb(0x002060),
						  Rgb(0x7030A0),
						
						})
						.Select(c =>
						{
							// create a brush for each color
							Brush b = new SolidColorBrush(c);
							return b;
						});
			}
		}

		/// <summary>
		/// Each row recolors every base color to one lightness level; the levels drop from 0xEB to
		/// 0x4F out of 255, so the rows run from light to dark.
		/// </summary>
		private static IEnumerable<Color> GenerateLuminance(IEnumerable<Color> baseColors)
		{
			var lums = new[] { 0xEB, 0xD8, 0xC5, 0x77, 0x4F };
			return baseColors.Concat(lums.SelectMany(lum =>
				baseColors.Select(c => ChangeColorLuminance(c, lum))
			));
		}

		/// <summary>
		/// Splits a 0xRRGGBB integer into opaque color bytes; for example, 0x123456 gives R=0x12,
		/// G=0x34, B=0x56.
		/// </summary>
		private static Color Rgb(int rgb)
		{
			var r = (byte)((rgb & 0xFF0000) >> 16);
			var g = (byte)((rgb & 0xFF00) >> 8);
			var b= (byte)(rgb & 0xFF);

			return Color.FromArgb(0xFF, r,g,b);
		}

		/// <summary>
		/// Keeps the color's hue and saturation and replaces its lightness with newLum/255.
		/// Example: for red (255,0,0), hue is 0 and saturation is 1. With newLum 0x77, lightness is
		/// about 0.467, which gives temp1 ≈ 0.933, temp2 = 0 and the result (238,0,0). Grays get
		/// saturation 0, so every channel becomes newLum; for example, white at 0xC5 gives
		/// (197,197,197).
		/// </summary>
		private static Color ChangeColorLuminance(Color rgbColor, double newLum)
		{
			var r = rgbColor.R;
			var g = rgbColor.G;
			var b = rgbColor.B;
			double min;
			double max;
			double h;
			double hueVal;
			double l;
			double s;
			double rValue;
			double gValue;
			double bValue;
			min = r < g ? r < b ? r : b : g < b ? g : b;
			max = r > g ? r > b ? r : b : g > b ? g : b;
			hueVal = 0;

			if (max == min)
			{
				hueVal = 240; // hue is undefined when max == min
			}
			else
			{
				if (max == r)
				{
					hueVal = 60d * (g - b) / (max - min);
					if (g < b)
					{
						hueVal += 360d;
					}
				}
				else
				{
					if (max == g)
					{
						hueVal = (60d * (b - r) / (max - min)) + 120d;
					}
					else
					{
						if (max == b)
						{
							hueVal = (60d * (r - g) / (max - min)) + 240d;
						}
					}
				}
			}

			// Input lightness on a 0 to 1 scale; it only picks the saturation formula before being
			// replaced by the target lightness.
			l = ((min + max) / 510d);

			if (max == min)
			{
				s = 0;
			}
			else
			{
				if (l <= 0.5)
				{
					s = (max - min) / (max + min);
				}
				else
				{
					s = (max - min) / (510d - max - min);
				}
			}

			
			h = hueVal / 360d;
			l = (newLum / 255d);
			// temp1 and temp2 are the upper and lower channel bounds of HSL-to-RGB conversion.
			// Red's hue is shifted by +1/3 and blue's by -1/3, each wrapped back into 0 to 1.
			double temp1 = l < 0.5 ? l * (s + 1d) : l + s - l * s;
			double temp2 = l + l - temp1;
			double tempr = h + .3333333333333333;
			if (tempr > 1d)
			{
				--tempr;
			}
			double tempg = h;
			double tempb = h - .3333333333333333;
			if (tempb < 0d)
			{
				++tempb;
			}
			// The same ramp is used for each channel: it rises from temp2 to temp1 below 1/6,
			// stays at temp1 up to 1/2, falls back to temp2 by 2/3, and stays at temp2 beyond
			// that.
			if (tempr < .1666666666666666666666666666666666666666666)
			{
				tempr = (temp1 - temp2) * tempr * 6d + temp2;
			}
			else if (tempr < 0.5)
			{
				tempr = temp1;
			}
			else if (tempr < .666666666666666666666666666666666666666666666666666)
			{
				tempr = (temp1 - temp2) * (0.666666666666666666666666666666666666 - tempr) * 6d + temp2;
			}
			else
			{
				tempr = temp2;
			}
			if (tempg < .1666666666666666666666666666666666666666666)
			{
				tempg = (temp1 - temp2) * tempg * 6d + temp2;
			}
			else if (tempg < 0.5)
			{
				tempg = temp1;
			}
			else if (tempg < .666666666666666666666666666666666666666666666666666)
			{
				tempg = (temp1 - temp2) * (.666666666666666666666666666666666666666666666666666 - tempg) * 6d + temp2;
			}
			else
			{
				tempg = temp2;
			}
			if (tempb < .1666666666666666666666666666666666666666666)
			{
				tempb = (temp1 - temp2) * tempb * 6d + temp2;
			}
			else if (tempb < 0.5)
			{
				tempb = temp1;
			}
			else if (tempb < .666666666666666666666666666666666666666666666666666)
			{
				tempb = (temp1 - temp2) * (.666666666666666666666666666666666666666666666666666 - tempb) * 6d + temp2;
			}
			else
			{
				tempb = temp2;
			}

			rValue = tempr;
			gValue = tempg;
			bValue = tempb;

			return Color.FromArgb(0xFF, Convert.ToByte(rValue * 255d), Convert.ToByte(gValue * 255d), Convert.ToByte(bValue * 255d));
		}
		#endregion

		private void OnIsDropDownOpenChanged(object s, PropertyChangedEventArgs<bool> e)
		{
			_proxy.IsChecked = IsDropDownOpen;
		}

		public class Proxy : DependencyObject
		{
			// have to do this because the ColorPicker doesn't expose a way to repeatedly set
			// the control showing the last selection, so we have to do it ourselves.
			// doing it ourselves also hears the click irrespective of IsChecked or the SelectedBrush
			// changing (which it doesn't if the brush is the same, so we can't do it that way)
            internal Proxy(C1ColorTool tool)
			{
				_tool = tool;
				SetValue(ItemsProperty, Brushes);
			}
			/// <summary>
			/// True only while the tool pushes its open state in, so OnIsCheckedChanged can tell
			/// that write apart from a user toggle.
			/// </summary>
			private bool _ignoreIsChecked;
			private C1ColorTool _tool;
			
			private static readonly DependencyProperty ItemsProperty = DependencyProperty.Register(
						"Items", typeof(IEnumerable<Brush>), typeof(Proxy),
						new PropertyMetadata(null)
						);

			internal bool IsChecked
			{
				set
				{
					// because of the way toolbars work internally we can get a write here
					// even when Proxy didn't change the state. 
					_ignoreIsChecked = true;
					SetValue(IsCheckedProperty, value);
					_ignoreIsChecked = false;
				}
			}

			private static readonly DependencyProperty SelectionProperty = DependencyProperty.Register(
						"Selection", typeof(Brush), typeof(Proxy),
						new PropertyMetadata(null, new PropertyChangedCallback(OnSelectionChanged))
						);

			/// <summary>
			/// The brush that checking reapplies; it is set by each solid-brush pick and by the
			/// tool's Brush property.
			/// </summary>
			internal static readonly DependencyProperty LastSelectionProperty = DependencyProperty.Register(
						"LastSelection", typeof(Brush), typeof(Proxy),
						new PropertyMetadata(null)
						);

			private static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
						"IsChecked", typeof(bool?), typeof(Proxy),
						new PropertyMetadata(null, new PropertyChangedCallback(OnIsCheckedChanged))
						);

			/// <summary>
			/// Only SolidColorBrush values are applied and remembered; any other value still closes
			/// the drop-down. The null reset re-enters this callback once, which merely closes it
			/// again.
			/// </summary>
			private static void OnSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs a)
			{
				var p = (Proxy)d;
				C1ColorTool tool = (C1ColorTool)p._tool;

				if (a.NewValue as SolidColorBrush != null)
				{
					tool.OnBrushSelected((SolidColorBrush)a.NewValue);
 					p.SetValue(LastSelectionProperty, a.NewValue);
				}

				// do this after the event so that the logic in the combo button doesn't run.
				((FennoRa.C1DropDown)tool).IsDropDownOpen = false;
				p.SetValue(SelectionProperty, null); // reset it so we can show the brush button again
			}
			/// <summary>
			/// Checking reapplies LastSelection and then unchecks, which re-enters here with false
			/// and closes the drop-down. The new value is unwrapped with .Value, so it must be true
			/// or false.
			/// </summary>
			private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs a)
			{
				var p = (Proxy)d;
				if (p._ignoreIsChecked)
					return;
				C1ColorTool tool = (C1ColorTool)p._tool;
				
				if (((bool?)a.NewValue).Value)
				{
					tool.OnBrushSelected((Brush)p.GetValue(LastSelectionProperty));
					p.SetValue(IsCheckedProperty, false);
				}
				else
				{
					((FennoRa.C1DropDown)tool).IsDropDownOpen = false;
				}
			}
			
		}
	}

	/// <summary>
	/// Sets the chosen brush as the border brush of each edit range.
	/// </summary>
	public class C1BorderColorTool : C1ColorTool
	{
        public C1BorderColorTool()
		{
            DefaultStyleKey = typeof(C1BorderColorTool);
            ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Paragraph_BorderColor);
		}

        protected override void SetValue(FennoRa.RichTextBox.Documents.C1TextRange range, Brush brush)
        {
            range.BorderBrush = brush;
        }
    }
}

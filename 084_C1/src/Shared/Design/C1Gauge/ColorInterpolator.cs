/*
 * Stores one gradient stop as a color with its channels premultiplied by alpha, plus a position,
 * and blends two stops into a packed 32-bit ARGB value. Blend and BlendPremultiplied pick an
 * easing curve by falloff. They remap t through one of two 1001-entry lookup tables, which the
 * static constructor builds once, and then interpolate linearly. The Blend path returns
 * premultiplied channels, while the BlendPremultiplied path divides the mixed channels by the
 * mixed alpha.
 */
using System;
using System.Drawing;
using C1.Win.C1Gauge;

namespace C1.Shared.Design.C1Gauge
{
	/// <summary>
	/// Interpolates premultiplied colors between two positions.
	/// </summary>
	internal class ColorInterpolator
	{
		/// <summary>
		/// Multiplying a 0..255 alpha by this gives about alpha/255, the premultiply factor.
		/// </summary>
		private const float ByteScale = 0.003921569f;
		internal float Position;
		private uint m_alpha;
		private float m_red;
		private float m_green;
		private float m_blue;
		private static float[] s_smoothTable;
		private static float[] s_sineTable;

		/// <summary>
		/// Both tables map t, sampled in steps of 0.001, to an eased t with fixed ends of 0 and 1.
		/// The smooth curve is an S shape, while the sine curve is steep at both ends and flat at
		/// 0.5 in the middle.
		/// </summary>
		static ColorInterpolator()
		{
			s_smoothTable = new float[1001];
			s_smoothTable[0] = 0f;
			for (int i = 1; i < 1000; i++)
			{
				s_smoothTable[i] = (float)((Math.Sin((0.001 * i - 0.5) * Math.PI) + 1d) * 0.5);
			}
			s_smoothTable[1000] = 1f;
			s_sineTable = new float[1001];
			s_sineTable[0] = 0f;
			for (int i = 1; i < 500; i++)
			{
				s_sineTable[i] = (float)(Math.Sin(0.0031415926535897933 * i) * 0.5);
			}
			for (int i = 500; i < 1000; i++)
			{
				s_sineTable[i] = (float)(Math.Sin((0.001 * i - 1d) * Math.PI) * 0.5 + 1d);
			}
			s_sineTable[1000] = 1f;
		}

		internal ColorInterpolator(Color color, float position)
		{
			Position = position;
			uint argb = (uint)color.ToArgb();
			m_alpha = argb >> 24;
			// Example: alpha 128 and red 200 store an m_red of about 100.4, which Argb rounds to
			// 100.
			float factor = ByteScale * (float)m_alpha;
			m_red = (float)(argb >> 16 & 255u) * factor;
			m_green = (float)(argb >> 8 & 255u) * factor;
			m_blue = (float)(argb & 255u) * factor;
		}

		internal int Argb
		{
			get
			{
				uint alpha = m_alpha << 24;
				uint red = (uint)(m_red + 0.5f) << 16;
				uint green = (uint)(m_green + 0.5f) << 8;
				uint blue = (uint)(m_blue + 0.5f);
				return (int)(alpha | red | green | blue);
			}
		}

		internal int Blend(float t, ColorInterpolator other, C1GaugeValueColorFalloff falloff)
		{
			if (falloff == C1GaugeValueColorFalloff.Linear)
			{
				return LerpLinear(other, t);
			}
			if (falloff == C1GaugeValueColorFalloff.Smooth)
			{
				return LerpSmooth(other, t);
			}
			// Any falloff other than Linear or Smooth takes the sine curve.
			return LerpSine(other, t);
		}

		internal int LerpLinear(ColorInterpolator other, float t)
		{
			float s = 1f - t;
			uint alpha = (uint)(s * (float)m_alpha + t * (float)other.m_alpha + 0.5f) << 24;
			uint red = (uint)(s * m_red + t * other.m_red + 0.5f) << 16;
			uint green = (uint)(s * m_green + t * other.m_green + 0.5f) << 8;
			uint blue = (uint)(s * m_blue + t * other.m_blue + 0.5f);
			return (int)(alpha | red | green | blue);
		}

		internal int LerpSmooth(ColorInterpolator other, float t)
		{
			// t must lie in 0..1, because t*1000 rounded indexes the table; 0.2504 reads entry
			// 250, and a value outside the range falls off the array.
			t = s_smoothTable[(int)(t * 1000f + 0.5f)];
			return LerpLinear(other, t);
		}

		internal int LerpSine(ColorInterpolator other, float t)
		{
			t = s_sineTable[(int)(t * 1000f + 0.5f)];
			return LerpLinear(other, t);
		}

		internal int BlendPremultiplied(float t, ColorInterpolator other, C1GaugeValueColorFalloff falloff)
		{
			if (falloff == C1GaugeValueColorFalloff.Linear)
			{
				return LerpPremultiplied(other, t);
			}
			if (falloff == C1GaugeValueColorFalloff.Smooth)
			{
				return LerpPremultipliedSmooth(other, t);
			}
			return LerpPremultipliedSine(other, t);
		}

		internal int LerpPremultiplied(ColorInterpolator other, float t)
		{
			float s = 1f - t;
			uint alpha = (uint)(s * (float)m_alpha + t * (float)other.m_alpha + 0.5f);
			// Dividing by the mixed alpha undoes premultiplication. Halfway between opaque red
			// (255) and fully transparent, alpha is 128 and red is 127.5*255/128, about 254, so
			// the hue stays. A zero alpha yields zero channels instead of dividing by zero.
			float scale = alpha == 0u ? 0f : 255f / (float)alpha;
			alpha <<= 24;
			uint red = (uint)((s * m_red + t * other.m_red) * scale + 0.5f) << 16;
			uint green = (uint)((s * m_green + t * other.m_green) * scale + 0.5f) << 8;
			uint blue = (uint)((s * m_blue + t * other.m_blue) * scale + 0.5f);
			return (int)(alpha | red | green | blue);
		}

		internal int LerpPremultipliedSmooth(ColorInterpolator other, float t)
		{
			t = s_smoothTable[(int)(t * 1000f + 0.5f)];
			return LerpPremultiplied(other, t);
		}

		internal int LerpPremultipliedSine(ColorInterpolator other, float t)
		{
			t = s_sineTable[(int)(t * 1000f + 0.5f)];
			return LerpPremultiplied(other, t);
		}
	}
}

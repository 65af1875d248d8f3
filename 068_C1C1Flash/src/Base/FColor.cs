/*
 * Pairs a System.Drawing color with a flag that decides whether its alpha byte is serialized. It
 * writes the red, green and blue bytes, then alpha only when the flag is on.
 */
using System;
using System.Drawing;

namespace C1.C1Flash.Base
{
	internal struct FColor : IFSerialize
	{
		public Color Color;
		public bool AlphaOn;

		public FColor(Color color)
		{
			Color = color;
			// This constructor and FromArgb both turn alpha on.
			AlphaOn = true;
		}
		public FColor(Color color, bool alpha)
		{
			Color = color;
			AlphaOn = alpha;
		}
		public static FColor FromArgb(int alpha, int red, int green, int blue)
		{
			Color c = Color.FromArgb(alpha, red, green, blue);
			return new FColor(c);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is FColor)) return false;
			FColor fc = (FColor)obj;
			// Color.Equals also compares named-color state, so a named color and the same ARGB
			// value built with FromArgb are not equal here.
			return (fc.AlphaOn == AlphaOn && fc.Color.Equals(Color));
		}
		public void WriteToSWFStream(FSWFStream stream)
		{
			stream.WriteByte(Color.R);
			stream.WriteByte(Color.G);
			stream.WriteByte(Color.B);
			if (AlphaOn)
			{
				stream.WriteByte(Color.A);
			}
		}
	}
}

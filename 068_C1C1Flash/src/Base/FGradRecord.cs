/*
 * One gradient stop: a ratio held in the range 0..255 together with a color, serialized as the
 * ratio byte followed by the color bytes.
 */
using System;
using System.Drawing;

namespace C1.C1Flash.Base
{
	internal class FGradRecord : IFSerialize
	{
		private uint _ratio;
		private FColor _color;
		public FGradRecord(uint ratio, FColor color)
		{
			// The ratio is written as a single byte, so values above 255 are rejected here and in
			// the setter.
			if (ratio > 255) throw new ArgumentOutOfRangeException(C1.Util.Localization.C1Localizer.GetString("Ratio must be between 0 to 255"));
			_ratio = ratio;
			_color = color;
		}

		public uint Ratio
		{
			get { return _ratio; }
			set
			{
				if (value > 255) throw new ArgumentOutOfRangeException(C1.Util.Localization.C1Localizer.GetString("Ratio must be between 0 to 255"));
				_ratio = value;
			}
		}
		public FColor Color
		{
			get { return _color; }
			set { _color = value; }
		}

		public void WriteToSWFStream(FSWFStream stream)
		{
			stream.WriteByte(_ratio);
			// The number of color bytes depends on the color's AlphaOn flag, 3 or 4.
			_color.WriteToSWFStream(stream);
		}
	}
}

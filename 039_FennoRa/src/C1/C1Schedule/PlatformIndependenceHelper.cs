/*
 * Converts colors between packed 32-bit values, "A,R,G,B" text and System.Windows.Media.Color, and
 * tests for the all-zero color; the methods are independent static helpers with no shared state.
 */
using System.Windows.Media;

namespace C1.C1Schedule
{
	internal static class PlatformIndependenceHelper
	{
		public static Color GetColor(uint color)
		{
			// The top byte is alpha, then red, green and blue, so 0xFF00FF00 gives A=255, R=0,
			// G=255, B=0.
			return Color.FromArgb
				((byte)((color >> 24) & 0xFF), (byte)((color >> 16) & 0xFF), (byte)((color >> 8) & 0xFF), (byte)(color & 0xFF));
		}

		public static bool IsEmptyColor(Color color)
		{
			return (color.A == 0) && (color.R == 0) && (color.G == 0) && (color.B == 0);
		}

        // parser of color in format "A,R,G,B", returns A,R,G,B
        public static Color ParseARGBString(string str)
        {
            int[] parts = { 0, 0, 0, 0 };
            bool isEmpty = true;
            if (!string.IsNullOrEmpty(str))
            {
                string[] strArray = str.Split(new char[] { ',' });
                if ((strArray.Length >= 3) && (strArray.Length <= 4))
                {
                    // Substrings fill parts from the end backwards, so "10,20,30" sets R, G and B
                    // while alpha stays 0; an unparsable substring leaves its part 0 but still
                    // moves i.
                    int i = 3;    // index of part
                    for (int j = strArray.Length - 1; j >= 0; j--)  // index of substring
                    {
                        int h = 0;
                        if (int.TryParse(strArray[j].Trim(), out h))
                        {
                            parts[i] = h;
                            isEmpty = false;
                        }
                        i--;
                    }
                }
            }
            // Null, empty, a wrong part count or no parsable number all end here.
            if (isEmpty)
            {
                return Color.FromArgb(0, 0, 0, 0);
            }
            return Color.FromArgb((byte)parts[0], (byte)parts[1], (byte)parts[2], (byte)parts[3]);
        }
	}
}

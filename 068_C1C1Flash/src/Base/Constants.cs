namespace C1.C1Flash.Base
{
	/// <summary>
	/// Conversions of the 16.16 fixed point numbers that the SWF matrices hold.
	/// </summary>
	internal class Constants
	{
		internal static int FloatToFixed(float value)
		{
			return (int)(value * 0x10000);
		}

		internal static float FixedToFloat(int value)
		{
			return value / (float)0x10000;
		}
	}
}

// Stand-in for the phone platform's Microsoft.Xna.Framework.Input.Touch.GestureSample: one gesture
// read from the touch panel.
namespace Microsoft.Xna.Framework.Input.Touch
{
	public struct GestureSample
	{
		public GestureSample(GestureType gestureType)
			: this()
		{
			GestureType = gestureType;
		}

		public GestureType GestureType { get; private set; }
	}
}

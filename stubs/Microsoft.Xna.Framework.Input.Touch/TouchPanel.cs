// Stand-in for the phone platform's Microsoft.Xna.Framework.Input.Touch.TouchPanel: the queue of
// gestures that the touch screen recognized, of the kinds enabled. The touch device is not rebuilt:
// gestures come in through AddGesture (none do on a desktop), so IsGestureAvailable stays false.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Input.Touch
{
	public static class TouchPanel
	{
		private static readonly Queue<GestureSample> Gestures = new Queue<GestureSample>();

		public static GestureType EnabledGestures { get; set; }

		public static bool IsGestureAvailable
		{
			get { lock (Gestures) return Gestures.Count > 0; }
		}

		public static GestureSample ReadGesture()
		{
			lock (Gestures)
			{
				if (Gestures.Count == 0)
					throw new InvalidOperationException("No gesture is available.");
				return Gestures.Dequeue();
			}
		}

		/// <summary>Queues a gesture that the touch screen recognized, when its kind is enabled.</summary>
		public static void AddGesture(GestureSample gesture)
		{
			lock (Gestures)
			{
				if ((EnabledGestures & gesture.GestureType) != 0)
					Gestures.Enqueue(gesture);
			}
		}
	}
}

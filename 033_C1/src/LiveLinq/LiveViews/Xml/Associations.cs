using System.Collections.Generic;

namespace C1.LiveLinq.LiveViews.Xml
{
	/// <summary>
	/// Values stacked per key: Pull takes back the value pushed last for the key.
	/// </summary>
	internal class Associations<TKey, TValue>
	{
		private readonly Dictionary<TKey, Stack<TValue>> _values = new Dictionary<TKey, Stack<TValue>>();

		public void Push(TKey key, TValue value)
		{
			Stack<TValue> stack;
			if (!_values.TryGetValue(key, out stack))
				_values.Add(key, stack = new Stack<TValue>());
			stack.Push(value);
		}

		/// <summary>
		/// Throws KeyNotFoundException when nothing was pushed for the key.
		/// </summary>
		public TValue Pull(TKey key)
		{
			var stack = _values[key];
			var value = stack.Pop();
			if (stack.Count == 0)
				_values.Remove(key);
			return value;
		}
	}
}

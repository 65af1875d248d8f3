/*
 * Implements a last-in-first-out stack on ArrayList, with the end of the list as the top, and a
 * mutable holder for two objects.
 */
using System.Collections;

namespace C1.Win.C1ChartBase
{
	/// <summary>
	/// C1Stack class designed to replace Framework .NET 2.0 Stack class.
	/// </summary>
	public class C1Stack : ArrayList
	{
		public void Push(object o)
		{
			Add(o);
		}

		/// <summary>
		/// The stack must not be empty: with Count 0 the index is -1 and the ArrayList indexer
		/// throws.
		/// </summary>
		public object Pop()
		{
			int count = this.Count - 1;
			object o = this[count];
			RemoveAt(count);
			return o;
		}

		/// <summary>
		/// Returns null on an empty stack instead of throwing, so a null result may also be a
		/// stored null.
		/// </summary>
		public object Peek()
		{
			int count = this.Count - 1;
			if (count >= 0)
				return this[count];
			else
				return null;
		}

		public object Top 
		{ 
			get { return Peek(); }
		}

		public int Length
		{
			get { return Count; }
		}

		public bool IsEmpty
		{
			get { return Count == 0; }
		}

		/// <summary>
		/// With three items, only 0 to 2 pass.
		/// </summary>
		public bool IsIndexInBounds(int idx)	
		{
			return idx >= 0 && idx < Count;
		}
	}

	/// <summary>
	/// Pair of values.
	/// </summary>
	public class Pair
	{
		public object First
		{
			get { return _first; }
			set { _first = value; }
		}
		public object Second
		{
			get { return _second; }
			set { _second = value; }
		}

		public Pair()
		{
			_first = null;
			_second = null;
		}

		public Pair(object first, object second)
		{
			_first = first;
			_second = second;
		}

		private object _first;
		private object _second;
	}
}

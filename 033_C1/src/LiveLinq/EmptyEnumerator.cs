/*
 * Enumerator over no elements, shared through one stateless static instance: MoveNext always
 * returns false, and Current yields default(T).
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace C1.LiveLinq
{
	class EmptyEnumerator<T> : IEnumerator<T>
	{
		public static readonly EmptyEnumerator<T> Instance = new EmptyEnumerator<T>();
		private EmptyEnumerator()
		{
		}

		public T Current
		{
			get
			{
				return default(T);
			}
		}

		void IDisposable.Dispose()
		{
		}

		object IEnumerator.Current
		{
			get
			{
				return default(T);
			}
		}

		public bool MoveNext()
		{
			return false;
		}

		public void Reset()
		{
		}
	}
}

/*
 * Caches a value and recomputes it on read, only when the generation reported by the supplied
 * function differs from the one stored at the last calculation.
 */
namespace FennoRa.RichTextBox
{
	using System;

	internal class GenerationCache<T>
	{
		#region Fileds

		private T _value;
		private uint _generation;
		private Func<T> _calcValue;
		private Func<uint> _getGeneration;

		#endregion

		#region Constructors

		// cache for value: calc to be run when value is asked AND caller-generation changed
		public GenerationCache(Func<T> calcValue, Func<uint> getGeneration)
		{
			_getGeneration = getGeneration;
			_calcValue = calcValue;
			// The generation is read before calculating, so a change during the calculation makes
			// the next read recompute.
			_generation = _getGeneration();
			_value = _calcValue();
		}

		#endregion

		#region Public methods

		public T Value
		{
			get
			{
				uint gen = _getGeneration();
				if (_generation != gen)
				{
					_generation = gen;
					_value = _calcValue();
				}
				return _value;
			}
		}

		#endregion
	}
}

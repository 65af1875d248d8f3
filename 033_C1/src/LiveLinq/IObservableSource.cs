/*
 * Public enumerable source that raises Changed with change details. It reports ordinal support and
 * deleted-state availability, can enable ordinals, and offers a factory for new items.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace C1.LiveLinq
{
	public interface IObservableSource<T> : IEnumerable<T>, IEnumerable
	{
		event EventHandler<SourceChangeEventArgs<T>> Changed;

		void EnableItemOrdinals();

		bool SupportsItemOrdinals
		{
			get;
		}

		bool IsDeletedStateAvailable
		{
			get;
		}

		Func<T> CreateNew
		{
			get;
		}
	}
}

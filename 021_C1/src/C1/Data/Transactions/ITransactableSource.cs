/*
 * Contract for an enumerable, change-notifying entity source: it reports entity state, snapshots
 * and restores entities, rejects changes, and keeps a store version counter.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

using SmartAssembly.Attributes;

namespace C1.Data.Transactions
{
	internal interface ITransactableSource : INotifyCollectionChanged, IEnumerable<object>
	{
		void RejectChanges(object entity);
		bool IsUnchanged(object entity);
		bool IsDetached(object entity);
		object TakeSnapshot(object entity);
		void RestoreEntityState(object entity, object snapshot);
		int StoreVersion { get; }
		void IncreaseStoreVersion();
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using C1.Data.ClientDb;

namespace C1.Data
{
	/// <summary>
	/// Keeps the entities of some query results referenced in a scope, so that the cache does not
	/// evict them while the results are in use. With a positive limit, only that many results are
	/// kept; adding one more releases the oldest.
	/// </summary>
	internal class EntityRefBag
	{
		private readonly ClientScope _scope;
		private readonly int _maxPinCount;
		private readonly List<KeyValuePair<ClientQuery, List<object>>> _pins = new List<KeyValuePair<ClientQuery, List<object>>>();

		public EntityRefBag(ClientScope scope, int maxPinCount)
		{
			_scope = scope;
			_maxPinCount = maxPinCount;
		}

		/// <summary>
		/// Pins the items of the result once it has loaded them.
		/// </summary>
		public void Add<T>(ClientTable table, ClientQueryResult<T> result)
		{
			result.Finished += () =>
			{
				if (result.IsSuccess)
					Add(table, result.Query, result.Items.Cast<object>());
			};
		}

		public virtual void Add(ClientTable table, ClientQuery clientQuery, IEnumerable<object> items)
		{
			Remove(clientQuery);
			var entities = items.ToList();
			foreach (var entity in entities)
				_scope.AddRef(entity);
			_pins.Add(new KeyValuePair<ClientQuery, List<object>>(clientQuery, entities));
			if (_maxPinCount > 0 && _pins.Count > _maxPinCount)
				Release(0);
		}

		public void Remove(ClientQuery clientQuery)
		{
			int index = _pins.FindIndex(p => ReferenceEquals(p.Key, clientQuery));
			if (index >= 0)
				Release(index);
		}

		public void Clear()
		{
			while (_pins.Count > 0)
				Release(0);
		}

		private void Release(int index)
		{
			foreach (var entity in _pins[index].Value)
				_scope.Release(entity);
			_pins.RemoveAt(index);
		}
	}

	/// <summary>
	/// Counts the references that a scope holds on entities and on entity types; the cache keeps
	/// what is referenced.
	/// </summary>
	internal class EntityReferenceTracker
	{
		private readonly Dictionary<object, int> _entities = new Dictionary<object, int>();
		private readonly Dictionary<Type, int> _types = new Dictionary<Type, int>();

		public IEnumerable<object> LockedEntities
		{
			get { return _entities.Keys; }
		}

		public IEnumerable<Type> LockedEntityTypes
		{
			get { return _types.Keys; }
		}

		public void AddRef(object entity)
		{
			AddRef(_entities, entity);
		}

		public bool Release(object entity)
		{
			return Release(_entities, entity);
		}

		public void AddRef(Type entityType)
		{
			AddRef(_types, entityType);
		}

		public bool Release(Type entityType)
		{
			return Release(_types, entityType);
		}

		private static void AddRef<TKey>(Dictionary<TKey, int> counts, TKey key)
		{
			int count;
			counts.TryGetValue(key, out count);
			counts[key] = count + 1;
		}

		/// <summary>
		/// False when the key held no reference.
		/// </summary>
		private static bool Release<TKey>(Dictionary<TKey, int> counts, TKey key)
		{
			int count;
			if (!counts.TryGetValue(key, out count))
				return false;
			if (count == 1)
				counts.Remove(key);
			else
				counts[key] = count - 1;
			return true;
		}
	}
}

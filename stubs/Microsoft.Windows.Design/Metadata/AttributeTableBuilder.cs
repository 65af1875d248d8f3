// Stand-in for the IDE designer framework (Microsoft.Windows.Design.Metadata): the attribute table
// that a design assembly builds; written from its callers in the suite's design parts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Windows.Design.Metadata
{
	/// <summary>Adds the attributes of one type when the table is first asked about it.</summary>
	public delegate void AttributeCallback(AttributeCallbackBuilder builder);

	/// <summary>Collects attributes for types and their members and turns them into an <see cref="AttributeTable"/>.</summary>
	public class AttributeTableBuilder
	{
		private readonly Dictionary<Type, AttributeTable.Entry> _entries = new Dictionary<Type, AttributeTable.Entry>();

		private AttributeTable.Entry GetEntry(Type type)
		{
			if (type == null) throw new ArgumentNullException("type");
			AttributeTable.Entry entry;
			if (!_entries.TryGetValue(type, out entry))
			{
				entry = new AttributeTable.Entry(type);
				_entries.Add(type, entry);
			}
			return entry;
		}

		public void AddCallback(Type type, AttributeCallback callback)
		{
			if (callback == null) throw new ArgumentNullException("callback");
			GetEntry(type).Callbacks.Add(callback);
		}

		public void AddCustomAttributes(Type type, params Attribute[] attributes)
		{
			GetEntry(type).AddAttributes(null, attributes);
		}

		public void AddCustomAttributes(Type ownerType, string memberName, params Attribute[] attributes)
		{
			if (string.IsNullOrEmpty(memberName)) throw new ArgumentNullException("memberName");
			GetEntry(ownerType).AddAttributes(memberName, attributes);
		}

		/// <summary>Adds every attribute that another table holds, its pending callbacks included.</summary>
		public void AddTable(AttributeTable table)
		{
			foreach (AttributeTable.Entry source in table.Entries)
			{
				AttributeTable.Entry entry = GetEntry(source.Type);
				entry.CopyFrom(source);
			}
		}

		/// <summary>Returns a table that holds what has been added so far; later additions do not change it.</summary>
		public AttributeTable CreateTable()
		{
			return new AttributeTable(_entries.Values.Select(e => new AttributeTable.Entry(e.Type).CopyFrom(e)));
		}
	}

	/// <summary>Adds the attributes of the type that a callback was registered for.</summary>
	public sealed class AttributeCallbackBuilder
	{
		private readonly AttributeTable.Entry _entry;

		internal AttributeCallbackBuilder(AttributeTable.Entry entry)
		{
			_entry = entry;
		}

		public Type CallbackType
		{
			get { return _entry.Type; }
		}

		public void AddCustomAttributes(params Attribute[] attributes)
		{
			_entry.AddAttributes(null, attributes);
		}

		public void AddCustomAttributes(string memberName, params Attribute[] attributes)
		{
			if (string.IsNullOrEmpty(memberName)) throw new ArgumentNullException("memberName");
			_entry.AddAttributes(memberName, attributes);
		}
	}

	/// <summary>The attributes that a design assembly adds to the types it describes.</summary>
	public sealed class AttributeTable
	{
		private readonly Dictionary<Type, Entry> _entries;

		internal AttributeTable(IEnumerable<Entry> entries)
		{
			_entries = entries.ToDictionary(e => e.Type);
		}

		internal IEnumerable<Entry> Entries
		{
			get { return _entries.Values; }
		}

		public IEnumerable<Type> AttributedTypes
		{
			get { return _entries.Keys; }
		}

		public bool ContainsAttributes(Type type)
		{
			return type != null && _entries.ContainsKey(type);
		}

		/// <summary>The attributes added to the type itself, after its callbacks have run.</summary>
		public IEnumerable<object> GetCustomAttributes(Type type)
		{
			return GetCustomAttributes(type, null);
		}

		/// <summary>The attributes added to a member of the type, after its callbacks have run.</summary>
		public IEnumerable<object> GetCustomAttributes(Type ownerType, string memberName)
		{
			Entry entry;
			if (ownerType == null || !_entries.TryGetValue(ownerType, out entry))
				return Enumerable.Empty<object>();
			entry.RunCallbacks();
			List<Attribute> list;
			return entry.Attributes.TryGetValue(memberName ?? string.Empty, out list) ? list.ToArray() : new object[0];
		}

		/// <summary>Attributes of one type: its own under the empty key, each member's under its name.</summary>
		internal sealed class Entry
		{
			public readonly Type Type;
			public readonly Dictionary<string, List<Attribute>> Attributes = new Dictionary<string, List<Attribute>>();
			public readonly List<AttributeCallback> Callbacks = new List<AttributeCallback>();

			public Entry(Type type)
			{
				Type = type;
			}

			public void AddAttributes(string memberName, Attribute[] attributes)
			{
				if (attributes == null) throw new ArgumentNullException("attributes");
				List<Attribute> list;
				if (!Attributes.TryGetValue(memberName ?? string.Empty, out list))
					Attributes.Add(memberName ?? string.Empty, list = new List<Attribute>());
				foreach (Attribute a in attributes)
				{
					if (a == null) throw new ArgumentNullException("attributes");
					list.Add(a);
				}
			}

			public Entry CopyFrom(Entry source)
			{
				foreach (var pair in source.Attributes)
					AddAttributes(pair.Key, pair.Value.ToArray());
				Callbacks.AddRange(source.Callbacks);
				return this;
			}

			// callbacks run once, on the first question about the type
			public void RunCallbacks()
			{
				while (Callbacks.Count > 0)
				{
					AttributeCallback callback = Callbacks[0];
					Callbacks.RemoveAt(0);
					callback(new AttributeCallbackBuilder(this));
				}
			}
		}
	}

	/// <summary>Implemented by the class of a design assembly that describes its controls.</summary>
	public interface IProvideAttributeTable
	{
		AttributeTable AttributeTable { get; }
	}
}

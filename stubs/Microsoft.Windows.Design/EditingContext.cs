// Stand-in for the IDE designer framework (Microsoft.Windows.Design): the editing context with its
// services and context items, and the toolbox attributes; written from the suite's design parts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Microsoft.Windows.Design
{
	/// <summary>What one designer shares with its features: services and context items.</summary>
	public class EditingContext
	{
		private readonly ServiceManager _services = new ServiceManager();
		private readonly ContextItemManager _items = new ContextItemManager();

		public ServiceManager Services
		{
			get { return _services; }
		}

		public ContextItemManager Items
		{
			get { return _items; }
		}
	}

	/// <summary>Services that the host publishes, one instance per service type.</summary>
	public class ServiceManager : IServiceProvider, IEnumerable<Type>
	{
		private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

		public void Publish<TServiceType>(TServiceType serviceInstance) where TServiceType : class
		{
			if (serviceInstance == null) throw new ArgumentNullException("serviceInstance");
			if (_services.ContainsKey(typeof(TServiceType)))
				throw new ArgumentException("A service of type " + typeof(TServiceType) + " is already published.");
			_services.Add(typeof(TServiceType), serviceInstance);
		}

		public bool Contains(Type serviceType)
		{
			return _services.ContainsKey(serviceType);
		}

		public object GetService(Type serviceType)
		{
			object service;
			return _services.TryGetValue(serviceType, out service) ? service : null;
		}

		public TServiceType GetService<TServiceType>() where TServiceType : class
		{
			return (TServiceType)GetService(typeof(TServiceType));
		}

		/// <summary>Throws <see cref="NotSupportedException"/> when the host does not offer the service.</summary>
		public TServiceType GetRequiredService<TServiceType>() where TServiceType : class
		{
			TServiceType service = GetService<TServiceType>();
			if (service == null)
				throw new NotSupportedException("The editing context offers no " + typeof(TServiceType).Name + ".");
			return service;
		}

		public IEnumerator<Type> GetEnumerator()
		{
			return _services.Keys.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>A piece of state of the designer (the selection, the project's references, ...).</summary>
	public abstract class ContextItem
	{
		public abstract Type ItemType { get; }
	}

	/// <summary>The context items of a designer, one per item type.</summary>
	public class ContextItemManager : IEnumerable<ContextItem>
	{
		private readonly Dictionary<Type, ContextItem> _items = new Dictionary<Type, ContextItem>();

		/// <summary>The item of that type; a new default one when none is set.</summary>
		public TItemType GetValue<TItemType>() where TItemType : ContextItem, new()
		{
			ContextItem item;
			return _items.TryGetValue(typeof(TItemType), out item) ? (TItemType)item : new TItemType();
		}

		public void SetValue(ContextItem value)
		{
			if (value == null) throw new ArgumentNullException("value");
			_items[value.ItemType] = value;
		}

		public bool Contains(Type itemType)
		{
			return _items.ContainsKey(itemType);
		}

		public IEnumerator<ContextItem> GetEnumerator()
		{
			return _items.Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>The assembly that the designed project builds and the assemblies it references.</summary>
	public sealed class AssemblyReferences : ContextItem
	{
		private readonly AssemblyName _localAssemblyName;
		private readonly AssemblyName[] _references;

		public AssemblyReferences()
			: this(null, new AssemblyName[0])
		{
		}

		public AssemblyReferences(AssemblyName localAssemblyName, IEnumerable<AssemblyName> references)
		{
			_localAssemblyName = localAssemblyName;
			_references = references.ToArray();
		}

		public AssemblyName LocalAssemblyName
		{
			get { return _localAssemblyName; }
		}

		public IEnumerable<AssemblyName> ReferencedAssemblies
		{
			get { return _references; }
		}

		public override Type ItemType
		{
			get { return typeof(AssemblyReferences); }
		}

		/// <summary>The public types of the referenced assemblies that derive from (or are) the base type.</summary>
		public IEnumerable<Type> GetTypes(Type baseType)
		{
			var types = new List<Type>();
			foreach (AssemblyName name in _references)
			{
				types.AddRange(Assembly.Load(name).GetExportedTypes().Where(t => baseType.IsAssignableFrom(t)));
			}
			return types;
		}
	}

	/// <summary>Whether a type is offered in the toolbox.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ToolboxBrowsableAttribute : Attribute
	{
		public static readonly ToolboxBrowsableAttribute Yes = new ToolboxBrowsableAttribute(true);
		public static readonly ToolboxBrowsableAttribute No = new ToolboxBrowsableAttribute(false);

		public ToolboxBrowsableAttribute(bool browsable)
		{
			Browsable = browsable;
		}

		public bool Browsable { get; private set; }
	}

	/// <summary>The toolbox category (a path such as "Suite/Panels") that lists a type.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ToolboxCategoryAttribute : Attribute
	{
		public ToolboxCategoryAttribute(string categoryPath)
			: this(categoryPath, false)
		{
		}

		public ToolboxCategoryAttribute(string categoryPath, bool alwaysShows)
		{
			if (categoryPath == null) throw new ArgumentNullException("categoryPath");
			CategoryPath = categoryPath;
			AlwaysShows = alwaysShows;
		}

		public string CategoryPath { get; private set; }

		/// <summary>Whether the category shows even when the type is not referenced by the project.</summary>
		public bool AlwaysShows { get; private set; }
	}
}

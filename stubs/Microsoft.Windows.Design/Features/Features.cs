// Stand-in for the IDE designer framework (Microsoft.Windows.Design.Features): feature providers that
// the metadata attaches to types, and the connectors that serve them for a whole designer.
using System;

namespace Microsoft.Windows.Design.Features
{
	/// <summary>A design-time feature of a type (context menu, initializer, adapter, ...).</summary>
	public abstract class FeatureProvider
	{
	}

	/// <summary>Attaches a feature provider to the type that carries the attribute.</summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true)]
	public sealed class FeatureAttribute : Attribute
	{
		public FeatureAttribute(Type featureProviderType)
		{
			if (featureProviderType == null) throw new ArgumentNullException("featureProviderType");
			if (!typeof(FeatureProvider).IsAssignableFrom(featureProviderType))
				throw new ArgumentException(featureProviderType + " is no FeatureProvider.", "featureProviderType");
			FeatureProviderType = featureProviderType;
		}

		public Type FeatureProviderType { get; private set; }

		// one attribute per provider type, so that a type keeps several of them
		public override object TypeId
		{
			get { return Tuple.Create(typeof(FeatureAttribute), FeatureProviderType); }
		}
	}

	/// <summary>Names the connector that serves a kind of feature provider.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class FeatureConnectorAttribute : Attribute
	{
		public FeatureConnectorAttribute(Type featureConnectorType)
		{
			if (featureConnectorType == null) throw new ArgumentNullException("featureConnectorType");
			FeatureConnectorType = featureConnectorType;
		}

		public Type FeatureConnectorType { get; private set; }
	}

	/// <summary>Creates the feature connectors of one designer.</summary>
	public class FeatureManager
	{
		private readonly EditingContext _context;

		public FeatureManager(EditingContext context)
		{
			if (context == null) throw new ArgumentNullException("context");
			_context = context;
		}

		public EditingContext Context
		{
			get { return _context; }
		}
	}

	/// <summary>Serves the feature providers of one kind for a whole designer; disposed with it.</summary>
	public abstract class FeatureConnector<TFeatureProviderType> : IDisposable where TFeatureProviderType : FeatureProvider
	{
		private readonly FeatureManager _manager;

		protected FeatureConnector(FeatureManager manager)
		{
			if (manager == null) throw new ArgumentNullException("manager");
			_manager = manager;
		}

		protected FeatureManager Manager
		{
			get { return _manager; }
		}

		protected EditingContext Context
		{
			get { return _manager.Context; }
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}
}

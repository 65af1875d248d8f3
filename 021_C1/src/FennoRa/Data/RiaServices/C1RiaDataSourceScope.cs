using System;
using System.ServiceModel.DomainServices.Client;
using C1.Data;
using C1.Data.DataSource;
using System.Linq;
using C1;

namespace FennoRa.Data.RiaServices
{
	/// <summary>
	/// LC.DataSource's scope for working with DomainContext as ObjectContext.
	/// </summary>
	class C1RiaDataSourceScope : C1DataSourceScope
	{
		/// <summary>
		/// Creates new instance of C1RiaDataSourceScope.
		/// </summary>
		/// <param name="dataSource">DataSource that is owner for this scope.</param>
		internal C1RiaDataSourceScope(IC1DataSource dataSource) : base(dataSource)
		{
		}

		/// <summary>
		/// The cache handed in here is expected to be a RiaClientCache; the scope exposes its
		/// DomainContext as the object context.
		/// </summary>
		protected override object GetContext(ClientCacheBase cache)
		{
			var riaCache = cache as RiaClientCache;
			return riaCache.DomainContext;
		}

		/// <summary>
		/// Each context type gets one shared cache from the static registry below, so every data
		/// source using that type sees the same entities.
		/// </summary>
		protected override ClientCacheBase GetGlobalContext(Type ctxtType)
		{
			return RiaClientCache.GetDefault(ctxtType);
		}

		// Type should be inherited from DomainContext.
		internal static RiaClientCache GetDefault(Type ctxtType)
		{
			// IsSubclassOf is strict, so DomainContext itself is rejected as well as unrelated
			// types.
			if (!ctxtType.IsSubclassOf(typeof(DomainContext)))
				throw new ArgumentException(StringExtensions.InvariantFormat(EMData.RIA_InvalidContextType, ctxtType));
			return (RiaClientCache)_globalCtxts.GetGlobalContext(ctxtType);
		}

		internal static IDisposable RegisterContext(DomainContext ctxt, Type ctxtType)
		{
			return _globalCtxts.RegisterGlobalContext(ctxt, ctxtType);
		}

		/// <summary>
		/// Static, so the registry and the caches it holds are shared across all scopes.
		/// </summary>
		private static RiaGlobalContexts _globalCtxts = new RiaGlobalContexts();

		private class RiaGlobalContexts : GlobalContexts<DomainContext>
		{
			protected override ClientCacheBase CreateClientCache(DomainContext ctxt)
			{
				return new RiaClientCache(ctxt);
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel.DomainServices.Client;
using C1.Data;
using C1.Data.ClientViews;
using C1.LiveLinq.LiveViews;
using C1;

namespace FennoRa.Data.RiaServices
{
	/// <summary>
	/// <see cref="ClientScope"/> implementation session for Ria.
	/// </summary>
	public class RiaClientScope : ClientScope
	{
		/// <summary>
		/// Gets the client store that was always opened.
		/// </summary>
		/// <value>
		/// The client cache.
		/// </value>
		public new RiaClientCache ClientCache
		{
			get { return (RiaClientCache)base.ClientCache; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RiaClientScope"/> class.
		/// </summary>
		/// <param name="clientCache">The client cache.</param>
		public RiaClientScope(RiaClientCache clientCache)
			: base(clientCache)
		{
		}

		/// <summary>
		/// Five is the default pin limit when callers pass none.
		/// </summary>
		internal override EntityRefBag CreateEntityRefBag(int maxPinCount = 5)
		{
			return new RiaEntityRefBag(this, maxPinCount);
		}

		private EntityQuery GetQueryByName(string queryName, IDictionary<string, object> parameters)
		{
			var context = ClientCache.DomainContext;
			var contextType = context.GetType();
			// either NAME query or NAMEQuery
			var methodInfo = contextType.GetMethod(queryName) ?? contextType.GetMethod(queryName + RiaViewSource.QueryMethodNameSuffix);
			if(methodInfo == null)
				throw new InvalidOperationException(EMData.Ria_QueryMethodNameNotFound.InvariantFormat(queryName, contextType));
			// The method must return an EntityQuery, otherwise the later cast and caching cannot
			// work.
			if(!typeof(EntityQuery).IsAssignableFrom(methodInfo.ReturnType))
				throw new InvalidOperationException(EMData.Ria_QueryMethodReturnValueIsNotQuery.InvariantFormat(methodInfo));
			var invokeParameters = new List<object>();
			// Arguments are matched to method parameters by name. Every parameter must be
			// supplied, extra entries are ignored, and a null dictionary works only for
			// parameterless methods.
			foreach(var methodParam in methodInfo.GetParameters())
			{
				object providedValue;
				if(parameters == null || !parameters.TryGetValue(methodParam.Name, out providedValue))
					throw new InvalidOperationException(EMData.Ria_QueryParameterExpected.InvariantFormat(methodParam.Name, methodInfo));
				invokeParameters.Add(providedValue);
			}
			return (EntityQuery)methodInfo.Invoke(context, invokeParameters.ToArray());
		}

		/// <summary>
		/// Must match the method name GetEntitiesLateBound exactly, because that method is looked
		/// up by reflection.
		/// </summary>
		private const string GetEntitiesLateBoundGenericMethodName = "GetEntitiesLateBound";

		/// <summary>
		/// Gets the entities from the client cache. Used in ClientViewSource.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="queryName">The name of the query.</param>
		/// <param name="parameters">The parameters of the query.</param>
		/// <returns>The View of entities.</returns>
		/// <exception cref="System.ArgumentNullException">query</exception>
		/// <exception cref="System.ArgumentException">RIA_EntityQueryQueryIsNotNull</exception>
		public ClientView<T> GetItems<T>(string queryName, IDictionary<string, object> parameters = null) where T : Entity
		{
			Argument.NotNullOrEmpty(queryName, "queryName");
			CheckDisposed();
			// The cast throws if T differs from the entity type the named query returns.
			return this.GetItems((EntityQuery<T>)GetQueryByName(queryName, parameters));
		}

		/// <summary>
		/// Gets the entities from the client cache using Ria expression tree. Used in ClientViewSource.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="query">The query expression tree.</param>
		/// <returns>The View of entities from client store.</returns>
		/// <exception cref="System.ArgumentNullException">query</exception>
		/// <exception cref="System.ArgumentException">RIA_EntityQueryQueryIsNotNull</exception>
		public ClientView<T> GetItems<T>(EntityQuery<T> query) where T : Entity
		{
			Argument.NotNull(query, "query");
			// Only plain named queries are accepted, matching the identity rules in RiaBaseQuery.
			if (query.Query != null)
				throw new ArgumentException(EMData.Ria_EntityQueryQueryIsNotNull);

			CheckDisposed();
			var safeQuery = new SafeEntityQuery<T>(query);
			var ebase = new RiaBaseQuery<T>(ClientCache.Database, safeQuery);

			return base.GetItems(ebase);
		}

		/// <summary>
		/// Used when generic method was expected to work like with typed expression.
		/// </summary>
		[SmartAssembly.Attributes.DoNotPrune]
		[SmartAssembly.Attributes.DoNotObfuscate]
		internal View GetEntitiesLateBound<T>(EntityQuery<T> query) where T : Entity
		{
			return GetItems(query);
		}

		internal View GetItems(EntityQuery query)
		{
			CheckDisposed();
			var method = GetType().GetMethod(GetEntitiesLateBoundGenericMethodName, BindingFlags.NonPublic | BindingFlags.Instance)
				.MakeGenericMethod(query.EntityType);
			return (View)method.Invoke(this, new object[] { query });
		}


		internal View GetItems(string queryName, IDictionary<string, object> parameters = null)
		{
			// Named-query resolution throws InvalidOperationException when the method, its return
			// type or a parameter does not fit.
			var query = GetQueryByName(queryName, parameters);
			return GetItems(query);
		}
	}
}

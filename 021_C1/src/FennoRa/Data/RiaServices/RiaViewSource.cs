/*
 * A view source that loads entities by naming a query method on the owner's domain context and
 * passing a collection of named parameters. Changing the query name, or any parameter's name or
 * value, rebuilds the base view. Building the view checks, in order, for an owner, a client scope,
 * unique parameter names and a query name. The first failure is returned as an error rather than
 * thrown; otherwise the RiaClientScope is asked for the items.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.ServiceModel.DomainServices.Client;
using System.Windows.Controls;
using C1.Data;
using C1.Data.DataSource;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Metadata;
using C1;

namespace FennoRa.Data.RiaServices
{
	/// <summary>
	/// LC.Web DomainServices <see cref="ClientViewSource"/>.
	/// </summary>
	public class RiaViewSource :ClientViewSource
	{
		private string _queryName = string.Empty;

		/// <summary>
		/// Initializes a new instance of the <see cref="RiaViewSource"/> class.
		/// </summary>
		public RiaViewSource()
		{
			Parameters = new ParameterCollection();
			Parameters.ListenChanges(() => UpdateBaseView(false), "ParameterName", "Value");
		}

		/// <summary>
		/// Gets or sets the name of the query.
		/// </summary>
		/// <value>
		/// The name of the query.
		/// </value>
		[Category("Common")]
		[DefaultValue("")]
		public string QueryName
		{
			get { return _queryName; }
			set
			{
				string oldQueryName = _queryName;
				_queryName = value;
				// The new name is stored first so ValidateName sees it. On a duplicate it is
				// restored before the throw, which leaves the source unchanged.
				if(!ValidateName())
				{
					_queryName = oldQueryName;
					throw new ArgumentException(C1.Data.EMData.C1DataSource_DuplicateName);
				}
				OnPropertyChanged("QueryName");
				UpdateBaseView(false);
			}
		}

		/// <summary>
		/// Gets the name of the <see cref="ClientViewSource"/>.
		/// </summary>
		/// <value>
		/// The name of the RiaViewSource.
		/// </value>
		public override string Name
		{
			get
			{
				// The name falls back from the override to the query name and then to the type
				// name. For example, QueryName "Orders" with no override gives "Orders".
				if (!string.IsNullOrEmpty(NameOverride))
					return NameOverride;
				if (!string.IsNullOrEmpty(QueryName))
					return QueryName;
				return GetType().Name;
			}
		}

		/// <summary>
		/// Gets the parameters.
		/// </summary>
		/// <value>
		/// The parameters.
		/// </value>
		public ParameterCollection Parameters { get; private set; }

		internal override View GetBaseView(out C1.Data.DataSource.ClientViewSourceException error)
		{
			if (DataSourceOwner == null)
			{
				// Without an owner there is nothing to query yet, so neither a view nor an error
				// is returned.
				error = null;
				return null;
			}

			if (DataSourceOwner.ClientScope == null)
			{
				error = new C1.Data.DataSource.ClientViewSourceException(C1.Data.EMData.C1DataSourceBase_NoClientCache);
				return null;
			}
			// Duplicate names would make ToDictionary below throw, so the first repeated name is
			// reported instead.
			var duplicates = Parameters.GroupBy(p => p.ParameterName).Where(g => g.Count() > 1).FirstOrDefault();
			if (duplicates != null)
			{
				error = new C1.Data.DataSource.ClientViewSourceException(StringExtensions.InvariantFormat(EMData.Ria_QueryParameterNamesMustBeUnique, duplicates.Key));
				return null;
			}
			if (string.IsNullOrWhiteSpace(QueryName))
			{
				error = new C1.Data.DataSource.ClientViewSourceException(EMData.Ria_NoQueryName);
				return null;
			}
			error = null;
			var scope = DataSourceOwner.ClientScope as RiaClientScope;
			return scope.GetItems(QueryName, Parameters.ToDictionary(p => p.ParameterName, p => (object)p.Value));
		}

		internal override Type GetExpectedItemType()
		{
			// The item type is read from a public property on the context type named QueryName
			// plus "Query" whose type is EntityQuery<T>. For example, "Orders" with an
			// EntityQuery<Order> property "OrdersQuery" gives Order. If nothing matches, the
			// result is object.
			if (DataSourceOwner.ContextType == null || string.IsNullOrEmpty(QueryName))
				return base.GetExpectedItemType();
			foreach(var descriptor in C1.LiveLinq.TypeInfo.GetProperties(DataSourceOwner.ContextType).PublicOnly())
				if(descriptor.Name == QueryName + QueryMethodNameSuffix)
				{
					var returnType = descriptor.PropertyType;
					// generic EntityQuery 
					if(returnType.IsOfGenericType(typeof(EntityQuery<>)))
					{
						var routeType = returnType.GetGenericArguments()[0];
						return routeType;
					}
				}

			return typeof(object);
		}
		internal static readonly string QueryMethodNameSuffix = "Query";
	}
}

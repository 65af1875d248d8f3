/*
 * Wraps a RIA Services entity query as a BaseQuery over a RiaDatabase and builds its remote query
 * on first use. Equality and hashing rest on the database, the query name and the parameter
 * values. So two queries built separately for the same named call with equal arguments count as
 * the same query.
 */
using System;
using System.Linq;
using C1.Data;
using System.ServiceModel.DomainServices.Client;
using C1.Data.ClientDb;
using C1.LiveLinq;
using C1;

namespace FennoRa.Data.RiaServices
{
	class RiaBaseQuery<T> : BaseQuery<T> where T : Entity
	{
		private SafeEntityQuery<T> _entityQuery;
		private IRemoteQuery<T> _remoteQuery;


		public bool HasParameters
		{
			get { return _entityQuery.HasParameters; }
		}

		public new RiaDatabase Database
		{
			get { return (RiaDatabase)base.Database; }
		}

		public override IRemoteQuery<T> Query
		{
			get { return _remoteQuery ?? (_remoteQuery = new RiaRemoteQuery<T>(_entityQuery, this)); }
		}

		public RiaBaseQuery(RiaDatabase db, SafeEntityQuery<T> entityQuery)
			: base(db)
		{
			Argument.NotNull(entityQuery, "entityQuery");
			// Only a query with no composed expression tree is accepted.
			Argument.ThrowIf(entityQuery.Query.Query != null, "entityQuery");
			_entityQuery = entityQuery;
		}

		public override bool Equals(BaseQuery other)
		{
			_entityQuery.CheckMutation();
			if (other == this)
				return true;
			var eqOther = other as RiaBaseQuery<T>;
			if (eqOther == null)
				return false;
			eqOther._entityQuery.CheckMutation();
			var a = _entityQuery.Query;
			var b = eqOther._entityQuery.Query;
			// Queries must have same query name and same provider (= data context)
			if (a.QueryName != b.QueryName || Database != other.Database)
				return false;

			var pA = a.Parameters;
			var pB = b.Parameters;

			// A null parameter set matches only another null set, so an empty set and null differ.
			if (pA == null)
				return pB == null;
			if (pB == null)
				return false;

			if (pA.Count != pB.Count)
				return false;

			// With equal counts, every key in pA must be found in pB with an equal value, so both
			// sets hold the same pairs. For example, {id=1} equals {id=1} but not {id=2}.
			return pA.All(p =>
			{
				object otherValue;
				return pB.TryGetValue(p.Key, out otherValue) && Object.Equals(p.Value, otherValue);
			});
		}

		public override int GetHashCode()
		{
			var query = _entityQuery.Query;
			var hashCode = Database.GetHashCode() ^ query.QueryName.GetHashCode();
			if (query.Parameters != null)
				hashCode ^= query.Parameters.GetSequenceHashCode();
			return hashCode;
		}
	}
}

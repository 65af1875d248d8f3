/*
 * Base for client view operators that wrap a single source operator. The constructor checks the
 * source, subscribes OnQueryChanged to the source's QueryChanged, then finishes construction.
 * Table, scope and query come straight from the source, and Dispose ends the subscription.
 */
using System;
using System.Linq.Expressions;
using C1.Data.ClientDb;
using C1.LiveLinq.LiveViews;

namespace C1.Data.ClientViews
{
	// op with single source

	abstract class UnaryClientViewOp<T> : ClientViewOperator<T>
	{
		/// <summary>
		/// Held so that Dispose can stop source query-change notifications reaching this operator.
		/// </summary>
		IDisposable _sourceCacheQueryChangedSubscription;

		public ClientViewOperator<T> Source { get; private set; }

		public virtual bool ReducesQueryOutput { get { return true; } }

		public UnaryClientViewOp(ClientViewOperator<T> source, ViewImpl<T> baseOp)
			: base(baseOp)
		{
			Argument.NotNull(source, "source");
			Argument.ThrowIf(!source.CanBeArgumentForClientView, "source");
			source.CheckIfCanApplyClientOp();

			Source = source;

			_sourceCacheQueryChangedSubscription = Source.QueryChanged.Subscribe(OnQueryChanged);

			FinalizeConstruction();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			_sourceCacheQueryChangedSubscription.Dispose();
		}

		internal override ClientTable<T> Table { get { return Source.Table; } }

		public override ClientScope Scope { get { return Source.Scope; } }

		internal override ClientQuery<T> GenerateQuery()
		{
			return Source.GenerateQuery();
		}
	}
}

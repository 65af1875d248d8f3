/*
 * Loads a query in successive pages of LoadSize items, fetching each slice only after the previous
 * one finishes. Loading stops at the first short slice and hands all accumulated items to the
 * caller as one result. View maintenance is deferred until the first slice succeeds. Invalidation
 * of any slice is forwarded to the combined result.
 */
using System;
using System.Collections.Generic;
using C1.Data.ClientDb;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Threading;
using C1.LiveLinq.Utils;

namespace C1.Data.ClientViews
{
	internal class ProgressiveViewOp<T> : UnaryClientViewOp<T>, IProgressiveView
	{

		public int LoadSize
		{
			get;
			set;
		}

		public override ClientViewOperatorType ClientOpType
		{
			get { return ClientViewOperatorType.ProgressiveLoading; }
		}

		private readonly PageDescriptor<T> _basePage;

		public ProgressiveViewOp(ClientViewOperator<T> source, IEnumerable<IRemoteQueryOrderKey<T>> order, int loadSize)
			: this(source, source.BaseOp, order, loadSize)
		{
		}

		private ProgressiveViewOp(ClientViewOperator<T> source, ViewImpl<T> baseOp, IEnumerable<IRemoteQueryOrderKey<T>> order, int loadSize)
			: base(source, baseOp)
		{
			_basePage = PageDescriptor<T>.PrepareBaseDescriptor(order);
			LoadSize = loadSize;
		}

		internal override View<T> CreateWrapper()
		{
			return new ProgressiveView<T>(this);
		}

		public override bool ReducesQueryOutput
		{
			get { return false; }
		}

		protected override ViewImpl<T> Clone(ViewImpl<T> baseOp)
		{
			return new ProgressiveViewOp<T>(Source, baseOp, _basePage.Order, LoadSize);
		}

		internal override IDisposable StartLoading(ClientTableRequest<T> request, Action<IClientQueryResult<T>> onFinished)
		{
			int loadSize = LoadSize;
			// A LoadSize of 0 or less falls back to a single unpaged load.
			if (loadSize <= 0) return base.StartLoading(request, onFinished);

			var allItems = new List<T>();
			IDisposable deferredMaintenanceDuringLoading = DeferMaintenance();
			ClientQueryResult<T> currentResult = null;
			PageDescriptor<T> page = _basePage.With(0, loadSize);
			// Starts as a no-op; ClientQueryResult.Create later replaces it, so a slice
			// invalidated after completion invalidates the combined result.
			Action invalidate = Disposable.Empty.Dispose;
			var synced = new Synced();

			Action fetch = null;
			fetch = delegate {
				var result = currentResult = Table.Request(request.WithQuery(request.Query.WithPaging(page)));
				result.Finished += () => Trampoline.Current.Post(delegate {
					if (result.IsSuccess) {
						// The first successful slice rebuilds the view and ends deferred
						// maintenance, so the data can start to show.
						if (deferredMaintenanceDuringLoading != null) {
							Rebuild();
							deferredMaintenanceDuringLoading.Dispose();
							deferredMaintenanceDuringLoading = null;
						}
						allItems.AddRange(result.Items);
						result.Invalidated += () => invalidate();
						// A full slice means more may follow. For example, with LoadSize 50,
						// slices of 50, 50 and 12 items yield 112 items.
						if (result.Items.Count >= page.PageSize) {
							page = page.NextPage();
							synced.Post(fetch, true);
						} else {
							IQueryResult<T> completeResult = result.State == QueryResultState.Success ? QueryResult.CreateCompleted(allItems, result.TotalItemCount, result.ValidationErrors) : result;
							onFinished(ClientQueryResult.Create(completeResult, request.Query, out invalidate));
						}
					} else {
						// On failure, the failed slice is passed on, unless its State reads
						// Success, in which case the items gathered so far are wrapped.
						IQueryResult<T> completeResult = result.State == QueryResultState.Success ? QueryResult.CreateCompleted(allItems, result.TotalItemCount, result.ValidationErrors) : result;
						onFinished(ClientQueryResult.Create(completeResult, request.Query, out invalidate));
					}
				});
			};

			fetch();

			// Disposal cancels only the slice in flight and releases deferred maintenance if it is
			// still held.
			return Disposable.Create(delegate {
				if (currentResult != null) currentResult.Cancel();
				if (deferredMaintenanceDuringLoading != null) deferredMaintenanceDuringLoading.Dispose();
			});
		}


		public override bool IsFinal
		{
			get { return true; }
		}
	}
}

/*
 * Row of a base data view that serves as its own update target. Pinning or unpinning it also asks
 * the owning view's updater to pin or unpin it, after the base handling.
 */
namespace C1.LiveLinq.LiveViews.Relation
{
	internal sealed class BaseDataRow<T> : ViewRow<T>
	{
		internal BaseDataRow(T item, ViewImpl<T> owner)
			: base(item, owner)
		{
		}

		internal override ViewRow GetUpdateTarget()
		{
			return this;
		}

		private BaseDataView<T>.SourceUpdater GetUpdater()
		{
			var key = (BaseDataView<T>)Owner;
			return key.Updater;
		}

		internal override void OnPinning()
		{
			base.OnPinning();
			GetUpdater().TryPin(this);
		}

		internal override void OnUnpinning()
		{
			base.OnUnpinning();
			GetUpdater().TryUnpin(this);
		}
	}
}

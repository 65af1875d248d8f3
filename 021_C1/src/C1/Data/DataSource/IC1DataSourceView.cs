/*
 * Interfaces through which data-source code drives collection views: loader parameters, load size
 * and move-to-first settings, paged range loading with a cache timeout and an item-release event,
 * a progressive load size, and a page count added to the standard paged view.
 */
using System;
using System.ComponentModel;
using C1.Data.DataSource.Loaders;
using C1.LiveLinq;

namespace C1.Data.DataSource
{
	/// <summary>
	/// Common interface for associated collection views that derive from C1Collection views.
	/// </summary>
	internal interface IClientViewSourceData
	{
		C1.Data.DataSource.Loaders.ClientViewSourceLoader.Parameters LoaderParameters { get; }
		ICollectionView Items { get; }
		void SetLoadSize(int value);
		void SetMoveToFirstOnLoad(bool value);
	}


	#region IVirtualData
	internal interface IVirtualData : IClientViewSourceData
	{
		void SetPageSize(int value);
		void LoadRange(int start, int length);
		void SetCacheTimeout(TimeSpan value);
		event Action<ItemsReleasingEventArgs> ItemsReleasing;
	}
	#endregion
}

namespace C1.Data
{
	#region IProgressiveView

	internal interface IProgressiveView
	{
		int LoadSize { get; set; }
	}
	#endregion

	#region IPagedCollectionViewEx

	/// <summary>
	/// Adds the number of pages to the standard paged collection view contract.
	/// </summary>
	internal interface IPagedCollectionViewEx : IPagedCollectionView
	{
		int PageCount { get; }
	}
	#endregion
}

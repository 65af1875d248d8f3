/*
 * Loads page elements step by step on the UI dispatcher, in time slices of about 40 ms, so one
 * page's header, drawing commands and annotations can be loaded across several dispatcher
 * callbacks. Add queues a page that is not fully loaded and calls Continue. While items are
 * pending, Continue schedules Load through the dispatcher taken from the first element added. Load
 * picks the lowest-index pending page in the viewport, or else the first pending item, advances
 * its state, and then calls Continue again. PreparingPage fires when work starts, and PreparedPage
 * fires when Continue finds the queue empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace C1.Phone.PdfViewer
{
	//====================================================
	// STATE MACHINE
	//----------------------------------------------------
	internal class PdfPageLoader
	{
		private class ItemToLoad
		{
			public PdfPageElement PageElement { get; set; }
			public PdfPageLoadingState State { get; set; }
		}

		// max time while the PageLoader should run (then it releases the UI thread):
		private const int MAX_MILLISECONDS_TO_RUN = 40;

		private Dispatcher _uiDispatcher;
		private Func<int, bool> _isPageInViewport;

		public event EventHandler<PreparingPageEventArgs> PreparingPage;
		private void OnPreparingPage(object sender, PreparingPageEventArgs e)
		{
			if (PreparingPage != null)
				PreparingPage(this, e);
		}

		public event EventHandler<PreparedPageEventArgs> PreparedPage;
		private void OnPreparedPage(object sender, PreparedPageEventArgs e)
		{
			if (PreparedPage != null)
				PreparedPage(this, e);
		}


		public bool HasStartedPreparing
		{
			get;
			set;
		}

		private List<ItemToLoad> _pending = new List<ItemToLoad>();

		public PdfPageLoader(Func<int, bool> isPageInViewport)
		{
			_isPageInViewport = isPageInViewport;
		}


		/// <summary>
		/// While this is true, Load returns without doing any work. Continue must be called again
		/// to resume.
		/// </summary>
		public bool IsSuspended { get; set; }

		public void Continue() // continue after a suspend
		{
			if (_pending.Count > 0)
			{
				_uiDispatcher.BeginInvoke(() =>
					{
						this.Load();
					});
			}
			else
			{
				// this happens when we scroll down (at the next pass Load 
				// will not find pending elements to load!)
				if (HasStartedPreparing)
				{
					OnPreparedPage(this, new PreparedPageEventArgs());
					HasStartedPreparing = false;
				}
			}
		}

		enum PdfPageLoadingState
		{
			Header, Commands, Annotations, Done
		}


		public void Add(PdfPageElement pageElement)
		{
			// The dispatcher is captured from the first element added, and Continue uses it to
			// schedule Load, so Add must run before any queued work can be scheduled.
			if (_uiDispatcher == null)
				_uiDispatcher = pageElement.Dispatcher;

			if (!pageElement.IsFullyLoaded)
			{
				// Adding the same element again is ignored, so each page keeps a single loading
				// state.
				bool found = _pending.Where(item => item.PageElement == pageElement).Count() != 0;
				if (!found)
				{
					// add to the beginning, so that the current page is processed at first:
					_pending.Insert(0, new ItemToLoad() { State = PdfPageLoadingState.Header, PageElement = pageElement });
				}
			}

			this.Continue();
		}

		public void Load()
		{
			if (IsSuspended)
				return;

			// A null predicate treats every page as visible. Ordering by Index makes the earliest
			// visible page win: with pages 7, 3 and 5 pending and only 3 and 5 visible, page 3 is
			// loaded.
			var itemsInViewport = (from item in _pending
								   where _isPageInViewport == null || _isPageInViewport(item.PageElement.Index)
								   orderby item.PageElement.Index
								   select item);

			var item2load = itemsInViewport.FirstOrDefault();
			if (item2load == null)
				item2load = _pending.FirstOrDefault();

			if (item2load != null)
			{
				if (!HasStartedPreparing)
				{
					OnPreparingPage(this, new PreparingPageEventArgs());
					HasStartedPreparing = true;
				}

				// will enough while time for the given page?
				DateTime beginTime = DateTime.Now;
				while ((DateTime.Now - beginTime).TotalMilliseconds < MAX_MILLISECONDS_TO_RUN)
				{
					switch (item2load.State)
					{
						case PdfPageLoadingState.Header:
							item2load.PageElement.LoadHeader();
							item2load.State = PdfPageLoadingState.Commands;
							break;

						case PdfPageLoadingState.Commands:
							// Commands may take several passes. ContinueLoadingCommands gets its
							// own 40 ms budget and returns true once every command is loaded,
							// which moves the item on to Annotations.
							if (item2load.PageElement.ContinueLoadingCommands(TimeSpan.FromMilliseconds(MAX_MILLISECONDS_TO_RUN))) 
							{
								item2load.State = PdfPageLoadingState.Annotations;
							}
							break;

						case PdfPageLoadingState.Annotations:
							item2load.PageElement.LoadAnnotations();
							item2load.State = PdfPageLoadingState.Done;
							// Removing the item here lets a later Continue find the queue empty
							// and raise PreparedPage.
							_pending.Remove(item2load);
							item2load.PageElement.IsFullyLoaded = true;
							break;

					}
				}

				this.Continue();
			}
		}

	}

}

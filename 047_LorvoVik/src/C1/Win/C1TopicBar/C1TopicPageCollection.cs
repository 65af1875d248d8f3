using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using C1.Win.C1TopicBar.Util;

namespace C1.Win.C1TopicBar
{
	/// <summary>
	/// Represents a collection of <see cref="C1TopicPage"/> objects.
	/// </summary>
	public class C1TopicPageCollection : CollectionBase
	{
		/// <summary>
		/// The owning control is fixed at construction, and every page that enters the collection
		/// is bound to it.
		/// </summary>
		private readonly C1TopicBar _topicBar;

		/// <summary>
		/// LinkStringFormat is a per-collection instance that holds a native GDI+ handle.
		/// </summary>
		StringFormat LinkStringFormat = new StringFormat();

		/// <summary>
		/// Initializes a new instance of the <see cref="C1.Win.C1TopicBar.C1TopicPageCollection"/> class that is empty and has the
		/// default initial capacity.
		/// </summary>
		/// <param name="topicBar">The C1TopicBar control that owns this page collection.</param>
		public C1TopicPageCollection(C1TopicBar topicBar)
		{
			_topicBar = topicBar;
		}

		/// <summary>
		/// Gets or sets the <see cref="C1TopicPage"/> at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to get or set.</param>
		/// <value>
		/// The element at the specified index.
		/// </value>
		public C1TopicPage this[int index]
		{
			get
			{
				// The cast succeeds for null entries, but a non-page object added through the
				// IList interface makes this indexer throw InvalidCastException.
				return (C1TopicPage)List[index];
			}
			set
			{
				// Replacing an entry goes through OnSet and OnSetComplete but not OnInsert, so the
				// new page is bound to the control here.
				if (value != null)
					value.SetInCollection(_topicBar);
				List[index] = value;
			}
		}

		/// <summary>
		/// Adds an item of type <see cref="C1TopicPage"/> to the end of the collection.
		/// </summary>
		/// <param name="value">The <see cref="C1TopicPage"/> object to be added to the end of the collection.</param>
		/// <returns>The position into which the new element was inserted.</returns>
		public int Add(C1TopicPage value)
		{
			// The returned index is the page's position at the time of adding; later inserts or
			// removals shift it.
			return List.Add(value);
		}

		/// <summary>
		/// Returns the index of an item in the <see cref="C1TopicPageCollection"/>.
		/// </summary>
		/// <param name="value">The <see cref="C1TopicPage"/> to search for in the collection.</param>
		/// <returns>
		/// The zero-based index of the <see cref="C1TopicPage"/> item if found in the <see cref="C1TopicPageCollection"/>; otherwise, -1.
		/// </returns>
		public int IndexOf(C1TopicPage value)
		{
			return List.IndexOf(value);
		}

		/// <summary>
		/// Inserts an item into the <see cref="C1TopicPageCollection"/> at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which value should be inserted.</param>
		/// <param name="value">The <c>C1TopicPage</c> to insert into the <see cref="C1TopicPageCollection"/>.</param>
		public void Insert(int index, C1TopicPage value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Removes an item from the <see cref="C1TopicPageCollection"/>.
		/// </summary>
		/// <param name="value">The <see cref="C1TopicPage"/> to remove from the collection.</param>
		public void Remove(C1TopicPage value)
		{
			// Removing a page that is not in the collection throws ArgumentException from
			// CollectionBase instead of being ignored.
			List.Remove(value);
		}

		/// <summary>
		/// Determines whether an item is in the <see cref="C1TopicPageCollection"/>.
		/// </summary>
		/// <param name="value">The <c>C1TopicPage</c> to locate in the collection.</param>
		/// <returns>
		/// <c>true</c> if the <see cref="C1TopicPage"/> item is found in the <see cref="C1TopicPageCollection"/>; otherwise, <c>false</c>.
		/// </returns>
		public bool Contains(C1TopicPage value)
		{
			return List.Contains(value);
		}

		/// <summary>
		/// Performs additional custom processes before inserting a new element into the <see cref="C1TopicPageCollection" /> instance.
		/// </summary>
		/// <param name="index">The zero-based index at which to insert value.</param>
		/// <param name="value">The new value of the element at index.</param>
		protected override void OnInsert(int index, object value)
		{
			((C1TopicPage)value).SetInCollection(_topicBar);
		}

		/// <summary>
		/// Performs additional custom processes after inserting a new element into the <see cref="C1TopicPageCollection"/> instance.
		/// </summary>
		/// <param name="index">The zero-based index at which to insert value.</param>
		/// <param name="value">The new value of the element at index.</param>
		protected override void OnInsertComplete(int index, object value)
		{
			// Layout is refreshed only after the page is stored, so the page is already in the
			// list when bounds are recalculated.
			_topicBar.RefreshBounds();
			base.OnInsertComplete(index, value);
		}

		/// <summary>
		/// Performs additional custom processes after clearing the contents of the <see cref="C1TopicPageCollection"/> instance.
		/// </summary>
		protected override void OnClearComplete()
		{
			// Clear calls this once for the whole collection, not once for each removed page, so
			// layout is recalculated a single time.
			_topicBar.RefreshBounds();
			base.OnClearComplete();
		}

		/// <summary>
		/// Performs additional custom processes after removing an element from the <see cref="C1TopicPageCollection"/> instance.
		/// </summary>
		/// <param name="index">The zero-based index at which value can be found.</param>
		/// <param name="value">The value of the element to remove from the index.</param>
		protected override void OnRemoveComplete(int index, object value)
		{
			// The removed page is not unbound from the control here; only the layout of the
			// remaining pages is refreshed.
			_topicBar.RefreshBounds();
			base.OnRemoveComplete(index, value);
		}

		/// <summary>
		/// Performs additional custom processes after setting a value in the <see cref="C1TopicPageCollection"/> instance.
		/// </summary>
		/// <param name="index">The zero-based index at which oldValue can be found.</param>
		/// <param name="oldValue">The value to replace with newValue.</param>
		/// <param name="newValue">The new value of the element at index.</param>
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			_topicBar.RefreshBounds();
			base.OnSetComplete(index, oldValue, newValue);
		}
	}
}

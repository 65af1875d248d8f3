using System.Collections;

#nullable disable

namespace C1.Win.C1TopicBar
{
	/// <summary>
	/// Provides a type-safe strongly typed collection of
	/// <see cref="C1TopicLink"/> objects used by the <see cref="C1TopicPage"/>
	/// class.
	/// </summary>
	public class C1TopicLinkCollection : CollectionBase
	{
		#region Private Fields

		private readonly C1TopicPage _topicPage;

		#endregion

		#region Public Constructors

		/// <summary>
		/// Initializes a new <see cref="C1TopicLinkCollection"/> instance.
		/// </summary>
		public C1TopicLinkCollection(C1TopicPage topicPage)
		{
			// The owning page is required, since the insert and change hooks read its TopicBar; a
			// null page makes the first insert throw.
			_topicPage = topicPage;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the element at the specified index of the collection.
		/// </summary>
		/// <param name="index">
		/// The zero-based index of the element to get or set.
		/// </param>
		/// <returns>
		/// The <see cref="C1TopicLink"/> at the specified index of the collection.
		/// </returns>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/> is not a valid index of the
		/// <see cref="C1TopicLinkCollection"/>.
		/// </exception>
		public C1TopicLink this[int index]
		{
			// CollectionBase checks the index, so an out-of-range value throws
			// ArgumentOutOfRangeException here.
			get { return (C1TopicLink)List[index]; }
			// Replacing an element runs OnSetComplete, which attaches the new link through
			// SetInCollection and relayouts the whole bar.
			set { List[index] = value; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Adds a <see cref="C1TopicLink"/> with the specified value to the
		/// <see cref="C1TopicLinkCollection"/>.
		/// </summary>
		/// <param name="value">
		/// A <see cref="C1TopicLink"/> to add to the collection.
		/// </param>
		/// <returns>
		/// The index of the <see cref="C1TopicLink"/> added to the collection.
		/// </returns>
		public int Add(C1TopicLink value)
		{
			// The return value is the position the link took; duplicates are not rejected, so the
			// same link can appear twice.
			return List.Add(value);
		}

		/// <summary>
		/// Determines the index of a specific <see cref="C1TopicLink"/> in the 
		/// <see cref="C1TopicLinkCollection"/>.
		/// </summary>
		/// <param name="value">
		/// The <see cref="C1TopicLink"/> to locate in the collection.
		/// </param>
		/// <returns>
		/// The index of <paramref name="value"/> if found in the list; otherwise, -1.
		/// </returns>
		public int IndexOf(C1TopicLink value)
		{
			return (List.IndexOf(value));
		}

		/// <summary>
		/// Inserts a <see cref="C1TopicLink"/> value into the 
		/// <see cref="C1TopicLinkCollection"/> at the specified index.
		/// </summary>
		/// <param name="index">
		/// An <see cref="int"/>. The zero-based index at which value should be inserted.
		/// </param>
		/// <param name="value">
		/// A <see cref="C1TopicLink"/> to insert into the collection.
		/// </param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/> is not a valid index of the
		/// <see cref="C1TopicLinkCollection"/>.
		/// </exception>
		public void Insert(int index, C1TopicLink value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Removes a <see cref="C1TopicLink"/> from the
		/// <see cref="C1TopicLinkCollection"/>.
		/// </summary>
		/// <param name="value">
		/// The <see cref="C1TopicLink"/> to remove from the collection.
		/// </param>
		public void Remove(C1TopicLink value)
		{
			// A link that is not in the list is ignored without an error; removing one still
			// triggers a relayout through OnRemoveComplete.
			List.Remove(value);
		}

		/// <summary>
		/// Determines whether a specified <see cref="C1TopicLink"/> value is in the
		/// <see cref="C1TopicLinkCollection"/>.
		/// </summary>
		/// <param name="value">
		/// The <see cref="C1TopicLink"/> to locate in the collection.
		/// </param>
		/// <returns>
		/// <b>true</b> if value is found in the collection;
		/// otherwise, <b>false</b>.
		/// </returns>
		public bool Contains(C1TopicLink value)
		{
			// If value is not of type C1TopicLink, this will return false.
			return (List.Contains(value));
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Perform additional custom processes when inserting a new
		/// <see cref="C1TopicLink"/> instance into the collection.
		/// </summary>
		/// <param name="index">
		/// The index at which to insert.
		/// </param>
		/// <param name="value">
		/// A <see cref="C1TopicLink"/> instance.
		/// </param>
		protected override void OnInsert(int index, object value)
		{
			((C1TopicLink)value).SetInCollection(_topicPage.TopicBar, _topicPage);
		}

		/// <summary>
		/// Perform additional custom processes after inserting a new 
		/// <see cref="C1TopicLink"/> instance into the collection.
		/// </summary>
		/// <param name="index">
		/// The index at which to insert.
		/// </param>
		/// <param name="value">
		/// A <see cref="C1TopicLink"/> instance.
		/// </param>
		protected override void OnInsertComplete(int index, object value)
		{
			// Every change to the list resizes all pages and the scroll range of the bar, because
			// a page's height depends on how many links it holds.
			_topicPage.TopicBar.RefreshBounds();
			base.OnInsertComplete(index, value);
		}

		/// <summary>
		/// Performs additional custom processes after clearing the contents 
		/// of the collection.
		/// </summary>
		protected override void OnClearComplete()
		{
			// Clear removes every link at once, so the layout is rebuilt here a single time rather
			// than once for each link.
			_topicPage.TopicBar.RefreshBounds();
			base.OnClearComplete();
		}

		/// <summary>
		/// Performs additional custom processes after removing an element from 
		/// the collection.
		/// </summary>
		/// <param name="index">
		/// The zero-based index at which value can be found.
		/// </param>
		/// <param name="value">
		/// The value of the element to remove from index.
		/// </param>
		protected override void OnRemoveComplete(int index, object value)
		{
			_topicPage.TopicBar.RefreshBounds();
			base.OnRemoveComplete(index, value);
		}

		/// <summary>
		/// Performs additional custom processes after setting a value in
		/// the collection.
		/// </summary>
		/// <param name="index">
		/// The zero-based index at which oldValue can be found.
		/// </param>
		/// <param name="oldValue">
		/// The value to replace with newValue.
		/// </param>
		/// <param name="newValue">
		/// The new value of the element at index.
		/// </param>
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			((C1TopicLink)newValue).SetInCollection(_topicPage.TopicBar, _topicPage);
			_topicPage.TopicBar.RefreshBounds();
			base.OnSetComplete(index, oldValue, newValue);
		}

		#endregion
	}
}

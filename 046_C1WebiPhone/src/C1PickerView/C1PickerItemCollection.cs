using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace C1.Web.iPhone.C1PickerView
{
	/// <summary>
	/// The <see cref="C1PickerItemCollection"/> collection is a collection of C1PickerItem objects for C1PickerView.
	/// </summary>
	public class C1PickerItemCollection : C1ObservableItemCollection<C1Picker, C1PickerItem>, IJsonEmptiable
	{
		/// <summary>
		/// Creates a new instance of the <see cref="C1PickerItemCollection"/> class.
		/// </summary>
		public C1PickerItemCollection(C1Picker owner) : base(owner)
		{
		}

		/// <summary>
		/// Clears the item collection
		/// </summary>
		public void Clear()
		{
			ClearItems();
		}

		/// <summary>
		/// Adds a <see cref="C1PickerItem"/> object to the collection.
		/// </summary>
		/// <param name="child">The <see cref="C1PickerItem"/> to add to the collection.</param>
		public void Add(C1PickerItem child)
		{
			// Null items are silently ignored.
			if (child != null)
			{
				Insert(Count, child);
			}
		}

		/// <summary>
		/// Inserts a <see cref="C1PickerItem"/> object into the collection at the specified index.
		/// </summary>
		/// <param name="index">The location within the collection to insert the <see cref="C1PickerItem"/>.</param>
		/// <param name="child">The <see cref="C1PickerItem"/> to insert into the collection.</param>
		public void Insert(int index, C1PickerItem child)
		{
			// The owner and index are set on the item before insertion; indexes of the items after
			// it are not updated, although rendering refreshes them.
			child.SetOwner(Owner, index);

			// When the collection is empty the item goes to 0, whatever index is passed, so
			// inserting into an empty collection never fails on the index.
			if (Count == 0)
			{
				InsertItem(0, child);
			}
			else
			{
				InsertItem(index, child);
			}
		}

		/// <summary>
		/// Removes a <see cref="C1PickerItem"/> object from the collection.
		/// </summary>
		/// <param name="child">The <see cref="C1PickerItem"/> to remove from the collection.</param>
		public void Remove(C1PickerItem child)
		{
			// A missing item gives IndexOf -1, which is passed straight to RemoveAt.
			RemoveAt(IndexOf(child));
		}

		/// <summary>
		/// Removes a <see cref="C1PickerItem"/> object from the collection at the specified index.
		/// </summary>
		/// <param name="index">The index of the <see cref="C1PickerItem"/> to remove within the <see cref="C1PickerItemCollection"/> collection.</param>
		public void RemoveAt(int index)
		{
			RemoveItem(index);
		}

		public bool IsEmpty
		{
			get
			{
				return (Count <= 0);
			}
		}
	}
}

/*
 * Holds the C1Picker drums of a C1PickerView; each insert first gives the picker its owning view
 * and index through SetOwner, so the picker can reach that view when it renders.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace C1.Web.iPhone.C1PickerView
{
	public class C1PickerCollection : C1ObservableItemCollection<C1PickerView, C1Picker>, IJsonEmptiable
	{
		public C1PickerCollection(C1PickerView owner) : base(owner)
		{
		}

		public void Clear()
		{
			ClearItems();
		}

		public void Add(C1Picker child)
		{
			if (child != null)
			{
				Insert(Count, child);
			}
		}

		public void Insert(int index, C1Picker child)
		{
			child.SetOwner(Owner, index);

			// On an empty collection the picker goes in at position 0 whatever index was passed,
			// though SetOwner has already recorded that index.
			if (Count == 0)
			{
				InsertItem(0, child);
			}
			else
			{
				InsertItem(index, child);
			}
		}

		public void Remove(C1Picker child)
		{
			RemoveAt(IndexOf(child));
		}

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

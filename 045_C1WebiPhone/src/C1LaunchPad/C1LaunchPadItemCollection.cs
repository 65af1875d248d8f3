/*
 * Holds launch-pad tile items, and gives each item its owner pad on insert so that its URLs
 * resolve through that pad. IsEmpty lets JSON serialization treat a zero-count collection as
 * empty.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.ComponentModel.Design.Serialization;

namespace C1.Web.iPhone.C1LaunchPad
{
	/// <summary>
	/// Represents the collection of C1LaunchPadItem controls inside the <see cref="C1LaunchPage"/> control.
	/// </summary>
	public class C1LaunchPadItemCollection : C1ObservableItemCollection<C1LaunchPad, C1LaunchPadItem>, IJsonEmptiable
	{
		#region ** fields
		private C1LaunchPage _page;
		#endregion

		#region ** c-tor
		public C1LaunchPadItemCollection(C1LaunchPad owner, C1LaunchPage page)
									: base(owner)
		{
			this._page = page;
		}
		#endregion

		#region ** object model
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public C1LaunchPage Page
		{
			get
			{
				return _page;
			}
		}

        public void Clear()
        {
            base.ClearItems();
        }

		public void Add(C1LaunchPadItem child)
		{
			if (child == null)
				return;
			// A null child is ignored; any other child is appended at the current end.
			this.Insert(Count, child);
		}

		public void Insert(int index, C1LaunchPadItem child)
		{
			// The owner is set before insertion. On an empty collection the index is ignored and
			// the item goes to position 0, so Insert(3, x) on an empty collection puts x first.
			child.SetLaunchPad(Owner);
			if (this.Count == 0)
			{
				this.InsertItem(0, child);
			}
			else
			{
				this.InsertItem(index, child);
			}
		}

		public void Remove(C1LaunchPadItem child)
		{
			int index = this.IndexOf(child);
			// Removing an item that is not in the collection does nothing.
			if (index >= 0)
				this.RemoveAt(index);
		}

        public void RemoveAt(int index)
		{
            this.RemoveItem(index);
		}
		#endregion

		#region ** IJsonEmptiable
		/// <summary>
		/// Gets a value indicating whether the collection is serialized to empty json string ("").
		/// </summary>
		[Browsable(false)]
		public bool IsEmpty
		{
			get
			{
				return this.Count <= 0;
			}
		}
        #endregion
    }
}

using System;
using System.Collections;
using System.Web.UI;

namespace C1.Web.iPhone.C1MultiView
{
    /// <summary>
    /// Collection of <see cref="C1View"/> controls.
    /// </summary>
    public class C1ViewCollection : ControlCollection, System.Collections.IList
    {
        #region Ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="T:C1ViewCollection"/> class.
        /// </summary>
        /// <param name="owner">The multi view control that the instance belongs to.</param>
        public C1ViewCollection(C1MultiView owner)
            : base(owner)
        {
        }
        #endregion

        #region IList members
        /// <summary>
        /// Returns the count after the add rather than the new item's index, which is one higher
        /// (for example 3 instead of 2 after adding a third view).
        /// </summary>
        int IList.Add(object value)
        {
            // Every entry point checks the type first; the check also sets the view's Owner, even
            // for Contains and IndexOf.
            CheckIsC1View(value);
            base.Add((Control)value);
            return this.Count;
        }
        void IList.Clear() { base.Clear(); }
        bool IList.Contains(object value)
        {
            CheckIsC1View(value);
            return base.Contains((Control)value);
        }
        int IList.IndexOf(object value)
        {
            CheckIsC1View(value);
            return base.IndexOf((Control)value);
        }
        void IList.Insert(int index, object value)
        {
            CheckIsC1View(value);
            base.AddAt(index, (Control)value);
        }
        void IList.Remove(object value)
        {
            CheckIsC1View(value);
            base.Remove((Control)value);
        }
        void IList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }
        bool IList.IsFixedSize
        {
            get { return false; }
        }
        bool IList.IsReadOnly
        {
            get { return false; }
        }
        /// <summary>
        /// Gets the view at the specified index.
        /// </summary>
        public new object this[int index]
        {
            get
            {
                return base[index];
            }
            // The setter ignores the value, so views cannot be replaced by index.
            set
            {
            }
        }
        #endregion

        #region ControlCollection overrides (Add, AddAt, Clear and Remove methods, changes to have invisible views when they are deleted)

        /// <summary>
        /// Adds the specified System.Web.UI.Control object to the System.Web.UI.ControlCollection
        /// object.
        /// </summary>
        /// <param name="child">The System.Web.UI.Control to add to the System.Web.UI.ControlCollection object.</param>
        public override void Add(Control child)
        {
            CheckIsC1View(child);
            base.Add(child);
        }

        /// <summary>
        /// Adds the specified System.Web.UI.Control object to the System.Web.UI.ControlCollection
        ///     object at the specified index position.
        /// </summary>
        /// <param name="child">The System.Web.UI.Control to add to the System.Web.UI.ControlCollection object.</param>
        /// <param name="index">The zero-based index location in the collection where the control is inserted.</param>
        public override void AddAt(int index, Control child)
        {
            // The insert happens first, so the selection shift below applies to a collection that
            // already holds the new view.
            CheckIsC1View(child);
            base.AddAt(index, child);

            C1MultiView multiple = this.MultiPage;
            int selIndex = multiple.SelectedIndex;
            // An insert at or before the selected position moves the selected view up by one. For
            // example, with selection 2, inserting at 0 makes it 3 so the same view stays
            // selected.
            if (index <= selIndex) //adjust SelectedIndex
                multiple.SelectedIndex = selIndex +1;
        }

        /// <summary>
        /// Clears the current System.Web.UI.Control array from the System.Web.UI.ControlCollection
        /// object.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            C1MultiView multiple = this.MultiPage;
            // An empty collection has no valid selection, so -1 marks none.
            multiple.SelectedIndex = -1;
        }

        /// <summary>
        /// Removes the specified System.Web.UI.Control instance from the System.Web.UI.ControlCollection
        /// object.
        /// </summary>
        /// <param name="value">The System.Web.UI.Control object to remove from the System.Web.UI.ControlCollection collection.</param>
        public override void Remove(Control value)
        {
            // The index is read before removal; a control not in the collection gives -1, which
            // RemoveTimes ignores.
            int index = this.IndexOf(value);
            int selIndex = this.MultiPage.SelectedIndex;
            if (index >= 0)
                base.RemoveAt(index);
            RemoveTimes(index, selIndex);
        }

        /// <summary>
        /// Removes the specified System.Web.UI.Control instance from the System.Web.UI.ControlCollection
        /// object at the specified index location.
        /// </summary>
        /// <param name="index">The index location in the collection of the System.Web.UI.Control to remove.</param>
        public override void RemoveAt(int index)
        {
            int selIndex = this.MultiPage.SelectedIndex;
            base.RemoveAt(index);
            RemoveTimes(index, selIndex);
        }
        /// <summary>
        /// Keeps SelectedIndex pointing at the same view after a removal. Removing below the
        /// selection moves it down by one. Removing the selected last view moves the selection to
        /// the new last view, or to -1 when the collection is now empty. selIndex is the
        /// selection read before the removal.
        /// </summary>
        private void RemoveTimes(int index, int selIndex)
        {
            C1MultiView multiple = this.MultiPage;
            if (index < 0 || index > this.Count )
                return;
            if (selIndex >= 0)
            {
                if (index < selIndex) //adjust SelectedIndex
                    multiple.SelectedIndex = selIndex - 1;
                else if ((index == selIndex) && (this.Count <= selIndex)) //adjust SelectedIndex
                    multiple.SelectedIndex = this.Count - 1;
            }
        }
        #endregion

        #region Internal Members
        internal C1MultiView MultiPage
        {
            get { return ((C1MultiView)this.Owner); }
        }

        /// <summary>
        /// Rejects any child that is not a C1View, then makes the multi view its owner so the
        /// view's Index and Selected work.
        /// </summary>
        internal void CheckIsC1View(object value)
        {
            if( !(value is C1View)) 
            {
                throw new Exception("Child can only be a C1PageView control.");
            }
            ((C1View)value).Owner = this.MultiPage;
        }
        #endregion
    }
}

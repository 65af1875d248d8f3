namespace C1.Web.iPhone.C1LaunchPad
{
  using System;
  using System.ComponentModel;
  using System.Drawing.Design;
  using System.Web.UI;

  /// <summary>
  /// Represents a collection of <see cref="C1LaunchPadItem"/> objects contained
  /// in a <see cref="C1LaunchPage"/> or <see cref="C1LaunchPad"/> element.
  /// </summary>
  /// <remarks>
  /// <p>The <see cref="C1LaunchPadItemCollection"/> class is used to create a 
  ///   a programmatic interface to the <see cref="C1LaunchPadItem"/> objects
  ///   contained in the <see cref="C1LaunchPage"/> element.  Members of this 
  ///   collection are defined any <see cref="C1LaunchPadItem"/> controls 
  ///   added to the parent <see cref="C1LaunchPad"/> control.</p>
  /// <p>The <b>C1LaunchPadItemCollection</b> class provides properties and methods you use to 
  ///   manage the items of the <see cref="C1LaunchPage"/>.</p>
  /// </remarks>
  public class C1LaunchPadItemCollection : C1ObservableItemCollection<C1LaunchPad, C1LaunchPadItem>, IJsonEmptiable {

    /// <summary>
    /// Null for the toolbar collection; set when the collection belongs to a page.
    /// </summary>
    private C1LaunchPage _page;

    /// <summary>
    /// Initializes a new instance of the <see cref="C1LaunchPadItemCollection"/> class.
    /// </summary>
    /// <param name="owner">The C1LaunchPad object that owns the <see cref="C1LaunchPadItem"/> objects in the collection.</param>
    /// <param name="page">The <see cref="C1LaunchPage"/> object that contains the collection.</param>
    public C1LaunchPadItemCollection(C1LaunchPad owner, C1LaunchPage page)
      : base(owner) {
      _page = page;
    }

    /// <summary>
    /// Gets the page that contains the collection.
    /// </summary>
    /// <value>The <see cref="C1LaunchPage"/> object that owns the collection.</value>
    /// <remarks>
    ///   <p>The collection contains all C1LaunchPadItem controls contained in
    /// the owning page.</p>
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public C1LaunchPage Page {
      get {
        return _page;
      }
    }

    public void Clear() {
      ClearItems();
    }

    public void Add(C1LaunchPadItem child) {
      if (child != null) {
        // Null children are ignored; non-null ones always go to the end.
        Insert(this.Count, child);
      }
    }

    public void Insert(int index, C1LaunchPadItem child) {
      // The owner is set before insertion so the item can resolve URLs as soon as it is in the
      // collection.
      child.SetParent(Owner);

      if (Count == 0) {
        InsertItem(0, child);
        return;
      }

      InsertItem(index, child);
    }

    public void Remove(C1LaunchPadItem child) {
      // IndexOf returns -1 for an item that is not present, and RemoveAt is then called with -1.
      this.RemoveAt(this.IndexOf(child));
    }

    public void RemoveAt(int index) {
      this.RemoveItem(index);
    }

    /// <summary>
    /// Indicates whether this collection is empty.
    /// </summary>
    [Browsable(false)]
    public bool IsEmpty {
      get {
        return Count <= 0;
      }
    }
  }
}

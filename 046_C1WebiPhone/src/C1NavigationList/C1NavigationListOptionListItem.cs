namespace C1.Web.iPhone.C1NavigationList
{
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.ComponentModel;

	/// <summary>
	///     Represents the top level of <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItem"/> that are displayed in a hierarchical structure within the navigation list.
	/// </summary>
	[ToolboxItem(false)]
	[DefaultProperty("Text")]
	public class C1NavigationListOptionListItem : C1NavigationListItem
	{
		private C1NavigationListOptionItemCollection _items;

		/// <summary>
		///     Constructor.
		/// </summary>
		public C1NavigationListOptionListItem()
			: base()
		{
			// The collection is a view over base.Items, so option items are stored in the same
			// list that Items exposes.
			_items = new C1NavigationListOptionItemCollection(this);
		}

		/// <summary>
		///     Specifies a collection of <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItem"/> objects that are contained by the parent object.
		/// </summary>
		[
		C1Description("C1NavigationListOptionListItem.OptionItems"),
		C1Category("Category.Appearance"),
		PersistenceMode(PersistenceMode.InnerProperty),
		Browsable(false),
		Layout(LayoutType.Appearance),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		MergableProperty(false),
		NotifyParentProperty(true),
		RefreshProperties(RefreshProperties.All)
		]
		public virtual C1NavigationListOptionItemCollection OptionItems
		{
			get
			{
				return _items;
			}
		}

		/// <summary>
		///     Gets the selected <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItem"/> object from <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionItemCollection"/>.
		/// </summary>
		[
		Browsable(false)
		]
		public virtual C1NavigationListOptionItem CheckedOptionItem
		{
			get
			{
				// Returns the first checked item in collection order. If several are checked, the
				// later ones are ignored; if none are checked, null is returned.
				C1NavigationListOptionItemCollection items = this.OptionItems;
				for (int i = 0; i < items.Count; ++i)
				{
					if (items[i].Checked == true)
					{
						return items[i];
					}
				}
				return null;
			}
		}

		/// <summary>
		///     Gets or sets the detail text; returns the text of the checked option item when there is one.
		/// </summary>
		public override string DetailText
		{
			get
			{
				// A checked option overrides any detail text that was set. The stored value shows
				// again only when nothing is checked.
				C1NavigationListOptionItem selectedItem = this.CheckedOptionItem;
				if (selectedItem != null)
				{
					return selectedItem.Text;
				}
				return base.DetailText;
			}
			set
			{
				// The setter always stores the value, even while a checked option hides it in the
				// getter.
				base.DetailText = value;
			}
		}

		#region forbid Items Property

		/// <summary>
		///     This property is not applicable for the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionListItem"/> object.
		/// </summary>
		[
		EditorBrowsable(EditorBrowsableState.Never),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public override C1NavigationListItemCollection Items
		{
			// Only hidden from the designer and IntelliSense; it still returns the shared list
			// that also holds the option items.
			get
			{
				return base.Items;
			}
		}

		/// <summary>
		///     This property is not applicable for the <see cref="C1.Web.iPhone.C1NavigationList.C1NavigationListOptionListItem"/> object.
		/// </summary>
		[
		EditorBrowsable(EditorBrowsableState.Never),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public override ITemplate Template
		{
			get
			{
				return base.Template;
			}
			set
			{
				base.Template = value;
			}
		}

		#endregion

		/// <summary>
		/// Returns the css-class names of the base item with "C1OptionListItem" appended.
		/// </summary>
		/// <returns>
		/// The css className string.
		/// </returns>
		protected override string DetermineListItemCssClasses()
		{
			string theCssClasses = base.DetermineListItemCssClasses();
			// The separator is added only when the base returned classes, so the result never
			// starts with a space. For example, "" gives "C1OptionListItem", and "A" gives "A
			// C1OptionListItem".
			if (theCssClasses != "")
				theCssClasses += " ";
			theCssClasses += "C1OptionListItem";
			return theCssClasses;
		}
	}
}

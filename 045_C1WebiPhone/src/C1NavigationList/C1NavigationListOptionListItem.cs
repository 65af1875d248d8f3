using System.ComponentModel;
using System.Web.UI;

namespace C1.Web.iPhone.C1NavigationList
{
    /// <summary>
    /// A nested list of C1NavigationListOptionItem objects that can contains its own child items. 
    /// </summary>
    [
    DefaultProperty("Text"), 
    ToolboxItem(false)
    ]
    public class C1NavigationListOptionListItem : C1NavigationListItem
    {
        /// <summary>
        /// Created in the constructor from "this", so OptionItems and Items always share the same
        /// storage.
        /// </summary>
        private C1NavigationListOptionItemCollection _optionItems;

        /// <summary>
        /// Creates new instance of the C1NavigationListOptionListItem class.
        /// </summary>
        public C1NavigationListOptionListItem()
        {
            _optionItems = new C1NavigationListOptionItemCollection(this);
        }

        #region properties

        /// <summary>
        /// Gets a collection that contains the options of the item.
        /// </summary>
        [
		NotifyParentProperty(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		C1Description("C1NavigationListOptionListItem.OptionItems"),
        C1Category("Category.Appearance"),
        Browsable(false),
        MergableProperty(false),
        PersistenceMode(PersistenceMode.InnerProperty),
		LayoutAttribute(LayoutType.Appearance),
		RefreshProperties(RefreshProperties.All)
		]
        public virtual C1NavigationListOptionItemCollection OptionItems
        {
            get
            {
                return _optionItems; 
            }
        }

        /// <summary>
        /// Gets the checked option in the child items collection.
        /// </summary>
		[Browsable(false)]
		public virtual C1NavigationListOptionItem CheckedOptionItem
		{
			get
			{
				// Options are scanned in order, and the first checked one wins; if several are
				// checked, only the lowest index counts, and null is returned when none is
				// checked.
				C1NavigationListOptionItemCollection options = OptionItems;
				
				for (int i = 0; i < options.Count; i++)
				{
					if (options[i].Checked)
						return options[i];
				}
				return null;
			}
		}

        /// <summary>
        /// Gets or sets the detail text (displayed at the right side of the item).
        /// </summary>
		public override string DetailText
		{
			get
			{
				// A checked option's Text overrides any explicitly set detail text; the stored
				// base value shows only when nothing is checked.
				C1NavigationListOptionItem checkedItem = CheckedOptionItem;

				if (checkedItem != null)
					return checkedItem.Text;
				else
					return base.DetailText; 
			}
			set
			{
				// The setter stores the base value even while an option is checked, but the getter
				// keeps returning the checked option's text until no option is checked.
				base.DetailText = value;
			}
		}
        
        #endregion properties

        #region C1NavigationListItem overriden

        /// <summary>
        /// This property has no sense for the C1NavigationListOptionListItem object so it's browsable=false.
        /// </summary>
        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), 
        Browsable(false), 
        EditorBrowsable(EditorBrowsableState.Never)
        ]
        public override C1NavigationListItemCollection Items
        {
            get
            {
                // Still returns the real child collection, because OptionItems is a view over it;
                // only design-time visibility is hidden.
                return base.Items;
            }
        }
        
        /// <summary>
        /// Gets or sets the template for item.
        /// This property has no sense for the C1NavigationListOptionListItem object so it's browsable=false.
        /// </summary>
        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), 
        Browsable(false), 
        EditorBrowsable(EditorBrowsableState.Never)
        ]
        public override ITemplate Template
        {
            get { return base.Template; }
            set { base.Template = value; }
        }

		/// <summary>
		/// This method determines the css classes that should be assigned to the list item.
		/// </summary>
		/// <returns>class names</returns>
		protected override string DetermineListItemCssClasses()
		{
			string classAttributes = base.DetermineListItemCssClasses();

			// A separating space is added only when the base produced classes, so the result never
			// starts with a space, e.g. "" gives "C1OptionListItem" and "A" gives "A
			// C1OptionListItem".
			if (classAttributes != "")
			{
				classAttributes += " ";
			}
			classAttributes += "C1OptionListItem";

			return classAttributes;
		}
		#endregion C1NavigationListItem overriden
    }
}

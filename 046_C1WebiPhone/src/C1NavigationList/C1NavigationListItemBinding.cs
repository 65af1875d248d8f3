using System;
using System.ComponentModel;
using System.Web.UI;

namespace C1.Web.iPhone.C1NavigationList
{
	/// <summary>
	/// Implements a tree node binding for databinding to a tree of items.
	/// </summary>
	[System.ComponentModel.DefaultProperty("TextField")]
    public sealed class C1NavigationListItemBinding : System.ICloneable, IDataSourceViewSchemaAccessor
	{

        #region Fields
        /// <summary>
        /// Used only through IDataSourceViewSchemaAccessor. Clone does not copy it.
        /// </summary>
        private object _dataSourceViewSchema;

        /// <summary>
        /// -1 means no depth is set, so the rule is not tied to one level. A rule with depth -1 and
        /// an empty DataMember is the collection's default binding.
        /// </summary>
        private int _depth = -1;
        /// <summary>
        /// An empty DataMember means the rule is not tied to one member. The default-binding checks
        /// rely on this being "" rather than null.
        /// </summary>
        private string _member = "";
        private string _type = "";
        private string _textField = "";
        private string _imageUrlField = "";
        private string _navigateUrlField = "";
        private string _commandNameField = "";
        private string _commandArgumentField = "";
        #endregion

        #region " Initialization "


        /// <summary>
        /// Constructor for the C1NavigationListItemBinding class.
        /// </summary>
        public C1NavigationListItemBinding()
        {
        }

        /// <summary>
        /// Constructor for the C1NavigationListItemBinding class specifying a DataMember.
        /// </summary>
        /// <param name="dataMember">DataMember name for binding.</param>
        public C1NavigationListItemBinding(string dataMember)
        {
            this.DataMember = dataMember;
        }

        /// <summary>
        /// Creates a clone of an existing C1NavigationListItemBinding.
        /// </summary>
        /// <returns>Returns the cloned item.</returns>
        public object Clone()
        {
            // Every public rule field is copied into the new binding. The design-time schema is
            // left behind.
            C1NavigationListItemBinding newBinding = new C1NavigationListItemBinding();
            newBinding.DataMember = DataMember;
            newBinding.Depth = Depth;
            newBinding.ItemTypeField = ItemTypeField;
            newBinding.TextField = TextField;
            newBinding.ImageUrlField = ImageUrlField;
            newBinding.NavigateUrlField = NavigateUrlField;
            newBinding.CommandNameField = CommandNameField;
            newBinding.CommandArgumentField = CommandArgumentField;
            return newBinding;
        }

        #endregion

        #region " Public Properties "

        /// <summary>
		/// Gets or sets the name of the table or collection of data that this node should bind 
		/// to at this depth of the tree. The value is of the form "A.B" where A is the name of the data 
		/// member to bind to, and B is the name of the list, table, or collection that this member is 
		/// part of. If the property is Empty, the data is directly bound to the node at this depth in 
		/// the tree.
		/// </summary>
        [C1Description("C1NavigationListItemBinding.DataMember"), 
        C1Category("Category.Data"), DefaultValue("")]
		public string DataMember
		{
			get
			{
				return this._member;
			}
			set
			{
				this._member = value;
			}
		}

        /// <summary>
        /// Gets or sets the depth within the tree that this <see cref="C1NavigationListItemBinding"/> applies to. 
        /// Though hierarchal trees may have any number of levels, the control uses a limited
        /// number of levels to improve performance for client-side trees.
        /// </summary>
        [
        TypeConverter(typeof(System.Web.UI.Design.WebControls.TreeNodeBindingDepthConverter)),
        C1Description("C1NavigationListItemBinding.Depth"), 
        C1Category("Category.Data"), DefaultValue(-1)
        ]
        public int Depth
        {
            get
            {
                return this._depth;
            }
            set
            {
                this._depth = value;
            }
        }

        /// <summary>
        /// Gets or sets a field name within the table or collection that this node should bind to, 
        /// which determines the data member that supplies the type of the item.
        /// </summary>
        [
        TypeConverter(typeof(System.Web.UI.Design.DataSourceViewSchemaConverter)),
        C1Description("C1NavigationListItemBinding.ItemTypeField"), 
        C1Category("Category.Databindings"), DefaultValue("")
        ]
        public string ItemTypeField
        {
            get
            {
                return this._type;
            }
            set
            {
                this._type = value;
            }
        }

        /// <summary>
        /// Gets or sets a field name within the table or collection that this node should bind to, 
        /// which determines the data member that supplies the value for the text of the item.
        /// </summary>
        [
        TypeConverter(typeof(System.Web.UI.Design.DataSourceViewSchemaConverter)),
        C1Description("C1NavigationListItemBinding.TextField"), 
        C1Category("Category.Databindings"), DefaultValue("")
        ]
        public string TextField
        {
            get
            {
                return this._textField;
            }
            set
            {
                this._textField = value;
            }
        }

        /// <summary>
        /// Gets or sets a field name within the table or collection that this node should bind to, 
        /// which determines the data member that supplies the value for the image url of the item.
        /// </summary>
        [
        TypeConverter(typeof(System.Web.UI.Design.DataSourceViewSchemaConverter)),
        C1Description("C1NavigationListItemBinding.ImageUrlField"), 
        C1Category("Category.Databindings"), DefaultValue("")
        ]
        public string ImageUrlField
        {
            get
            {
                return this._imageUrlField;
            }
            set
            {
                this._imageUrlField = value;
            }
        }

        /// <summary>
        /// Gets or sets a field name within the table or collection that this node should bind to, 
        /// which determines the data member that supplies the value for the navigate url of the item.
        /// </summary>
        [
        TypeConverter(typeof(System.Web.UI.Design.DataSourceViewSchemaConverter)),
        C1Description("C1NavigationListItemBinding.NavigateUrlField"), 
        C1Category("Category.Databindings"), DefaultValue("")
        ]
        public string NavigateUrlField
        {
            get
            {
                return this._navigateUrlField;
            }
            set
            {
                this._navigateUrlField = value;
            }
        }

        /// <summary>
        /// Gets or sets a field name within the table or collection that this node should bind to, 
        /// which determines the data member that supplies the value for the command name of the item.
        /// </summary>
        [
        TypeConverter(typeof(System.Web.UI.Design.DataSourceViewSchemaConverter)),
        C1Description("C1NavigationListItemBinding.CommandNameField"), 
        C1Category("Category.Databindings"), DefaultValue("")
        ]
        public string CommandNameField
        {
            get
            {
                return this._commandNameField;
            }
            set
            {
                this._commandNameField = value;
            }
        }

        /// <summary>
        /// Gets or sets a field name within the table or collection that this node should bind to, 
        /// which determines the data member that supplies the value for the command argument of the item.
        /// </summary>
        [
        TypeConverter(typeof(System.Web.UI.Design.DataSourceViewSchemaConverter)),
        C1Description("C1NavigationListItemBinding.CommandArgumentField"), 
        C1Category("Category.Databindings"), DefaultValue("")
        ]
        public string CommandArgumentField
        {
            get
            {
                return this._commandArgumentField;
            }
            set
            {
                this._commandArgumentField = value;
            }
        }


        #region IDataSourceViewSchemaAccessor

        /// <summary>
        /// <para>Gets and sets the schema of the DataSourceView type
        /// for the control. This property is of type <see cref="object"/>.</para>
        /// </summary>
        /// <remarks>
        /// <para>The <b>DataSourceViewSchema</b> property allows access to the schema of the
        /// DataSource type at design-time without requiring a reference to
        /// the specific DataSource type in the Microsoft .NET Framework. This
        /// property is exposed through an explicitly-implemented interface
        /// type.</para>
        /// </remarks>
        object IDataSourceViewSchemaAccessor.DataSourceViewSchema
        {
            get
            {
                return this._dataSourceViewSchema;
            }
            set
            {
                this._dataSourceViewSchema = value;
            }
        }

        #endregion

        #endregion

        #region " Public Methods "

        /// <summary>
        /// Returns the textual representation of the object.
        /// </summary>
        /// <returns>String representing the object.</returns>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(this.DataMember))
            {
                return this.DataMember;
            }

            // Gives a readable label in editors when the rule names no data member.
            return "Empty Binding";
        }

        #endregion
    }

    /// <summary>
    /// A collection of <see cref="C1NavigationListItemBinding"/> objects.
    /// </summary>
    public class C1NavigationListItemBindingCollection : C1ObservableItemCollection<C1NavigationList, C1NavigationListItemBinding>
    {
        private readonly C1NavigationList _owner;

        /// <summary>
        /// The fallback <see cref="C1NavigationListItemBinding"/> of this collection. This object is selected when a target data item is not matched to any of the bound members.
        /// </summary>
        private C1NavigationListItemBinding _defaultBinding;

        /// <summary>
        /// Internal constructor that stores the owner list.
        /// </summary>
        /// <param name="owner">The C1NavigationList that created the collection.</param>
        internal C1NavigationListItemBindingCollection(C1NavigationList owner)
            : base(owner)
        {
            // The handlers below keep _defaultBinding in step with every kind of change to the
            // collection. A change that skips these events leaves the cached default stale.
            this._owner = owner;
            this.Cleared += new CollectionChangedEventHandler(OnBindingsCleared);
            this.ItemAdded += new CollectionChangedEventHandler(OnBindingAdded);
            this.ItemRemoved += new CollectionChangedEventHandler(OnBindingRemoved);
            this.ItemReplaced += new CollectionChangedEventHandler(OnBindingReplaced);
        }

        /// <summary>
        /// Raised when the collection of node bindings is cleared.
        /// </summary>
        /// <param name="sender">Who sent the event.</param>
        /// <param name="e">The arguments specifying which binding was modified and how.</param>
        private void OnBindingsCleared(object sender, CollectionChangedEventArgs e)
        {
            // After Clear there are no rules left, so there can be no default.
            this._defaultBinding = null;
        }

        /// <summary>
        /// Raised when a node binding is replaced in the collection, keeps track of the default binding.
        /// </summary>
        /// <param name="sender">Who sent the event.</param>
        /// <param name="e">The arguments specifying which binding was modified and how.</param>
        private void OnBindingReplaced(object sender, CollectionChangedEventArgs e)
        {
            C1NavigationListItemBinding newBinding = e.Item as C1NavigationListItemBinding;
            // A replacement item becomes the default only when it has the default shape: an empty
            // DataMember and Depth -1.
            if (newBinding != null && newBinding.DataMember.Length == 0 && newBinding.Depth == -1)
            {
                // This is the new default binding.
                this._defaultBinding = newBinding;
            }
            else if (newBinding != null)
            {
                this.ClearDefaultBinding();
            }
        }

        /// <summary>
        /// Raised when a node binding is removed from the collection, clears the default binding in that case.
        /// </summary>
        /// <param name="sender">Who sent the event.</param>
        /// <param name="e">The arguments specifying which binding was modified and how.</param>
        private void OnBindingRemoved(object sender, CollectionChangedEventArgs e)
        {
            // When the cached default is removed, the collection looks for another rule with the
            // default shape rather than leaving the default unset.
            if (e.Item == this._defaultBinding)
            {
                this.ClearDefaultBinding();
            }
        }

        /// <summary>
        /// Raised when a node binding is added to the collection, keeps track of the default binding.
        /// </summary>
        /// <param name="sender">Who sent the event.</param>
        /// <param name="e">The arguments specifying which binding was modified and how.</param>
        private void OnBindingAdded(object sender, CollectionChangedEventArgs e)
        {
            C1NavigationListItemBinding newBinding = e.Item as C1NavigationListItemBinding;
            // A newly added rule with the default shape replaces any earlier default, so the most
            // recently added such rule wins.
            if (newBinding != null && newBinding.DataMember.Length == 0 && newBinding.Depth == -1)
            {
                // This is a new default binding.
                this._defaultBinding = newBinding;
            }
        }

        /// <summary>
        /// Clears the default binding and looks for a new one.
        /// </summary>
        private void ClearDefaultBinding()
        {
            // Clear the default binding we have and try to find a new one.
            this._defaultBinding = null;
            // The first rule in collection order with the default shape becomes the new default.
            // If none has that shape, the default stays null.
            foreach (C1NavigationListItemBinding binding in this)
            {
                if (binding.Depth == -1 && binding.DataMember.Length == 0)
                {
                    this._defaultBinding = binding;
                    return;
                }
            }
        }

        /// <summary>
        /// Locate the <see cref="C1NavigationListItemBinding"/> that matches a given DataMember name and
        /// Depth, falling back to the default binding if no other binding matches. If no appropriate
        /// binding can be found, the method will return <c>null</c>.
        /// </summary>
        /// <param name="dataMember">Name of the DataMember that we should look for.</param>
        /// <param name="depth">Depth that we want to bind to.</param>
        /// <returns>An appropriate <see cref="C1NavigationListItemBinding"/>, or <c>null</c>.</returns>
        internal C1NavigationListItemBinding GetBinding(string dataMember, int depth)
        {
            // level records the rank of the best fallback found so far: 0 means none, 1 means the
            // depth matched with no DataMember, 2 means the DataMember matched with no depth.
            C1NavigationListItemBinding fallbackByDataMember = null;
            int level = 0;

            // An empty query member is turned into null. string.Compare puts null before every
            // string, including "", so a null query never matches a rule exactly. Rules with an
            // empty DataMember can then only act as depth fallbacks.
            if (dataMember != null && dataMember.Length == 0)
            {
                dataMember = null;
            }

            // Iterate through the bindings looking for the correct rules in this order:
            // 1. DataMember and depth match exactly.
            // 2. DataMember matches, no Depth set. 
            // 3. Depth matches, no DataMember set.
            // 4. Neither Depth nor DataMember matches, we use the default binding.
            foreach (C1NavigationListItemBinding binding in this)
            {
                if (binding.Depth == depth)
                {
                    // The comparison ignores case and uses the current thread culture. "Orders"
                    // and "orders" match.
                    if (string.Compare(binding.DataMember, dataMember, true, System.Threading.Thread.CurrentThread.CurrentCulture) == 0)
                    {
                        // Exact Match for 1.
                        return binding;
                    }
                    else if (level < 1 && binding.DataMember.Length == 0)
                    {
                        // Set the best fallback in case we don't find the exact match.
                        fallbackByDataMember = binding;
                        // Only the first depth-only rule is kept, because level < 1 stops later
                        // ones. It is also never chosen over a DataMember fallback.
                        level = 1;
                    }
                }

                if (string.Compare(binding.DataMember, dataMember, true, System.Threading.Thread.CurrentThread.CurrentCulture) == 0)
                {
                    if (binding.Depth == depth)
                    {
                        // Exact Match for Depth, as 1 did not match.
                        return binding;
                    }
                    else if (level < 2 && binding.Depth == -1)
                    {
                        // Set the best fallback in case we don't find the exact match.
                        fallbackByDataMember = binding;
                        // A DataMember fallback replaces a depth-only one. For example, the rules
                        // (member "", depth 2) and (member "Orders", depth -1), queried with
                        // ("orders", 2), return the second rule.
                        level = 2;
                    }
                }
            }

            // 4.
            if (fallbackByDataMember != null || this._defaultBinding == null)
            {
                return fallbackByDataMember;
            }

            // The cached default may have been edited since it was stored, so its shape is checked
            // again. If it no longer has the default shape, the collection is searched again, and
            // the result can be null.
            if (this._defaultBinding.Depth != -1 || this._defaultBinding.DataMember.Length != 0)
            {
                this.ClearDefaultBinding();
            }

            return this._defaultBinding;
            
        }
    }
}

using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using C1.Design;

namespace C1.Web.iPhone.C1NavigationList
{
	/// <summary>
	/// The C1NavigationListItemBinding class represents the mapping between the fields in a data-source and the properties of the C1NavigationListItem class.
	/// </summary>	
	[DefaultProperty("TextField")]
	public sealed class C1NavigationListItemBinding: ICloneable, IDataSourceViewSchemaAccessor {

		object _dataSourceViewSchema;

		/// <summary>
		/// The default constructor.
		/// </summary>
		public C1NavigationListItemBinding()
		{
			_dataMember = "";
		}

		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		/// <param name="dataMember">The data member. See also <see cref="DataMember"/> property.</param>
		public C1NavigationListItemBinding(string dataMember)
		{
			// Null is stored as given; a null DataMember would make the Length checks in the
			// collection throw.
			DataMember = dataMember;
		}

		#region ** ICloneable interface implementation

		/// <summary>
		/// Creates a copy of this binding.
		/// </summary>
		/// <returns>Returns the copy of this binding.</returns>
		public object Clone()
		{
			// The schema set through IDataSourceViewSchemaAccessor is not copied, so a clone
			// starts with no schema.
			C1NavigationListItemBinding b = new C1NavigationListItemBinding();
			b.DataMember = this.DataMember;
			b.Depth = Depth;
			b.ItemTypeField = ItemTypeField;
			b.TextField = TextField;
			b.ImageUrlField = ImageUrlField;
			b.NavigateUrlField = NavigateUrlField;
			b.CommandNameField = CommandNameField;
			b.CommandArgumentField = CommandArgumentField;
			return b;
		}

		#endregion

		#region ** properties

		/// <summary>
		/// The data member of a data source.
		/// </summary>
		/// <remarks>If a data source does not have a data member, this property has no effect.</remarks>
		[
		C1Description("C1NavigationListItemBinding.DataMember"),
		C1Category("Category.Data"),
		DefaultValue("")
		]
		public string DataMember
		{
			get
			{
				return _dataMember;
			}
			set
			{
				_dataMember = value;
			}
		}

		/// <summary>
		/// The tree level on the page the data-binding should occur at. The depth is zero-based.
		/// </summary>
		[
		DefaultValue(-1),
		C1Description("C1NavigationListItemBinding.Depth"),
		C1Category("Category.Data"),
		TypeConverter(typeof(TreeNodeBindingDepthConverter))
		]
		public int Depth
		{
			get
			{
				return _depth;
			}
			set
			{
				_depth = value;
			}
		}

		/// <summary>
		/// Bind the data member to a field name in the data source control that will be used to specify the item type. If this property is not set, the item type will be determined during the page rendering.
		/// </summary>
		[
		C1Description("C1NavigationListItemBinding.ItemTypeField"),
		C1Category("Category.Databindings"),
		DefaultValue(""),
		TypeConverter(typeof(DataSourceViewSchemaConverter))
		]
		public string ItemTypeField
		{
			get
			{
				return _itemType;
			}
			set
			{
				_itemType = value;
			}
		}

		/// <summary>
		/// Bind the data member to a field name in the data source control that contain items contents.
		/// </summary>
		[
		C1Description("C1NavigationListItemBinding.TextField"),
		C1Category("Category.Databindings"),
		DefaultValue(""),
		TypeConverter(typeof(DataSourceViewSchemaConverter))
		]
		public string TextField
		{
			get
			{
				return _textField;
			}
			set
			{
				_textField = value;
			}
		}

		/// <summary>
		/// Bind the data member to a field name in the data source control that contain item's image URLs.
		/// </summary>
		[
		C1Description("C1NavigationListItemBinding.ImageUrlField"),
		C1Category("Category.Databindings"),
		DefaultValue(""),
		TypeConverter(typeof(DataSourceViewSchemaConverter))
		]
		public string ImageUrlField
		{
			get
			{
				return _imageUrlField;
			}
			set
			{
				_imageUrlField = value;
			}
		}

		/// <summary>
		/// Bind the data member to a field name in the data source control that contain item's NavigationURL.
		/// </summary>
		[
		C1Description("C1NavigationListItemBinding.NavigateUrlField"),
		C1Category("Category.Databindings"),
		DefaultValue(""),
		TypeConverter(typeof(DataSourceViewSchemaConverter))
		]
		public string NavigateUrlField
		{
			get
			{
				return _navigateUrlField;
			}
			set
			{
				_navigateUrlField = value;
			}
		}

		/// <summary>
		/// Bind the data member to a field name in the data source control that contain item's command name.
		/// </summary>
		[
		C1Description("C1NavigationListItemBinding.CommandNameField"),
		C1Category("Category.Databindings"),
		DefaultValue(""),
		TypeConverter(typeof(DataSourceViewSchemaConverter))
		]
		public string CommandNameField
		{
			get
			{
				return _commandNameField;
			}
			set
			{
				_commandNameField = value;
			}
		}

		/// <summary>
		/// Bind the data member to a field name in the data source control that contain command argument.
		/// </summary>
		[
		C1Description("C1NavigationListItemBinding.CommandArgumentField"),
		C1Category("Category.Databindings"),
		DefaultValue(""),
		TypeConverter(typeof(DataSourceViewSchemaConverter))
		]
		public string CommandArgumentField
		{
			get
			{
				return _commandArgumentField;
			}
			set
			{
				_commandArgumentField = value;
			}
		}

		#endregion

		#region ** IDataSourceViewSchemaAccessor implementation

		object IDataSourceViewSchemaAccessor.DataSourceViewSchema
		{
			get
			{
				return _dataSourceViewSchema;
			}
			set
			{
				_dataSourceViewSchema = value;
			}
		}

		#endregion

		#region fields

		/// <summary>
		/// -1 means the binding applies at any depth; together with an empty DataMember it marks
		/// the default binding.
		/// </summary>
		int _depth = -1;
		string _dataMember = "";
		string _itemType = "";
		string _textField = "";
		string _imageUrlField = "";
		string _navigateUrlField = "";
		string _commandNameField = "";
		string _commandArgumentField = "";

		/// <summary>
		/// Overrides <see cref="object.ToString"/>. 
		/// </summary>
		/// <returns>Returns the textual representation of this binding.</returns>
		public override string ToString()
		{
			if (!string.IsNullOrEmpty(DataMember))
				return DataMember;
			return "Empty Binding";
		}
		#endregion
	}

	/// <summary>
	/// A collection of <see cref="C1NavigationListItemBinding"/> objects.
	/// </summary>
	public class C1NavigationListItemBindingCollection : C1ObservableItemCollection<C1NavigationList, C1NavigationListItemBinding>
	{
		readonly C1NavigationList _owner;

		internal C1NavigationListItemBindingCollection(C1NavigationList owner)
			: base(owner)
		{
			_owner = owner;
			// These handlers keep _defaultBinding in step with the collection; a binding changed
			// in place after it was added is only seen when GetBinding checks again.
			Cleared += new C1ObservableItemCollection<C1NavigationList, C1NavigationListItemBinding>.CollectionChangedEventHandler(OnCleared);
			ItemAdded += new C1ObservableItemCollection<C1NavigationList, C1NavigationListItemBinding>.CollectionChangedEventHandler(itemAdded_EventHandler);
			ItemRemoved += new C1ObservableItemCollection<C1NavigationList, C1NavigationListItemBinding>.CollectionChangedEventHandler(itemRemoved_EventHandler);
			ItemReplaced += new C1ObservableItemCollection<C1NavigationList, C1NavigationListItemBinding>.CollectionChangedEventHandler(itemReplaced_EventHandler);
		}

		C1NavigationListItemBinding _defaultBinding;

		void OnCleared(object sender, CollectionChangedEventArgs e)
		{
			_defaultBinding = null;
		}

		void itemReplaced_EventHandler(object sender, CollectionChangedEventArgs e)
		{
			C1NavigationListItemBinding b = e.Item as C1NavigationListItemBinding;
			if (b != null)
			{
				// When several default bindings are added, the last one added wins, whereas
				// ResetDefaultBinding picks the first in collection order.
				if (b.DataMember.Length == 0 && b.Depth == -1)
				{
					_defaultBinding = b;
				}
				else
				{
					ResetDefaultBinding();
				}
			}
		}
		void itemRemoved_EventHandler(object sender, CollectionChangedEventArgs e)
		{
			// Only removing the current default needs a rescan; removing any other binding leaves
			// it valid.
			if (e.Item == _defaultBinding)
				ResetDefaultBinding();
		}

		void itemAdded_EventHandler(object sender, CollectionChangedEventArgs e)
		{
			C1NavigationListItemBinding b = e.Item as C1NavigationListItemBinding;
			if (b != null)
			{
				if (b.DataMember.Length == 0 && b.Depth == -1)
				{
					_defaultBinding = b;
				}
			}
		}

		void ResetDefaultBinding()
		{
			_defaultBinding = null;
			foreach (C1NavigationListItemBinding b in this)
			{
				if (b.Depth == -1 && b.DataMember.Length == 0)
				{
					_defaultBinding = b;
					return;
				}
			}
		}

		/// <summary>
		/// Match order: exact depth and data member first, then depth with an empty data member
		/// (score 1), then data member with depth -1 (score 2), then the default binding. For
		/// example, with bindings (DataMember "", Depth 1) and ("Books", -1), looking up ("Books",
		/// 1) returns the second one, because a score of 2 beats 1.
		/// </summary>
		internal C1NavigationListItemBinding GetBinding (string path, int depth)
		{
			C1NavigationListItemBinding b0 = null; // the most suitable binding
			int bestScore = 0;
			// An empty path becomes null, so it matches no DataMember in the case-insensitive
			// compare; an empty DataMember is only matched through the Length == 0 branches.
			if (path != null && path.Length == 0)
				path = null;
			foreach (C1NavigationListItemBinding b in this)
			{
				if (b.Depth == depth)
				{
					// The compare uses the current culture and ignores case, so "books" matches
					// "Books".
					if (string.Compare(b.DataMember, path, true, System.Threading.Thread.CurrentThread.CurrentCulture) == 0)
						return b;
					if (bestScore < 1 && b.DataMember.Length == 0)
					{
						b0 = b;
						bestScore = 1;
					}
				}
				if (string.Compare(b.DataMember, path, true, System.Threading.Thread.CurrentThread.CurrentCulture) == 0)
				{
					if (b.Depth == depth)
						return b;
					if (bestScore < 2 && b.Depth == -1)
					{
						b0 = b;
						bestScore = 2;
					}
				}
			}
			if (b0 != null) return b0;
			if (_defaultBinding != null)
			{
				// The cached default may have been edited after it was added; if it is no longer a
				// default, the collection is rescanned first, and the rescan can set it to null.
				if (_defaultBinding.Depth != -1 || _defaultBinding.DataMember.Length != 0)
					ResetDefaultBinding();
				return _defaultBinding;
			}
			return null;
		}
	}
}

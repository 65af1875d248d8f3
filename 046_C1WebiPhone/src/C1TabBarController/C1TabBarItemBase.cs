#pragma warning disable 1634, 1691

using System;
using System.ComponentModel;
using System.Web.UI;
using System.Drawing.Design;
using System.Web.UI.Design;
using C1.Web.iPhone.C1Button;

namespace C1.Web.iPhone.C1TabBarController
{
	/// <summary>
	/// Abstract base for one tab or segment. Selection state lives in the owning controller, not in
	/// the item.
	/// </summary>
	[ToolboxItem(false)]
	public abstract class C1TabBarItemBase : C1Button.C1Button, C1ITypedOwner
	{
		private C1TabBarControllerBase _owner;		

		public C1TabBarItemBase()
		{
		}

		public C1TabBarItemBase(string text)
		{
			this.Text = text;
		}

		public C1TabBarItemBase(string text, string imageUrl)
		{
			this.Text = text;
			this.ImageUrl = imageUrl;
		}

		#region ** Properties

		[
		DefaultValue(false),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public virtual bool Selected
		{
			// An item is selected only when it is enabled and its position equals the owner's
			// SelectedIndex. A disabled item never reports selected.
			get 
			{ 
				return this.Enabled 
					&& _owner != null
					&& _owner.SelectedIndex == this.Index;
			}
			set
			{
				// Assigning the current state does nothing. Setting false on the selected item
				// sets the owner's index to -1, which leaves no item selected.
				if (_owner != null && value != this.Selected)
				{
					_owner.SelectedIndex = value ? this.Index : -1;
				}
			}
		}

		private string _imgUrlSelected = "";

		/// <summary>
		/// Gets or sets the url of the image to be 
		/// displayed when the item(button) is selected.
		/// </summary>
		[
		Layout(LayoutType.Appearance),
		C1Category("Category.Appearance"),
		Json(true),
		UrlProperty,
		DefaultValue(""),
		Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(UITypeEditor)),
		C1Description("C1TabBarItemBase.SelectedImageUrl")
		]
		public string SelectedImageUrl
		{
			get 
			{ 
				return _imgUrlSelected; 
			}
			set
			{
				// Null is stored as an empty string, so readers never see null.
				if (value == null)
				{
					value = "";
				}
				_imgUrlSelected = value;
			}
		}

		/// <summary>
		/// Gets an index of the item (button)
		/// </summary>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public int Index
		{
			// -1 while the item has no owner. Otherwise it is the item's current position in the
			// owner's Items, so it shifts when earlier items are inserted or removed.
			get
			{
				if (_owner == null)
				{
					return -1;
				}
				else
				{
					return _owner.Items.IndexOf(this);
				}
			}
		}

		/// <summary>
		/// Returns true if this item is the first one.
		/// </summary>
		[
		Browsable(false),
		EditorBrowsable(EditorBrowsableState.Advanced)
		]
		public bool IsFirst
		{
			// False without an owner, even though Index is then -1.
			get
			{
				if (_owner == null)
				{
					return false;
				}
				else
				{
					return (this.Index == 0);
				}
			}
		}

		/// <summary>
		/// Returns true if this item is the last one,
		/// </summary>
		[
		Browsable(false),
		EditorBrowsable(EditorBrowsableState.Advanced)
		]
		public bool IsLast
		{
			// With one item, both IsFirst and IsLast are true.
			get
			{
				if (_owner == null)
				{
					return false;
				}
				else
				{
					return (this.Index == _owner.Items.Count - 1);
				}
			}
		}

		/// <summary>
		/// -1 lets the view index be assigned automatically.
		/// </summary>
		private int _viewIndex = -1;

		/// <summary>
		/// Get or sets the index of the view in case when control
		/// is bound to C1MultiView.
		/// </summary>
		[
		Layout(LayoutType.Appearance),
		C1Category("Category.Appearance"),
		Json(true, true, -1),
		DefaultValue(-1),
		C1Description("C1TabBarItemBase.ViewIndex", "Index of the view when control is bound to C1MultiView. Default value is -1, value of -1 means that index of the view will be assigned automatically.")
		]
		public int ViewIndex
		{
			get
			{
				return _viewIndex;
			}
			set
			{
				// The change notification is raised only on a real change.
				if (this.ViewIndex != value)
				{
					_viewIndex = value;
					OnPropertyChanged("ViewIndex");
				}
			}
		}

		#endregion ** Properties

		#region Hided by owner props

		/// <summary>
		/// Hidded because have no sense for the item.
		/// </summary>
		[
		Browsable(false),
		Obsolete("Property ButtonType is not applicable for C1SegmentedButton/C1TabBarItem classes."),
		EditorBrowsable(EditorBrowsableState.Never)
		]
		public new C1Button.C1ButtonType ButtonType
		{
			get
			{
				return base.ButtonType;
			}
			set
			{
				base.ButtonType = value;
			}
		}

		/// <summary>
		/// Hidded because have no sense for the item.
		/// </summary>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		EditorBrowsable(EditorBrowsableState.Never)
		]
		public override string VisualStyle
		{
			// The item takes its visual style from its owner, so the setter ignores assignments.
			get
			{
				return base.VisualStyle;
			}
			set
			{
			}
		}

		/// <summary>
		/// Hidded because have no sense for the item.
		/// </summary>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		EditorBrowsable(EditorBrowsableState.Never)
		]
		public override bool UseEmbeddedVisualStyles
		{
			get
			{
				return base.UseEmbeddedVisualStyles;
			}
			set
			{
			}
		}

		/// <summary>
		/// Hidded because have no sense for the item.
		/// </summary>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		EditorBrowsable(EditorBrowsableState.Never)
		]
		public override string VisualStylePath
		{
			get
			{
				return base.VisualStylePath;
			}
			set
			{
			}
		}

		/// <summary>
		/// Hidded because have no sense for the item.
		/// </summary>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		EditorBrowsable(EditorBrowsableState.Never)
		]
		public override bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;
			}
		}

		#endregion ** Hided by owner props

		#region * Overrided members

		/// <summary>
		/// A disabled item keeps the base image. SelectedImageUrl is used only while the item is
		/// selected and the URL is non-empty.
		/// </summary>
		protected override string DetermineImageUrlAccordingState()
		{
			if (!Enabled)
			{
				return base.DetermineImageUrlAccordingState();
			}
			if (Selected && !string.IsNullOrEmpty(this.SelectedImageUrl))
			{
				return this.SelectedImageUrl;
			}
			return base.DetermineImageUrlAccordingState();
		}

		/// <summary>
		/// These are empty because styles are registered and rendered by the owner, not per item.
		/// </summary>
		protected override void RenderDesignTimeVisualStyleInternal(HtmlTextWriter writer)
		{
		}

		protected override void RegisterRunTimeVisualStyleInternal()
		{
		}

		/// <summary>
		/// An item without its own height takes the owner's height. Line-height is set to the same
		/// value so the text stays vertically centered.
		/// </summary>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			if (this.Height.IsEmpty && _owner != null && !_owner.Height.IsEmpty)
			{
				writer.AddStyleAttribute(HtmlTextWriterStyle.Height, _owner.Height.ToString());
				writer.AddStyleAttribute("line-height", _owner.Height.ToString()); // for IOS v.3
			}
			base.AddAttributesToRender(writer);
		}

		#endregion * Overrided members

		/// <summary>
		/// Called by the item collection when the item is inserted or replaced.
		/// </summary>
		internal void SetOwner(C1TabBarControllerBase owner)
		{
			_owner = owner;
		}

		#region IProvideComponent Members

		/// <summary>
		/// Returns the owning controller. This is null until the item is added to a collection.
		/// </summary>
		System.ComponentModel.IComponent C1ITypedOwner.GetOwner()
		{
			return _owner;
		}

		#endregion		

		#region Licensing

		#region ** obsolete license methods

		internal override void VerifyLicense()
		{
			LicenseVerified = true;
		}

		#endregion

		#endregion
	}

}

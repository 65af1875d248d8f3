#region Using Directives
using System;
#if !NETCOREAPP3_0
#endif
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using C1.Web.iPhone.C1Button;
using rscg = System.Web.UI.WebControls;
using System.Drawing.Design;
#if ASP_NET45
using System.Web.UI.Design;
#endif
#if ASP_NET45
#endif
#endregion

namespace C1.Web.iPhone.C1TabBarController
{
	/// <summary>
	/// Instances of this class are used by <see cref="C1TabBarControllerBase"/>  class.
	/// </summary>
	[ToolboxItem( false )]
	public abstract class C1TabBarItemBase : C1Button.C1Button, IC1CloneableInternal
	{
		#region Fields

		private C1TabBarControllerBase _owener = null;
		private string _selectedImageUrl = string.Empty;
		private int _viewIndex = -1;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates an instance of <see cref="C1TabBarItemBase"/> class.
		/// </summary>
		public C1TabBarItemBase()
		{
		}

		/// <summary>
		/// Creates an instance of <see cref="C1TabBarItemBase"/> class with specified param.
		/// </summary>
		/// <param name="text">Text for the <see cref="C1TabBarItemBase"/>.</param>
		public C1TabBarItemBase( string text )
		{
			Text = text;
		}

		/// <summary>
		/// Creates an instance of <see cref="C1TabBarItemBase"/> class with specified params.
		/// </summary>
		/// <param name="text">Text for the <see cref="C1TabBarItemBase"/>.</param>
		/// <param name="imageUrl">Image url for the <see cref="C1TabBarItemBase"/>.</param>
		public C1TabBarItemBase( string text, string imageUrl )
		{
			Text = text;
			ImageUrl = imageUrl;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="C1TabBarItemBase"/>
		/// is selected.
		/// </summary>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[DefaultValue(false)]
		public virtual bool Selected
		{
			get
			{
				return Enabled && _owener.SelectedIndex == this.Index;
			}

			set
			{
				if ( value != Selected )
				{
					_owener.SelectedIndex = value ? this.Index : -1;
				}
			}
		}

		/// <summary>
		/// Gets or sets the URL to an image that will be displayed for the selected state
		/// in the <see cref="C1TabBarItemBase"/>.
		/// </summary>
		[C1Description( "C1TabBarItemBase.SelectedImageUrl" )]
		[C1Category( "Category.Appearance" )]
		[DefaultValue( "" )]
		[Json( true )]
		[UrlProperty]
		[Editor( typeof( System.Web.UI.Design.ImageUrlEditor ), typeof( UITypeEditor ) )]
		[Layout( LayoutType.Appearance )]
		public string SelectedImageUrl
		{
			get
			{
				return _selectedImageUrl;
			}
			set
			{
				if ( value == null )
				{
					value = "";
				}

				_selectedImageUrl = value;
			}
		}

		/// <summary>
		/// Gets an index of this <see cref="C1TabBarItemBase"/> in the <see cref="C1TabBarControllerBase.Items"/> collection.
		/// </summary>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public int Index
		{
			get
			{
				if ( _owener == null )
				{
					return -1;
				}

				return _owener.Items.IndexOf( this );
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="C1TabBarItemBase"/>
		/// is the first one in the <see cref="C1TabBarControllerBase.Items"/> collection.
		/// </summary>
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public bool IsFirst
		{
			get
			{
				if ( _owener == null )
				{
					return false;
				}

				return Index == 0;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="C1TabBarItemBase"/>
		/// is the last one in the <see cref="C1TabBarControllerBase.Items"/> collection.
		/// </summary>
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public bool IsLast
		{
			get
			{
				if ( _owener == null )
				{
					return false;
				}

				return Index == ( _owener.Items.Count - 1 );
			}
		}

		/// <summary>
		/// Gets or sets index of the view when control is bound
		/// to <see cref="C1.Web.iPhone.C1MultiView"/>.
		/// Default value is -1, value of -1 means that index of the view will be
		/// assigned automatically.
		/// </summary>
		[C1Description( "C1TabBarItemBase.ViewIndex", "Index of the view when control is bound to C1MultiView. Default value is -1, value of -1 means that index of the view will be assigned automatically." )]
		[C1Category( "Category.Appearance" )]
		[DefaultValue( -1 )]
		[Json( true, true, -1 )]
		[Layout( LayoutType.Appearance )]
		public int ViewIndex
		{
			get
			{
				return _viewIndex;
			}
			set
			{
				if ( ViewIndex != value )
				{
					_viewIndex = value;

					OnPropertyChanged( "ViewIndex" );
				}
			}
		}

		/// <summary>
		/// Obsolete. Gets or sets a type of the <see cref="C1TabBarItemBase"/>.
		/// </summary>
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		[Obsolete( "Property ButtonType is not applicable for C1SegmentedButton/C1TabBarItem classes." )]
		public new C1ButtonType ButtonType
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
		/// Gets or sets visual style of the <see cref="C1TabBarItemBase"/>.
		/// </summary>
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public override string VisualStyle
		{
			get
			{
				return base.VisualStyle;
			}
			set
			{
			}
		}

		/// <summary>
		/// Gets or sets whether to use or not embedded visual styles for <see cref="C1TabBarItemBase"/>.
		/// </summary>
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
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
		/// Gets or sets physical path to the visual style file for <see cref="C1TabBarItemBase"/>.
		/// </summary>
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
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
		/// Gets or sets whether <see cref="C1TabBarItemBase"/> must be visible.
		/// </summary>
		[Browsable( false )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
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

		#endregion

		#region Methods

		/// <summary>
		/// Determines url of the image, depending on <see cref="C1TabBarItemBase"/> state.
		/// </summary>
		/// <returns>
		/// Url of the image.
		/// </returns>
		/// <remarks>
		/// If <see cref="C1TabBarItemBase"/> is disabled - url from <see cref="C1.Web.iPhone.C1Button.C1Button.DisabledImageUrl"/> will be returned.
		/// Otherwise, if <see cref="C1TabBarItemBase"/> is selected - url from <see cref="SelectedImageUrl"/> will be returned.
		/// Otherwise (all inner cases) url from <see cref="C1.Web.iPhone.C1Button.C1Button.ImageUrl"/> will be returned.
		/// </remarks>
		protected override string DetermineImageUrlAccordingState()
		{
			if ( !Enabled )
			{
				return base.DetermineImageUrlAccordingState();
			}

			if ( Selected && !string.IsNullOrEmpty( SelectedImageUrl ) )
			{
				return SelectedImageUrl;
			}

			return base.DetermineImageUrlAccordingState();
		}

		/// <summary>
		/// This method must be implemented in derived classes in order to render
		/// custom stylesheet definitions in design time for custom visual styles.
		/// </summary>
		/// <param name="writer">
		/// The <see cref="T:System.Web.UI.HtmlTextWriter"/> object that receives the server control content.
		/// </param>
		protected override void RenderDesignTimeVisualStyleInternal( HtmlTextWriter writer )
		{
			// do nothing
		}

		/// <summary>
		/// This method must be implemented in derived classes in order to render
		/// custom stylesheet definitions in run time for custom visual styles.
		/// </summary>
		protected override void RegisterRunTimeVisualStyleInternal()
		{
			// do nothing
		}

		/// <summary>
		/// Renders the HTML opening tag of the control to the specified writer.
		/// </summary>
		/// <param name="writer">
		/// A <see cref="T:System.Web.UI.HtmlTextWriter"/> that represents the output stream to render HTML content on the client.
		/// </param>
		protected override void AddAttributesToRender( HtmlTextWriter writer )
		{
			Unit itemHeight = Height;

			if ( itemHeight.IsEmpty && _owener != null )
			{
				Unit ownerHeight = _owener.Height;

				if ( !ownerHeight.IsEmpty )
				{
					writer.AddStyleAttribute( HtmlTextWriterStyle.Height, _owener.Height.ToString() );
					writer.AddStyleAttribute( "line-height", _owener.Height.ToString() );
				}
			}

			base.AddAttributesToRender( writer );
		}

		/// <summary>
		/// Verifies license for the control.
		/// </summary>
		internal override void VerifyLicense()
		{
			_licenseVerified = true;
		}

		/// <summary>
		/// Sets owner for this <see cref="C1TabBarItemBase"/>.
		/// </summary>
		/// <param name="owner">
		/// Sets owner.
		/// </param>
		internal void SetOwner( C1TabBarControllerBase owner )
		{
			_owener = owner;
		}

		/// <summary>
		/// Gets owner component for current component.
		/// </summary>
		System.ComponentModel.IComponent IC1CloneableInternal.GetOwner()
		{
			return _owener;
		}

		#endregion
	}
}

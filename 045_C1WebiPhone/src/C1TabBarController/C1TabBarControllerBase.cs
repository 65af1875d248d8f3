namespace C1.Web.iPhone.C1TabBarController
{
	#region Using Directives
#if !NETCOREAPP3_0
	using System.Collections.Generic;
#endif
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
#if ASP_NET45
	using System.Web.UI.Design;
#endif
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web;
	using System.IO;
	using System.Text;
	using System.ComponentModel.Design;
	using rscg = System.Web.UI.WebControls;
	#endregion

	/// <summary>
	/// Base class for classes, derived from iC1TabBarController.
	/// </summary>
	public abstract class C1TabBarControllerBase : C1ThemeableControl, INamingContainer, IC1ThemeSupport, IC1Serializable, ICallbackEventHandler, IPostBackEventHandler, IPostBackDataHandler
	{
		private JsonSerializableHelper _serializableHelper;
		internal C1AjaxHelper _c1AjaxHelper;

		#region Fields

		private C1SelectedIndexChangedEventHandler _selectedIndexChanged;
		private bool _isPreviewDirty;
		private bool _displayVisible = true;
		private C1SelectedIndexChangedEventArgs _selectedIndexChangedArgs;
		private string _callBackClientResult = "";
		private string _callBackResult = "";

#endregion

#region Ctors

		/// <summary>
		/// Initializes a new instance of the <see cref="C1TabBarControllerBase"/> class.
		/// </summary>
		public C1TabBarControllerBase()
			: base( HtmlTextWriterTag.Div )
		{
			_serializableHelper = new JsonSerializableHelper( this, this );
			_c1AjaxHelper = new C1AjaxHelper(this);
		}

#endregion

#region Properties

		/// <summary>
		/// Gets the collection of items of the controller.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		[Browsable( false )]
		public abstract C1TabBarItemCollectionBase Items
		{
			get;
		}

		/// <summary>
		/// Gets the ID of the assigned <see cref="C1MultiView"/>.
		/// </summary>
		[C1Description( "C1TabControllerBase.MultiViewID" )]
		[C1Category( "Category.Behavior" )]
		[DefaultValue( "" )]
		[Layout( LayoutType.Behavior )]
		public string MultiViewID
		{
			get
			{
				if ( ViewState["MultiViewID"] != null )
				{
					return ( string )ViewState["MultiViewID"];
				}
				return string.Empty;
			}
			set
			{
				if ( MultiViewID != value )
				{
					ViewState["MultiViewID"] = value;

					OnPropertyChanged( "MultiViewID" );
				}
			}
		}

		/// <summary>
		/// Gets or sets the mode for showing and hiding views, when changing value of
		/// <see cref="SelectedIndex"/> property.
		/// </summary>
		[C1Description( "C1TabControllerBase.MultiViewBehaviorMode" )]
		[C1Category( "Category.Behavior" )]
		[DefaultValue( C1.Web.iPhone.C1TabBarController.MultiViewBehaviorMode.Auto )]
		[Json( true, true, C1.Web.iPhone.C1TabBarController.MultiViewBehaviorMode.Auto )]
		[Layout( LayoutType.Behavior )]
		public MultiViewBehaviorMode MultiViewBehaviorMode
		{
			get
			{
				if ( ViewState["MultiViewBehaviorMode"] != null )
				{
					return ( MultiViewBehaviorMode )ViewState["MultiViewBehaviorMode"];
				}
				return MultiViewBehaviorMode.Auto;
			}
			set
			{
				if ( this.MultiViewBehaviorMode != value )
				{
					ViewState["MultiViewBehaviorMode"] = value;

					OnPropertyChanged( "MultiViewBehaviorMode" );
				}
			}
		}

		/// <summary>
		/// Gets or sets resolved clientID from MutiViewID.
		/// </summary>
		[Browsable( false )]
		[Json( true, true, "" )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public string ResolvedMultiViewID
		{
			get
			{
				if ( MultiViewID == "" )
				{
					return string.Empty;
				}

				return ResolveMultiViewID( MultiViewID );
			}
		}

		private string ResolveMultiViewID( string id )
		{
			if ( IsDesignMode )
			{
				return id;
			}

			ControlCollection pageControls = Page.Controls;

			string foundId = FindClientId( pageControls, id );

			if ( foundId != "" )
			{
				id = foundId;
			}

			return id;
		}

		private string FindClientId( ControlCollection searchedControls, string idToFind )
		{
			if ( searchedControls != null )
			{
				for ( int i = 0; i < searchedControls.Count; i++ )
				{
					System.Web.UI.Control control = searchedControls[i];

					if ( control.ID == idToFind )
					{
						return control.ClientID;
					}

					string temp = "";
					//iterate thru all inner controls
					if ( control is System.Web.UI.UserControl )
					{
						temp = FindClientId( ( ( System.Web.UI.UserControl )control ).Controls, idToFind );
					}
					else
					{
						temp = FindClientId( control.Controls, idToFind );
					}

					if ( temp != "" )
					{
						return temp;
					}
				}
			}
			return "";
		}


		/// <summary>
		/// Gets or sets a value indicating whether an auto postback is
		/// enabled when <see cref="SelectedIndex"/> property is changed.
		/// </summary>
		[C1Description( "C1TabControllerBase.AutoPostBack" )]
		[C1Category( "Category.Behavior" )]
		[DefaultValue( false )]
		[Json( true )]
		[Layout( LayoutType.Behavior )]
		public bool AutoPostBack
		{
			get
			{
				return ViewState["AutoPostBack"] != null && ( bool )ViewState["AutoPostBack"];
			}

			set
			{
				if ( AutoPostBack != value )
				{
					ViewState["AutoPostBack"] = value;

					OnPropertyChanged( "AutoPostBack" );
				}
			}
		}


		/// <summary>
		/// Gets or sets a value indicating whether controller is visible on end-users
		/// browser.
		/// </summary>
		/// <remarks>
		/// It is possible to set display style for controller using CSS styling also.
		/// </remarks>
		[Json( true, true, true )]
		[C1Description( "C1TabControllerBase.DisplayVisible" )]
		[DefaultValue( true )]
		public virtual bool DisplayVisible
		{
			get
			{
				return _displayVisible;
			}
			set
			{
				if ( DisplayVisible != value )
				{
					_displayVisible = value;

					OnPropertyChanged( "DisplayVisible" );
				}
			}
		}

		/// <summary>
		/// Gets a unique, hierarchically-qualified identifier for the control.
		/// </summary>
		[Json( true )]
		public override string UniqueID
		{
			get
			{
				return base.UniqueID;
			}
		}

		/// <summary>
		/// Gets or sets the zero-based index of the selected view. Default value is 0.
		/// </summary>
		[Json( true, true, 0 )]
		[C1Description( "C1TabControllerBase.SelectedIndex" )]
		[DefaultValue( 0 )]
		[NotifyParentProperty( true )]
		[Layout( LayoutType.Behavior )]
		[C1Category( "Category.Behavior" )]
		public int SelectedIndex
		{
			get
			{
				if ( ViewState["SelectedIndex"] == null )
				{
					return 0;
				}

				int result = ( int )ViewState["SelectedIndex"];

				// In case if SelectedIndex was set during EventValidation,
				// that means that items collection was changed and all items were removed.
				if ( result >= Items.Count )
				{
					ViewState["SelectedIndex"] = null;
					result = 0;
				}

				return result;
			}
			set
			{
				if ( value != SelectedIndex )
				{
					ViewState["SelectedIndex"] = value;

					OnPropertyChanged( "SelectedIndex" );
				}
			}
		}

		/// <summary>
		/// Gets or sets client handler, that is called when <see cref="SelectedIndex"/>
		/// property is changed.
		/// </summary>
		[DefaultValue( "" )]
		[C1Category( "Category.ClientSideEvents" )]
		[C1Description( "C1TabControllerBase.OnClientSelectedIndexChanged" )]
		[Editor( "C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof( UITypeEditor ) )]
		[ClientSideHandlerArgs( "tabController, index" )]
		[Json( true, true, "" )]
		[Bindable( false )]
		[Layout( LayoutType.Behavior )]
		public string OnClientSelectedIndexChanged
		{
			get
			{
				if ( ViewState["OnClientSelectedIndexChanged"] == null )
				{
					return string.Empty;
				}

				return ( string )ViewState["OnClientSelectedIndexChanged"];
			}
			set
			{
				if ( OnClientSelectedIndexChanged != value )
				{
					ViewState["OnClientSelectedIndexChanged"] = value;
				}
			}
		}

		/// <summary>
		/// Gets the names of embedded visual styles.
		/// </summary>
		public override string[] EmbeddedVisualStyles
		{
			get
			{
				return new string[] { "IPhone" };
			}
		}

		/// <summary>
		/// Gets a value indicating whether the postback must be performed on
		/// <see cref="SelectedIndex"/> property changing.
		/// </summary>
		/// <value>
		/// <see langword="true"/>, if the <see cref="SelectedIndexChanged"/> event initiates a
		/// postback to the server. Otherwise, false. The default is false.
		/// </value>
		[EditorBrowsable( EditorBrowsableState.Never )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		[Json( true, true, false )]
		public bool PostbackOnSelectedIndexChanged
		{
			get
			{
				return ( _selectedIndexChanged != null );
			}
		}

#endregion

#region events

		/// <summary>
		/// Fires after <see cref="SelectedIndex"/> property changed.
		/// </summary>
		[C1Description( "C1TabControllerBase.SelectedIndexChanged" )]
		[C1Category( "Category.Events" )]
		[Browsable( true )]
		public event C1SelectedIndexChangedEventHandler SelectedIndexChanged
		{
			add
			{
				_selectedIndexChanged += value;
			}
			remove
			{
				_selectedIndexChanged -= value;
			}
		}

		/// <summary>
		/// This method fires event.
		/// </summary>
		/// <param name="e">
		/// C1SelectedIndexChangedEventArgs.
		/// </param>
		protected virtual void OnSelectedIndexChanged( C1SelectedIndexChangedEventArgs e )
		{
			if ( this._selectedIndexChanged != null )
			{
				this._selectedIndexChanged( e );
			}
		}
#endregion

#region Methods

		/// <summary>
		/// Determines css class name for control (not for state)
		/// </summary>
		/// <returns>
		/// Css class name.
		/// </returns>
		protected abstract string DetermineControlCssClassName();

		/// <summary>
		/// Initializes any child controls.
		/// </summary>
		protected override void CreateChildControls()
		{
			Controls.Clear();

			for ( int i = 0; i < Items.Count; i++ )
			{
				Controls.Add( Items[i] );
			}
		}

		/// <summary>
		/// Verify for child controls correspond to items in <see cref="Items"/> and create them if not.
		/// </summary>
		protected override void EnsureChildControls()
		{
			base.EnsureChildControls();

			if ( Controls.Count != Items.Count )
			{
				Controls.Clear();
				CreateChildControls();
			}
		}

		/// <summary>
		/// Renders the HTML opening tag of the control to the specified writer.
		/// </summary>
		/// <param name="writer">
		/// A C1.Web.C1TabControl.HtmlTextWriter that represents the output stream to render HTML content on the client.
		/// </param>
		protected override void AddAttributesToRender( HtmlTextWriter writer )
		{
			EnsureID();

			base.AddAttributesToRender( writer );

			if ( !DisplayVisible && !IsDesignMode )
			{
				writer.AddStyleAttribute( HtmlTextWriterStyle.Display, "none" );
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether is preview dirty.
		/// </summary>
		internal bool IsPreviewDirty
		{
			get
			{
				return _isPreviewDirty;
			}
			set
			{
				_isPreviewDirty = value;
			}
		}

		/// <summary>
		/// Outputs C1TabControllerBase to the specified HtmlTextWriter.
		/// </summary>
		/// <param name="writer">
		/// A C1.Web.C1TabControl.HtmlTextWriter that represents the output stream to render HTML content on the client.
		/// </param>
		protected override void Render( HtmlTextWriter writer )
		{
			EnsureChildControls();

			// This is necessary to handle cases when Items collection was changed during previous rendering process.
			if ( this._isPreviewDirty )
			{
				try
				{
					this.CreateChildControls();
					this._isPreviewDirty = false;
				}
				catch ( Exception )
				{
				}
			}

			if ( !DisplayVisible && Common.IsJavascriptDisabled && !IsDesignMode )
			{
				return;
			}

			string cssClass = this.CssClass;
			string localControlCssClass = DetermineControlCssClassName();

			// add user css class
			if ( !string.IsNullOrEmpty( cssClass ) )
			{
				localControlCssClass = cssClass + " " + localControlCssClass;
			}

			// set local css for whole control
			CssClass = localControlCssClass;

			base.Render(writer);

			// restore css class
			CssClass = cssClass;

			if (!IsDesignMode)
			{
				_serializableHelper.RenderJsonDataField( writer );
				CurrentScriptManager.RegisterScriptDescriptors( this );
			}
		}

		/// <summary>
		/// Renders contents of the TabBarController.
		/// </summary>
		/// <param name="writer">
		/// The <see cref="T:System.Web.UI.HtmlTextWriter"/> object that receives the server control content.
		/// </param>
		protected override void RenderContents( HtmlTextWriter writer )
		{
			if ( IsDesignMode )
			{
				//Design
				writer.AddAttribute( HtmlTextWriterAttribute.Align, "center" );
				writer.AddAttribute( HtmlTextWriterAttribute.Border, "0" );
				writer.AddAttribute( HtmlTextWriterAttribute.Cellpadding, "0" );
				writer.AddAttribute( HtmlTextWriterAttribute.Cellspacing, "0" );
				writer.RenderBeginTag( HtmlTextWriterTag.Table );
				writer.RenderBeginTag( HtmlTextWriterTag.Tr );

				writer.AddAttribute( HtmlTextWriterAttribute.Align, "center" );
				writer.AddAttribute( HtmlTextWriterAttribute.Valign, "middle" );

				//Render items
				ControlCollection itemsCollection = Controls;

				for ( int i = 0; i < itemsCollection.Count; i++ )
				{
					writer.RenderBeginTag( HtmlTextWriterTag.Td );
					itemsCollection[i].RenderControl( writer );
					writer.RenderEndTag();
				}
			}
			else
			{
				//Render
				writer.AddAttribute( HtmlTextWriterAttribute.Class, "c1-align-center-to-left" );
				writer.RenderBeginTag( HtmlTextWriterTag.Div );
				writer.AddAttribute( HtmlTextWriterAttribute.Class, "c1-align-center-to-right" );
				writer.RenderBeginTag( HtmlTextWriterTag.Div );

				base.RenderContents( writer );
			}

			if ( IsDesignMode )
			{
				//Design
				writer.RenderEndTag();
				writer.RenderEndTag();
			}
			else
			{
				//Render
				writer.RenderEndTag();
				writer.RenderEndTag();
			}

			if ( IsDesignMode )
			{
				ThemeHelper.RenderDesignTimeVisualStyle( writer );
			}
		}

		/// <summary>
		/// This method populates properties with the data passed back from the client.
		/// Default implementation has special behavior for postback being.
		/// We emulate properties loading from postback through calling GetPostBackDataInternal
		/// in order to support complex properties.
		/// </summary>
		/// <param name="propertyName">
		/// Propery name.
		/// </param>
		/// <param name="value">
		/// Propery value.
		/// </param>
		protected override void LoadPropertyFromClientData( string propertyName, object value )
		{
			switch ( propertyName )
			{
				case "SelectedIndex":
					SelectedIndex = ( int )value;
					break;
				case "DisplayVisible":
					DisplayVisible = ( bool )value;
					break;
			}
		}

		/// <summary>
		/// Invoked when server receives an event that derived class is supposed to process.
		/// </summary>
		/// <param name="eventName">
		/// Client-side name of the event to handle.
		/// </param>
		/// <returns>
		/// Returns true if an event was loaded, otherwise - false.
		/// </returns>
		protected override bool LoadEventFromClientData( string eventName )
		{
			bool result = false;

			if ( eventName.StartsWith( "SelectedIndexChanged:" ) )
			{
				_selectedIndexChangedArgs = new C1SelectedIndexChangedEventArgs( int.Parse( eventName.Replace( "SelectedIndexChanged:", "" ) ) );
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Raises server-side events based on client data received during the recent post.
		/// </summary>
		protected override void RaiseLoadedEvents()
		{
			// raise the custom event
			base.RaiseLoadedEvents();

			if ( this._selectedIndexChangedArgs != null )
			{
				this.OnSelectedIndexChanged( this._selectedIndexChangedArgs );
				_selectedIndexChangedArgs = null;
			}
		}

		/// <summary>
		/// Gets collection of ScriptReference for current control.
		/// </summary>
		internal static List<ScriptReference> GetC1TabControllerClientScriptReferences()
		{
			List<ScriptReference> scriptRefs = new List<ScriptReference>();

			string resourceName = "C1.Web.iPhone.C1TabBarController.Resources.C1TabControllerClient.js";

			ScriptReference scriptRef = new ScriptReference( resourceName, "C1.Web.iPhone.3" );
			scriptRef.NotifyScriptLoaded = true;
			scriptRefs.Add( scriptRef );

			return scriptRefs;
		}

		/// <summary>
		/// Gets list of scripts necessary for the control.
		/// </summary>
		/// <returns>
		/// List of the scripts.
		/// </returns>
		protected override List<ScriptReference> GetScriptReferences()
		{
			List<ScriptReference> result = base.GetScriptReferences();

			return result;
		}

		/// <summary>
		/// Saves the control state to layout template.
		/// </summary>
		/// <param name="filename">
		/// the name of the layout template file.
		/// </param>
		public void SaveLayout( string filename )
		{
			C1TabBarControllerSerializer ser = new C1TabBarControllerSerializer( this );
			ser.SaveLayout( filename );
		}

		/// <summary>
		/// Saves the control state to layout template.
		/// </summary>
		/// <param name="stream">
		/// the stream of the layout template file.
		/// </param>
		public void SaveLayout( Stream stream )
		{
			C1TabBarControllerSerializer ser = new C1TabBarControllerSerializer( this );
			ser.SaveLayout( stream );
		}

		/// <summary>
		/// Loads the control state from layout template.
		/// </summary>
		/// <param name="filename">
		/// the name of the layout template file.
		/// </param>
		public void LoadLayout( string filename )
		{
			LoadLayout( filename, LayoutType.All );
		}

		/// <summary>
		/// Loads the control state from layout template.
		/// </summary>
		/// <param name="stream">
		/// the stream of the layout template file.
		/// </param>
		public void LoadLayout( Stream stream )
		{
			LoadLayout( stream, LayoutType.All );
		}

		/// <summary>
		/// Loads the control state from layout template filtered by LayoutType.
		/// </summary>
		/// <param name="filename">
		/// Full path to layout file.
		/// </param>
		/// <param name="layoutTypes">
		/// Bitmask LayoutType.
		/// </param>
		public void LoadLayout( string filename, LayoutType layoutTypes )
		{
			C1TabBarControllerSerializer ser = new C1TabBarControllerSerializer( this );
			ser.LoadLayout( filename, layoutTypes );
		}

		/// <summary>
		/// Loads the control state from layout template filtered by LayoutType.
		/// </summary>
		/// <param name="stream">
		/// Stream of layout file.
		/// </param>
		/// <param name="layoutTypes">
		/// Bitmask LayoutType.
		/// </param>
		public void LoadLayout( Stream stream, LayoutType layoutTypes )
		{
			C1TabBarControllerSerializer ser = new C1TabBarControllerSerializer( this );
			ser.LoadLayout( stream, layoutTypes );
		}

		#endregion

		/// <summary>
		/// When implemented by a class, returns the results of a callback event that targets a control.
		/// </summary>
		/// <returns>
		/// The result of the callback.
		/// </returns>
		string ICallbackEventHandler.GetCallbackResult()
		{
			return _c1AjaxHelper.PrepareResponse( _callBackClientResult );
		}

		/// <summary>
		/// When implemented by a class, processes a callback event that targets a control.
		/// </summary>
		/// <param name="eventArgument">
		/// A string that represents an event argument to pass to the event handler.
		/// </param>
		void ICallbackEventHandler.RaiseCallbackEvent( string eventArgument )
		{
			_callBackResult = _c1AjaxHelper.ProcessRequest( eventArgument );
		}

		private void CallbackPerform(string serializedData)
		{
			_callBackClientResult = "ok";
		}

		protected override void GetClientCacheVars(out List<String> imagesToCache, out String htmlToCache, out String hashKey)
		{
			hashKey = Common.GetC1WebiPhoneControlType(this).Name.ToLower();

			imagesToCache = null;
			htmlToCache = null;

			if (this is C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButtons)
			{
				StringBuilder ctrlHtml = new StringBuilder();
				ctrlHtml.Append("<DIV class=\"C1SegmentedButtons C1SegmentedButtons_" + VisualStyle + "\">");
				for (int i = 0; i < 3; i++)
				{
					ctrlHtml.Append("<DIV class=\"C1SegmentedButton C1Selected " + (i == 0 ? "C1First" : (i == 1 ? "" : "C1Last")) + "\">");
					ctrlHtml.Append("</DIV>");
				}
				ctrlHtml.Append("</DIV>");
				htmlToCache = ctrlHtml.ToString();
			}
		}
	}
}

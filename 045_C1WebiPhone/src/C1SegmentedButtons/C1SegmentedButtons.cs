#region Using directives

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design.WebControls;
using System.Security.Permissions;
using System.Resources;
using rscg = System.Web.UI.WebControls;
#if ASP_NET45
using System.Web.UI.Design;
#endif
using C1.Web.iPhone.Design;
using C1.Web.iPhone.C1TabBarController;
using C1.Web.iPhone.C1Button;

#endregion

namespace C1.Web.iPhone.C1SegmentedButtons
{
#region Design time attributes

	[PersistChildren( false )]
	[Designer( typeof( Design.C1TabBarControllerDesigner ) )]
	[ToolboxData( "<{0}:C1SegmentedButtons runat=server></{0}:C1SegmentedButtons>" )]
	[ToolboxBitmap( typeof( C1SegmentedButtons ), "C1SegmentedButtons.png" )]
	[ParseChildren( true )]
	#endregion

	/// <summary>
	/// The C1SegmentedButtons control displays buttons which are used for selecting
	/// single child from a group of child elements.
	/// </summary>
	[LicenseProvider( typeof( C1WebLicenseProvider ) )]
	public class C1SegmentedButtons : C1.Web.iPhone.C1TabBarController.C1TabBarControllerBase, IUrlResolutionService
	{
		private C1SegmentedButtonsCollection _buttons;

		#region Ctors

		/// <summary>
		/// An initializing constructor for the C1SegmentedButtons class.
		/// </summary>
		public C1SegmentedButtons()
		{
			_buttons = new C1SegmentedButtonsCollection( this );
		}

		#endregion

		/// <summary>
		/// Gets collection of buttons for the <see cref="C1SegmentedButtons"/> control.
		/// </summary>
		[NotifyParentProperty( true )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		[PersistenceMode( PersistenceMode.InnerProperty )]
		[C1Description( "C1SegmentedButtons.Buttons" )]
		[Browsable( false )]
		[C1Category( "Category.Appearance" )]
		[Editor( typeof( C1TabCollectionEditor ), typeof( UITypeEditor ) )]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		[Layout( LayoutType.Appearance )]
		public C1SegmentedButtonsCollection Buttons
		{
			get
			{
				if ( _buttons == null )
				{
					_buttons = new C1SegmentedButtonsCollection( this );
				}

				return _buttons;
			}
		}

		///<summary>
		/// Raises the PreRender event.
		///</summary>
		///<param name="e">
		///An EventArgs that contains event data.
		///</param>
		protected override void OnPreRender( EventArgs e )
		{
			base.OnPreRender( e );

			if ( !IsDesignMode )
			{
				ThemeHelper.RegisterRunTimeVisualStyle();
				CurrentScriptManager.RegisterScriptControl<C1SegmentedButtons>( this );

				if ( this.Page != null )
				{
					Page.RegisterRequiresRaiseEvent( this );
					Page.RegisterRequiresPostBack( this );
				}
			}
		}

		/// <summary>
		/// Determines css class name for control (not for state)
		/// </summary>
		/// <returns>
		/// Css class name.
		/// </returns>
		protected override string DetermineControlCssClassName()
		{
			return "C1SegmentedButtons C1SegmentedButtons_" + VisualStyle;
		}

		/// <summary>
		/// Gets a collection of System.Web.UI.ScriptDescriptor objects that represent
		/// the scripts or controls properties and events for this control.
		/// </summary>
		/// <returns>
		/// A collection of the descriptors represented by the System.Web.UI.ScriptDescriptor interface.
		/// </returns>
		protected override List<ScriptDescriptor> GetScriptDescriptors()
		{
			List<ScriptDescriptor> descriptors = new List<ScriptDescriptor>();

			ScriptControlDescriptor descriptor = new ScriptControlDescriptor( "C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButtons", ClientID );
			descriptors.Add( descriptor );

			return descriptors;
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

			result.AddRange( GetControlScriptReferences() );

			return result;
		}

		/// <summary>
		/// Gets collection of ScriptReference for current control.
		/// </summary>
		public static List<ScriptReference> GetControlScriptReferences()
		{
			List<ScriptReference> scriptRefs = new List<ScriptReference>();

			scriptRefs.AddRange( FrameworkStringConstants.GetFrameworkClientScriptReferencesWithoutJQuery() );
			scriptRefs.AddRange( C1Button.C1Button.GetControlScriptReferences() );
			scriptRefs.AddRange( GetC1TabControllerClientScriptReferences() );

			string resourceName = "C1.Web.iPhone.C1SegmentedButtons.Resources.C1SegmentedButtonsClient.js";

			ScriptReference scriptRef = new ScriptReference( resourceName, "C1.Web.iPhone.3" );
			scriptRef.NotifyScriptLoaded = true;
			scriptRefs.Add( scriptRef );

			return scriptRefs;
		}

		string IUrlResolutionService.ResolveClientUrl( string relativeUrl )
		{
			return ResolveClientUrlInternal( relativeUrl );
		}

		internal string ResolveClientUrlInternal( string relativeUrl )
		{
			return Common.ResolveClientUrl( this, Page, relativeUrl );
		}

		/// <summary>
		/// Gets control items.
		/// </summary>
		public override C1TabBarItemCollectionBase Items
		{
			get
			{
				return Buttons;
			}
		}
	}
}

/*
 * Renders a row of segmented buttons on top of the tab bar controller base. Its button collection
 * is returned through the base's abstract Items, so the base's child-control creation,
 * SelectedIndex handling and rendering all act on these buttons. At run time, pre-render registers
 * the visual style and the script control, and marks the control as a postback event and data
 * target. Script references combine the base list with the shared framework, button and tab
 * controller scripts, followed by this control's own client script.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Security.Permissions;
using System.Drawing.Design;
using C1.Web.iPhone.C1TabBarController;


namespace C1.Web.iPhone.C1SegmentedButtons
{
	#region ** C1SegmentedButtons

	[
	ToolboxBitmap(typeof(C1SegmentedButtons), "C1SegmentedButtons.png"),
	ParseChildren(true),
	PersistChildren(false),
	ToolboxData("<{0}:C1SegmentedButtons runat=server></{0}:C1SegmentedButtons>"),
	LicenseProvider(typeof(ProductLicenseProvider))
	]
	[
	Designer(typeof(C1.Web.iPhone.Design.C1TabBarControllerDesigner))
	]
	public class C1SegmentedButtons : C1TabBarControllerBase, IUrlResolutionService
	{
		#region ** fields

		private C1SegmentedButtonsCollection _buttons;

		#endregion ** fields

		#region ** ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="C1SegmentedButtons"/> class.
		/// </summary>
		public C1SegmentedButtons()
		{
			// The collection gets this control as owner, so InsertItem and SetItem attach it to
			// each button, letting buttons read SelectedIndex and Items.
			_buttons = new C1SegmentedButtonsCollection(this);
		}

		#endregion ** ctor

		#region ** Properties

		/// <summary>
		/// Gets or sets the buttons collection.
		/// </summary> 
		[
		EditorBrowsable(EditorBrowsableState.Advanced),
		PersistenceMode(PersistenceMode.InnerProperty),
		NotifyParentProperty(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Browsable(false),
		C1Description("C1SegmentedButtons.Buttons"),
		C1Category("Category.Appearance"),
		Layout(LayoutType.Appearance),
		Editor(typeof(C1TabCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))
		]
		public C1SegmentedButtonsCollection Buttons
		{
			get
			{
				// Rebuilt lazily if the field is ever null, so Items never returns null.
				if (_buttons == null)
				{
					_buttons = new C1SegmentedButtonsCollection(this);
				}
				return _buttons;
			}
		}

		#endregion ** Properties

		#region ** Overrides

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// In design mode no runtime style or script is registered; the base Render likewise
			// skips the JSON data field and descriptors there.
			if (!IsDesignMode)
			{
				//--register resources
				ThemeHelper.RegisterRunTimeVisualStyle();
				CurrentScriptManager.RegisterScriptControl(this);

				// Postback registration is skipped when the control is not placed on a Page.
				if (Page != null)
				{
					Page.RegisterRequiresRaiseEvent(this);       // which allows the control to be a target of a postback			    
					Page.RegisterRequiresPostBack(this);        // causes the page to re-post after custom events
				}
			}
		}

		protected override string DetermineControlCssClassName()
		{
			// With VisualStyle "IPhone" this gives "C1SegmentedButtons C1SegmentedButtons_IPhone";
			// the base Render prepends any user CssClass and restores it afterwards.
			return "C1SegmentedButtons C1SegmentedButtons_" + this.VisualStyle;
		}

		protected override List<ScriptDescriptor> GetScriptDescriptors()
		{
			var desc = new List<ScriptDescriptor>();
			// The descriptor carries only the client type name and ClientID; property values
			// travel in the JSON data field that the base Render writes.
			var script = new ScriptControlDescriptor("C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButtons", this.ClientID);
			desc.Add(script);			
			return desc;
		}

		protected override System.Collections.Generic.List<System.Web.UI.ScriptReference> GetScriptReferences()
		{
			var scripts = base.GetScriptReferences();
			scripts.AddRange(GetControlScriptReferences());
			return scripts;			
		}

		/// <summary>
		/// Static so other controls can reuse this list; shared framework and base-class scripts
		/// come before this control's own client script.
		/// </summary>
		public static System.Collections.Generic.List<System.Web.UI.ScriptReference> GetControlScriptReferences()
		{
			List<ScriptReference> scripts = new List<ScriptReference>();

			scripts.AddRange(FrameworkStringConstants.GetPSReferences());
			scripts.AddRange(C1.Web.iPhone.C1Button.C1Button.GetControlScriptReferences());
			scripts.AddRange(C1TabBarControllerBase.GetTabBarCtlFrameworkScripts());
			ScriptReference item = new ScriptReference("C1.Web.iPhone.C1SegmentedButtons.Resources.C1SegmentedButtonsClient.js", "C1.Web.iPhone.4");
			scripts.Add(item);

			return scripts;
		}

		#endregion ** Overrides

		#region IUrlResolutionService

		string IUrlResolutionService.ResolveClientUrl(string relativeUrl)
		{
			// Routes URL resolution through the platform helper, passing Page, which lets
			// designer-hosted rendering resolve resources.
			return this.GetDesignTimeResourceUrl(relativeUrl);
		}

		internal string GetDesignTimeResourceUrl(string relativeUrl)
		{
			return Common.GetPlatformResourceUrl(this, this.Page, relativeUrl);
		}

		#endregion

		#region ** Items

		public override C1TabBarItemCollectionBase Items
		{
			// Returning Buttons makes the base add each button as a child control and clamp
			// SelectedIndex against its Count.
			get { return this.Buttons; }
		}

		#endregion
	}

	#endregion ** C1SegmentedButtons

	#region ** C1SegmentedButtonsCollection

	[
	Editor("System.Windows.Forms.Design.CollectionEditor, System.Design",
		"System.Drawing.Design.UITypeEditor, System.Drawing")
	]
	public class C1SegmentedButtonsCollection : C1TabBarItemCollectionBase
	{
		public C1SegmentedButtonsCollection(C1SegmentedButtons owner) : base(owner)
		{
		}		
	}

	#endregion ** C1SegmentedButtonsCollection
}

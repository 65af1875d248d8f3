/*
 * Backs the C1ViewPort smart tag: each property of this action list reads and writes one setting
 * of the view port, and GetSortedActionItems lists them in a fixed order under Appearance and
 * Layout headings. Most properties go through the base class's GetValue and SetProperty by
 * property name. RightButtonVisible instead writes DisplayVisible on the view port's RightButton
 * object through its PropertyDescriptor, then writes Enabled on the owner twice. The item list is
 * built once and cached, so its localized labels are looked up on the first request only.
 */
namespace C1.Web.iPhone.Design
{
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Web.UI;
	using System.Web.UI.Design;
	using System.Web.UI.WebControls;

	using C1.Web.iPhone;
	using C1.Web.iPhone.C1ViewPort;

	using System.Web.UI.Design.WebControls;
	using C1.Web.iPhone.Design.UITypeEditors;

	/// <summary>
	/// Provides a list of actions for C1ViewPort to enable you to change properties through a control 
	/// smart tag.
	/// </summary>
	internal class C1ViewPortActionList : BaseDesignerActionList
	{
		#region Fields

		/// <summary>
		/// The view port whose RightButton is read and written directly by RightButtonVisible.
		/// </summary>
		internal C1ViewPort _owner;
		internal C1ViewPortControlDesigner _designer;
		private DesignerActionItemCollection _actions;
		#endregion Fields

		#region ** ctor

		/// <summary>
		/// Initializes a new instance of the C1ViewPortActionList class.
		/// </summary>
		public C1ViewPortActionList(C1ViewPort owner, C1ViewPortControlDesigner designer)
			: base(designer)
		{
			_owner = owner;
			_designer = designer;
		}

		#endregion ** ctor

		#region ** actions

		private void ShowAboutBox()
		{
		}
		#endregion ** actions

		#region ** action properties

		/// <summary>
		/// The string given to GetValue and SetProperty names a C1ViewPort property, and the getter
		/// casts the result to that property's type; the properties below repeat this pattern.
		/// </summary>
		public C1NavigationBarType NavigationBarType
        {
			get
            {
				return (C1NavigationBarType)this.GetValue("NavigationBarType");
			}
			set
            {
				SetProperty("NavigationBarType", value);
			}
		}

		public string Text
		{
			get
            {
				return (string)this.GetValue("Text");
			}
			set
            {
				SetProperty("Text", value);
			}
		}

		public bool UrlBarVisible
		{
			get
            {
				return (bool)this.GetValue("UrlBarVisible");
			}
			set
            {
				SetProperty("UrlBarVisible", value);
			}
		}

		public bool NavigationBarVisible
		{
			get
			{
				return (bool)this.GetValue("NavigationBarVisible");
			}
			set
            {
				SetProperty("NavigationBarVisible", value);
			}
		}

		public bool ToolBarVisible
		{
			get
            {
				return (bool)this.GetValue("ToolBarVisible");
			}
			set
            {
				SetProperty("ToolBarVisible", value);
			}
		}

		/// <summary>
		/// Unit is a struct, so the cast unboxes the value and a null result would throw.
		/// </summary>
		public Unit NavigationBarHeight
		{
			get
            {
				return (Unit)this.GetValue("NavigationBarHeight");
			}
			set
            {
				SetProperty("NavigationBarHeight", value);
			}
		}

		public Unit ToolBarHeight
		{
			get
            {
				return (Unit)this.GetValue("ToolBarHeight");
			}
			set
            {
				SetProperty("ToolBarHeight", value);
			}
		}

		public C1LeftButtonVisibility LeftButtonVisibility
		{
			get
            {
				return (C1LeftButtonVisibility)this.GetValue("LeftButtonVisibility");
			}
			set
            {
				SetProperty("LeftButtonVisibility", value);
			}
		}

		/// <summary>
		/// Reads the right button directly rather than through GetValue, so _owner and its
		/// RightButton must be non-null.
		/// </summary>
		public bool RightButtonVisible
		{
			get
            {
				return _owner.RightButton.DisplayVisible;
			}
			set
            {
				// DisplayVisible is set through its PropertyDescriptor on the RightButton object
				// rather than by plain assignment.
				PropertyDescriptor myPropDesc = TypeDescriptor.GetProperties(_owner.RightButton)["DisplayVisible"];
				myPropDesc.SetValue(_owner.RightButton, value);

				// Enabled is written as its opposite and then back, so it ends unchanged while two
				// writes pass through SetProperty on the owner after the RightButton change.
				bool enabled = (bool)GetValue("Enabled");

				SetProperty("Enabled", !enabled);
				SetProperty("Enabled", enabled);
			}
		}
		#endregion

		#region ** DesignerActionList Implementation Interface

		/// <summary>
		/// Implements the DesignerActionItemCollection abstract method
		/// </summary>
		/// <returns>DesignerActionItemCollection</returns>
		public override DesignerActionItemCollection GetSortedActionItems()
		{
			// Built once; later calls return the same collection, so labels and categories are
			// fixed after the first call.
			if (_actions == null)
			{
				_actions = new DesignerActionItemCollection();

				// DesignerActionPropertyItem looks up the member by name on this action list, so
				// each first argument must equal one of the property names above; items show in
				// the smart tag in this order.
				_actions.Add(new DesignerActionPropertyItem("NavigationBarType", LocalizationHelper.GetString2("C1ViewPort.SmartTag.NavigationBarType"), LocalizationHelper.GetString2("Category.Appearance"),
					LocalizationHelper.GetString2("C1ViewPort.SmartTag.NavigationBarTypeDesc")));

				_actions.Add(new DesignerActionPropertyItem("LeftButtonVisibility", LocalizationHelper.GetString2("C1ViewPort.SmartTag.LeftButtonVisibility"), LocalizationHelper.GetString2("Category.Appearance"),
					LocalizationHelper.GetString2("C1ViewPort.SmartTag.LeftButtonVisibilityDesc")));

				_actions.Add(new DesignerActionPropertyItem("RightButtonVisible", LocalizationHelper.GetString2("C1ViewPort.SmartTag.RightButtonVisible"), LocalizationHelper.GetString2("Category.Appearance"),
					LocalizationHelper.GetString2("C1ViewPort.SmartTag.RightButtonVisibleDesc")));

				_actions.Add(new DesignerActionPropertyItem("Text", LocalizationHelper.GetString2("C1ViewPort.SmartTag.Text"), LocalizationHelper.GetString2("Category.Appearance"),
					LocalizationHelper.GetString2("C1ViewPort.SmartTag.TextDesc")));

				_actions.Add(new DesignerActionPropertyItem("UrlBarVisible", LocalizationHelper.GetString2("C1ViewPort.SmartTag.UrlBarVisible"), LocalizationHelper.GetString2("Category.Appearance"),
					LocalizationHelper.GetString2("C1ViewPort.SmartTag.UrlBarVisibleDesc")));

				_actions.Add(new DesignerActionPropertyItem("NavigationBarVisible", LocalizationHelper.GetString2("C1ViewPort.SmartTag.NavigationBarVisible"), LocalizationHelper.GetString2("Category.Appearance"),
					LocalizationHelper.GetString2("C1ViewPort.SmartTag.NavigationBarVisibleDesc")));

				_actions.Add(new DesignerActionPropertyItem("ToolBarVisible", LocalizationHelper.GetString2("C1ViewPort.SmartTag.ToolBarVisible"), LocalizationHelper.GetString2("Category.Appearance"),
					LocalizationHelper.GetString2("C1ViewPort.SmartTag.ToolBarVisibleDesc")));

				// The two height items sit under the Layout category; every other item here is
				// under Appearance.
				_actions.Add(new DesignerActionPropertyItem("NavigationBarHeight", LocalizationHelper.GetString2("C1ViewPort.SmartTag.NavigationBarHeight"), LocalizationHelper.GetString2("Category.Layout"),
					LocalizationHelper.GetString2("C1ViewPort.SmartTag.NavigationBarHeightDesc")));

				_actions.Add(new DesignerActionPropertyItem("ToolBarHeight", LocalizationHelper.GetString2("C1ViewPort.SmartTag.ToolBarHeight"), LocalizationHelper.GetString2("Category.Layout"),
					LocalizationHelper.GetString2("C1ViewPort.SmartTag.ToolBarHeightDesc")));

				// Base items are appended after the view port items.
				AddBaseSortedActionItems(_actions);
			}

			return _actions;
		}
		#endregion
	}
}

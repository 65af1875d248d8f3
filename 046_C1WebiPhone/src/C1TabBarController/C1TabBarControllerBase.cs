#pragma warning disable 1634, 1691

using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;
using System.IO;
using System.Text;
using System.Web.UI;
using System.Web.UI.Design;
using System.Collections.Generic;
using System.Web.UI.WebControls;


namespace C1.Web.iPhone.C1TabBarController
{
	/// <summary>
	/// Base for controls where one item of Items is selected at a time. SelectedIndex lives in
	/// ViewState, and client changes arrive as JSON data and events.
	/// </summary>
	public abstract class C1TabBarControllerBase : C1ThemeableControl, INamingContainer, IC1ThemeSupport, IC1Serializable, ICallbackEventHandler, IPostBackEventHandler, IPostBackDataHandler
	{
		#region ** fields

		JsonSerializableHelper _jsonSerializableHelper;

		internal C1AjaxHelper _c1AjaxHelper;

		private bool _displayVisible = true;
		private bool _isPreviewDirty;

		#endregion ** fields

		#region ** Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="C1TabBarControllerBase"/> class.
		/// </summary>
		public C1TabBarControllerBase()
			: base(HtmlTextWriterTag.Div)
		{
			_jsonSerializableHelper = new JsonSerializableHelper(this, this);
			_c1AjaxHelper = new C1AjaxHelper(this);
		}
		#endregion ** Constructors

		#region Properties
		/// <summary>
		/// Gets the items collection.
		/// </summary>
		[
		Browsable(false),
		EditorBrowsable(EditorBrowsableState.Advanced)
		]
		public abstract C1TabBarItemCollectionBase Items
		{
			get;
		}

		/// <summary>
		/// Use the MultiViewID property to 
		/// identify a MultiView control on your form to automatically synchronize 
		/// your tabs with views.
		/// </summary>
		[Layout(LayoutType.Behavior)]
		[DefaultValue("")]
		[C1Description("C1TabControllerBase.MultiViewID")]
		[C1Category("Category.Behavior")]
		public string MultiViewID
		{
			get
			{
				// An unset value reads as an empty string, so "no MultiView" is always "".
				return (ViewState["MultiViewID"] != null)
					? (string)ViewState["MultiViewID"]
					: "";
			}
			set
			{
				if (MultiViewID != value)
				{
					ViewState["MultiViewID"] = value;
					this.OnPropertyChanged("MultiViewID");
				}
			}
		}

		/// <summary>
		/// MultiView behavior mode.
		/// </summary>
		[
		C1Category("Category.Behavior"),
		C1Description("C1TabControllerBase.MultiViewBehaviorMode"),
		Layout(LayoutType.Behavior),
		DefaultValue(MultiViewBehaviorMode.Auto),
		Json(true, true, MultiViewBehaviorMode.Auto)
		]
		public MultiViewBehaviorMode MultiViewBehaviorMode
		{
			get
			{
				return ((this.ViewState["MultiViewBehaviorMode"] != null)
					? (MultiViewBehaviorMode)this.ViewState["MultiViewBehaviorMode"]
					: MultiViewBehaviorMode.Auto);
			}
			set
			{
				if (this.MultiViewBehaviorMode != value)
				{
					this.ViewState["MultiViewBehaviorMode"] = value;
					this.OnPropertyChanged("MultiViewBehaviorMode");
				}
			}
		}

		/// <summary>
		/// Get real MultiViewID value.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Json(true, true, "")]
		public string ResolvedMultiViewID
		{
			get
			{
				if (MultiViewID == "")
				{
					return "";
				}
				else
				{
					return ResolveMultiViewID(this.MultiViewID);
				}
			}
		}

		/// <summary>
		/// In the designer, the raw ID is returned unchanged. At run time, it becomes the ClientID
		/// of the first matching control on the page, or stays unchanged if nothing matches.
		/// </summary>
		private string ResolveMultiViewID(string multiViewID)
		{
			if (this.IsDesignMode)
			{
				return multiViewID;
			}

			ControlCollection ctrlCol = Page.Controls;

			//--try to discover multiviewID(index of a parent container is not resolving)
			string resolvedID = FindContainerID(ctrlCol, multiViewID);

			if (resolvedID != "")
			{
				multiViewID = resolvedID;
			}

			return multiViewID;
		}

		/// <summary>
		/// Depth-first search through the whole control tree, returning at the first control whose
		/// ID matches. Returns "" when nothing matches.
		/// </summary>
		private string FindContainerID(ControlCollection ctrlCol, string multiViewID)
		{
			if (ctrlCol != null)
			{
				for (int i = 0; i < ctrlCol.Count; i++)
				{
					Control ctrl = ctrlCol[i];

					if (ctrl.ID == multiViewID)
					{
						return ctrl.ClientID;
					}

					string found = "";

					if (ctrl is System.Web.UI.UserControl)
					{
						found = this.FindContainerID(((System.Web.UI.UserControl)ctrl).Controls, multiViewID);
					}
					else
					{
						found = this.FindContainerID(ctrl.Controls, multiViewID);
					}

					if (found != "")
					{
						return found;
					}
				}
			}
			return "";
		}

		/// <summary>
		/// Determines whether feature of automatic postback on the selected index change is enabled.
		/// </summary>
		[
		C1Category("Category.Behavior"),
		C1Description("C1TabControllerBase.AutoPostBack"),
		Layout(LayoutType.Behavior),
		DefaultValue(false),
		Json(true)
		]
		public bool AutoPostBack
		{
			get
			{
				return (this.ViewState["AutoPostBack"] != null) ? (bool)this.ViewState["AutoPostBack"] : false;
			}
			set
			{
				if (this.AutoPostBack != value)
				{
					this.ViewState["AutoPostBack"] = value;
					this.OnPropertyChanged("AutoPostBack");
				}
			}
		}

		/// <summary>
		/// Determines whether the control shows at the run-time.
		/// </summary>
		[
		C1Description("C1TabControllerBase.DisplayVisible"),
		DefaultValue(true),
		Json(true, true, true)
		]
		public virtual bool DisplayVisible
		{
			get
			{
				return _displayVisible;
			}
			set
			{
				if (DisplayVisible != value)
				{
					_displayVisible = value;
					this.OnPropertyChanged("DisplayVisible");
				}
			}
		}

		/// <summary>
		/// Gets the unqualified, unique identifier for the Web server control.
		/// </summary>
		/// <value>The unique identifier.</value>
		[
		Json(true)
		]
		public override string UniqueID
		{
			get
			{
				return base.UniqueID;
			}
		}

		/// <summary>
		/// Gets or sets the selected index of a tab.
		/// </summary>
		[
		DefaultValue(0),
		NotifyParentProperty(true),
		Json(true, true, 0),
		Layout(LayoutType.Behavior),
		C1Description("C1TabControllerBase.SelectedIndex"),
		C1Category("Category.Behavior")
		]
		public int SelectedIndex
		{
			get
			{
				// When unset, the first item is selected.
				if (this.ViewState["SelectedIndex"] == null)
				{
					return 0;
				}
				int index = (int)ViewState["SelectedIndex"];
				// A stored index past the end is cleared and reads as 0. For example, a stored 5
				// with 3 items gives 0. Negative values such as -1 are kept.
				if (index >= this.Items.Count)
				{
					this.ViewState["SelectedIndex"] = null;
					index = 0;
				}

				return index;
			}
			set
			{
				// The value is compared after clamping. Storing the same value does not raise a
				// change notification.
				if (value != this.SelectedIndex)
				{
					ViewState["SelectedIndex"] = value;
					OnPropertyChanged("SelectedIndex");
				}
			}
		}

		/// <summary>
		/// This event is fired when the selected index is changed on the client.
		/// Events parameters is standard jquery event parameters: sender and args and sender (standard controller).
		/// </summary>
		[
		DefaultValue(""),
		Json(true, true, ""),
		Layout(LayoutType.Behavior),
		Bindable(false),
		C1Description("C1TabControllerBase.OnClientSelectedIndexChanged"),
		ClientSideHandlerArgs("tabController, index"),
		C1Category("Category.ClientSideEvents"),
		Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor))
		]
		public string OnClientSelectedIndexChanged
		{
			get
			{
				return (ViewState["OnClientSelectedIndexChanged"] !=
					null) ? (string)ViewState["OnClientSelectedIndexChanged"] : string.Empty;
			}
			set
			{
				if (OnClientSelectedIndexChanged != value)
				{
					ViewState["OnClientSelectedIndexChanged"] = value;
				}
			}
		}

		/// <summary>
		/// Gets the names of the style groups for which an embedded style sheet has been 
		/// created as an array.
		/// </summary>
		public override string[] EmbeddedVisualStyles
		{
			get
			{
				return new string[] { "IPhone" };
			}
		}

		/// <summary>
		/// Returns true if the "SelectedIndexChanged" event is handled.
		/// </summary>
		[
		Browsable(false),
		EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Json(true, true, false)
		]
		public bool PostbackOnSelectedIndexChanged
		{
			// Sent to the client so it can tell whether a server handler exists for the change.
			get
			{
				return (SelectedIndexChanged != null);
			}
		}

		#endregion

		#region ** Events
		/// <summary>
		/// Occurs when the selected in a control is changed.
		/// </summary>
		[
		C1Category("Category.Events"),
		C1Description("C1TabControllerBase.SelectedIndexChanged"),
		Browsable(true)
		]
		public event C1SelectedIndexChangedEventHandler SelectedIndexChanged;

		protected virtual void OnSelectedIndexChanged(C1SelectedIndexChangedEventArgs e)
		{
			if (this.SelectedIndexChanged != null)
			{
				this.SelectedIndexChanged(e);
			}
		}

		#endregion Events

		#region ** Control overrides
		protected override void CreateChildControls()
		{
			// Item objects are added directly as children, so the children mirror Items in the
			// same order.
			this.Controls.Clear();
			for (int i = 0; i < this.Items.Count; i++)
			{
				this.Controls.Add(this.Items[i]);
			}
		}

		protected override void EnsureChildControls()
		{
			base.EnsureChildControls();

			// Rebuilds the children when items were added or removed after the children were first
			// created.
			if (this.Controls.Count != this.Items.Count)
			{
				this.Controls.Clear();
				CreateChildControls();
			}

			for (int i = 0; i < this.Items.Count; i++)
			{
#pragma warning disable 219
				Control ctl = this.Items[i];
#pragma warning restore 219
			}
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			this.EnsureID();
			base.AddAttributesToRender(writer);

			// The element is still rendered but hidden, so client script can show it later.
			if (!this.DisplayVisible && !IsDesignMode)
			{
				writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
			}
		}

		/// <summary>
		/// Gets the possibility that the View need to be recreated.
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
		/// Overrides Render method.
		/// </summary>
		/// <param name="writer">A System.Web.UI.HtmlTextWriter that represents 
		/// the output stream to render HTML content on the client.</param>
		protected override void Render(HtmlTextWriter writer)
		{
			// Trigger child creation. If controls are created during 
			// rendering there were being lost since nothing is rendered and no 
			// e.g. thumbs are displayed. That's b/c web controls are
			// first applied themes themselves and next style attributes are applied.
			this.EnsureChildControls();

			// Recreate child controls on rendering if necessary
			if (this._isPreviewDirty)
			{
				try
				{
					CreateChildControls();
					_isPreviewDirty = false;
				}
				catch (Exception) { } // Once an error may happen (view refering to deleted elements)
			}

			// When Javascript is there but not activated, the control 
			// might have DisplayVisible="false". In this case we 
			// don't want the control to be visible at browser side.
			// On the other hand, we don't want the server to be confused 
			// (not rendering the control to evaluate JSON data and 
			// resetting it to DisplayVisible true).
			if (!DisplayVisible && Common.IsJavascriptDisabled && !IsDesignMode)
			{
				return;
			}

			// We add a wrapper css class into CssClass
			// on top of user-defined CssClass.
			string oldCssClass = CssClass;
			string newCssClass = this.DetermineControlCssClassName();

			if (!string.IsNullOrEmpty(oldCssClass))
			{
				newCssClass = oldCssClass + " " + newCssClass;
			}

			CssClass = newCssClass;

			base.Render(writer);
			CssClass = oldCssClass;

			// The JSON state field and script descriptors follow the element. Neither is emitted
			// in the designer.
			if (!IsDesignMode)
			{
				this._jsonSerializableHelper.RenderJsonDataField(writer);
				CurrentScriptManager.RegisterScriptDescriptors(this);
			}
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			// In the designer, each child is rendered in its own table cell. At run time, the
			// children go inside two nested alignment divs.
			if (IsDesignMode)
			{
				// Render table
				writer.AddAttribute(HtmlTextWriterAttribute.Align, "center");
				writer.AddAttribute(HtmlTextWriterAttribute.Border, "0");
				writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
				writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
				writer.RenderBeginTag(HtmlTextWriterTag.Table);

				// Render row
				writer.RenderBeginTag(HtmlTextWriterTag.Tr);

				// Render cell
				writer.AddAttribute(HtmlTextWriterAttribute.Align, "center");
				writer.AddAttribute(HtmlTextWriterAttribute.Valign, "middle");

				ControlCollection controls = this.Controls;
				for (int i = 0; i < controls.Count; i++)
				{
					writer.RenderBeginTag(HtmlTextWriterTag.Td);
					controls[i].RenderControl(writer);
					writer.RenderEndTag(); // Td
				}
			}
			else
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "c1-align-center-to-left");
				writer.RenderBeginTag(HtmlTextWriterTag.Div);

				writer.AddAttribute(HtmlTextWriterAttribute.Class, "c1-align-center-to-right");
				writer.RenderBeginTag(HtmlTextWriterTag.Div);

				base.RenderContents(writer);
			}

			// Closes the tags opened above for the same mode. The tr and table end tags, or the
			// two div end tags, must match the branch taken.
			if (IsDesignMode)
			{
				writer.RenderEndTag(); // Tr
				writer.RenderEndTag(); // Table
			}
			else
			{
				writer.RenderEndTag(); // DIV c1-align-center-to-right
				writer.RenderEndTag(); // DIV c1-align-center-to-left
			}

			if (IsDesignMode)
			{
				ThemeHelper.RenderDesignTimeVisualStyle(writer);
			}
		}



		#endregion ** Control overrides		

		#region ** other methods
		protected abstract string DetermineControlCssClassName();
		#endregion ** other methods

		#region ** overrides
		protected override void LoadPropertyFromClientData(string propertyName, object value)
		{
			switch (propertyName)
			{
				case "SelectedIndex":
					// The value from client data is cast directly. The client must send an int for
					// SelectedIndex and a bool for DisplayVisible.
					SelectedIndex = (int)value;
					break;
				case "DisplayVisible":
					DisplayVisible = (bool)value;
					break;
			}
		}

		private C1SelectedIndexChangedEventArgs _eventArgs;

		protected override bool LoadEventFromClientData(string eventName)
		{
			bool handled = false;
			// The event name carries the index. For example, "SelectedIndexChanged:2" gives index
			// 2. A non-numeric suffix makes int.Parse throw.
			if (eventName.StartsWith("SelectedIndexChanged:"))
			{
				_eventArgs = new C1SelectedIndexChangedEventArgs(
						int.Parse(eventName.Replace("SelectedIndexChanged:", "")));
				handled = true;
			}
			return handled;
		}

		protected override void RaiseLoadedEvents()
		{
			base.RaiseLoadedEvents();
			// The parsed event is raised here, after all loaded data has been applied. It is then
			// cleared so it fires only once per request.
			if (_eventArgs != null)
			{
				this.OnSelectedIndexChanged(_eventArgs);
				_eventArgs = null;
			}
		}

		internal static List<ScriptReference> GetTabBarCtlFrameworkScripts()
		{
			List<ScriptReference> scripts = new List<ScriptReference>();
			ScriptReference item = new ScriptReference("C1.Web.iPhone.C1TabBarController.Resources.C1TabControllerClient.js", "C1.Web.iPhone.4");
			scripts.Add(item);
			return scripts;
		}

		protected override List<ScriptReference> GetScriptReferences()
		{
			List<ScriptReference> scripts = base.GetScriptReferences();

			return scripts;
		}

		#endregion

		#region ** Load & Save layout
		/// <summary>
		/// Save the <see cref="C1.Web.iPhone.C1TabBarController.C1TabBarControllerBase"/> layout to an external xml file.
		/// </summary>
		/// <param name="filename">The value that specifies the file name.</param>
		public void SaveLayout(string filename)
		{
			C1TabBarControllerSerializer serializer = new C1TabBarControllerSerializer(this);
			serializer.SaveLayout(filename);
		}

		/// <summary>
		/// Save the <see cref="C1.Web.iPhone.C1TabBarController.C1TabBarControllerBase"/> layout to a Stream.
		/// </summary>
		/// <param name="stream">The value that specifies the output Stream to save the layout.</param>
		public void SaveLayout(System.IO.Stream stream)
		{
			C1TabBarControllerSerializer serializer = new C1TabBarControllerSerializer(this);
			serializer.SaveLayout(stream);
		}

		/// <summary>
		/// Loads the <see cref="C1.Web.iPhone.C1TabBarController.C1TabBarControllerBase"/> layout configuration from the specified file.
		/// </summary>
		/// <param name="filename">The value the specifies the configuration file name.</param>
		public void LoadLayout(string filename)
		{
			LoadLayout(filename, LayoutType.All);
		}

		/// <summary>
		/// Loads the <see cref="C1.Web.iPhone.C1TabBarController.C1TabBarControllerBase"/> layout configuration from the stream.
		/// </summary>
		/// <param name="stream">The value that specifies the file stream to load the layout.</param>
		public void LoadLayout(System.IO.Stream stream)
		{
			LoadLayout(stream, LayoutType.All);
		}

		/// <summary>
		/// Loads the <see cref="C1.Web.iPhone.C1TabBarController.C1TabBarControllerBase"/> layout configuration from an external xml file.
		/// </summary>
		/// <param name="filename">The value the specifies the configuration file name.</param>
		/// <param name="layoutTypes">The value that specifies the layout part to 
		/// be loaded from layout file.</param>
		public void LoadLayout(string filename, LayoutType layoutTypes)
		{
			C1TabBarControllerSerializer serializer = new C1TabBarControllerSerializer(this);
			serializer.LoadLayout(filename, layoutTypes);
		}

		/// <summary>
		/// Loads the <see cref="C1.Web.iPhone.C1TabBarController.C1TabBarControllerBase"/> layout configuration from the stream.
		/// </summary>
		/// <param name="stream">The value that specifies the file stream to load the layout.</param>
		/// <param name="layoutTypes">The value that specifies the layout part to be loaded from layout file.</param>
		public void LoadLayout(System.IO.Stream stream, LayoutType layoutTypes)
		{
			C1TabBarControllerSerializer serializer = new C1TabBarControllerSerializer(this);
			serializer.LoadLayout(stream, layoutTypes);
		}
		#endregion

		#region ** ICallbackEventHandler

		private string _callbackResult = string.Empty;

		/// <summary>
		/// Returns the results of a callback event that targets a control.
		/// </summary>
		string ICallbackEventHandler.GetCallbackResult()
		{
			// Called after the event handler for the control.
			return _c1AjaxHelper.PrepareResponse(this._callbackResult);
		}

		/// <summary>
		/// Processes a callback event that targets a control.
		/// </summary>
		/// <param name="eventArgument">A string that represents an optional event argument to be passed to the event handler.</param>
		void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
		{
			// Called before the event handler for the control.
			this._eventArgument = _c1AjaxHelper.ProcessRequest(eventArgument);
		}

		private string _eventArgument = null;

		private void ProcessEvent(string eventargs)
		{
			this._callbackResult = "ok";
		}

		#endregion ** ICallbackEventHandler

		#region ** rendering

		/// <summary>
		/// Can be overrided in derived classes.
		/// Url of a handled page and resource name of additional scripts related to a control
		/// can not be added directly to script list because control script will be wrapped 
		/// and it will cause errors, NOTE:
		/// this list will be added to cached scripts.
		/// </summary>
		/// <param name="imagesToCache">Image urls to cache.</param>
		/// <param name="htmlToCache">Html to cache.</param>
		/// <param name="hashKey">Cache hash key.</param>
		protected override void GetClientCacheVars(out List<string> imagesToCache, out string htmlToCache, out string hashKey)
		{
			// The cache key is the lower-cased control type name.
			hashKey = Common.GetC1WebiPhoneControlType(this).Name.ToLower();
			imagesToCache = null;
			htmlToCache = null;
			// Only segmented buttons cache HTML: a three-button skeleton where the first button is
			// marked C1First and the last is marked C1Last.
			if (this is C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButtons)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("<DIV class=\"C1SegmentedButtons C1SegmentedButtons_" + this.VisualStyle + "\">");
				for (int i = 0; i < 3; i++)
				{
					sb.Append("<DIV class=\"C1SegmentedButton C1Selected " + 
						(i == 0 ? "C1First" : i == 2 ? "C1Last" : "") + "\">");
					sb.Append("</DIV>");
				}
				sb.Append("</DIV>");
				htmlToCache = sb.ToString();
			}
		}

		#endregion ** rendering
	}
}

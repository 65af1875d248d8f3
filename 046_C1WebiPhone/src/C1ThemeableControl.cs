using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace C1.Web.iPhone
{
	/// <summary>
	/// The base of the controls: visual styles, the script control registration, the client
	/// state that round-trips as JSON in a hidden field, post-back data and events, and the
	/// licence state.
	/// </summary>
	[ParseChildren(true), PersistChildren(false)]
	public abstract class C1ThemeableControl : WebControl, IC1ThemeSupport, IScriptControl, IPostBackDataHandler, IPostBackEventHandler
	{
		private C1ThemeHelper _themeHelper;
		private JsonSerializableHelper _jsonHelper;

		protected C1ThemeableControl() : this(HtmlTextWriterTag.Div) { }

		protected C1ThemeableControl(string tag) : base(tag)
		{
			VerifyLicense();
		}

		protected C1ThemeableControl(HtmlTextWriterTag tag) : base(tag)
		{
			VerifyLicense();
		}

		#region ** licence state

		/// <summary>
		/// Gets or sets whether the licence check passed; a control that lives inside a
		/// licensed control sets it without a check.
		/// </summary>
		internal bool LicenseVerified { get; set; }

		/// <summary>
		/// Checks the licence through the control's licence provider.
		/// </summary>
		internal virtual void VerifyLicense()
		{
			LicenseVerified = ControlBaseHelper.VerifyLicense(this);
		}

		#endregion

		#region ** design mode, helpers

		/// <summary>
		/// Gets whether the control is hosted by a designer or rendered without a request.
		/// </summary>
		protected internal bool IsDesignMode
		{
			get { return DesignMode || HttpContext.Current == null; }
		}

		/// <summary>
		/// Gets the helper that registers and renders the visual style sheets.
		/// </summary>
		protected C1ThemeHelper ThemeHelper
		{
			get { return _themeHelper ?? (_themeHelper = new C1ThemeHelper(this)); }
		}

		/// <summary>
		/// Gets the helper that renders the client state field and reads it back.
		/// </summary>
		protected JsonSerializableHelper JsonSerializationHelper
		{
			get { return _jsonHelper ?? (_jsonHelper = new JsonSerializableHelper(this, this as IUrlResolutionService)); }
		}

		/// <summary>
		/// Gets the page's script manager.
		/// </summary>
		protected ScriptManager CurrentScriptManager
		{
			get { return ControlBaseHelper.GetScriptManager(this); }
		}

		/// <summary>
		/// Tells a designer that a property changed; returns whether the change is a run-time one
		/// whose events should be raised (one made after the declared values were applied).
		/// </summary>
		protected bool OnPropertyChanged(string propertyName)
		{
			return ControlBaseHelper.OnPropertyChanged(this, propertyName, IsTrackingViewState);
		}

		#endregion

		#region ** visual styles (IC1ThemeSupport)

		/// <summary>
		/// Gets the names of the visual styles embedded in the assembly.
		/// </summary>
		[Browsable(false)]
		public virtual string[] EmbeddedVisualStyles
		{
			get { return new string[] { "IPhone" }; }
		}

		/// <summary>
		/// Gets or sets the visual style's name.
		/// </summary>
		[C1Category("Category.Appearance"), C1Description("C1ThemeableControl.VisualStyle"), Layout(LayoutType.Appearance)]
		[TypeConverter(typeof(StringConverter)), Editor("C1.Web.iPhone.Design.UITypeEditors.C1VisualStyleUITypeEditor", typeof(System.Drawing.Design.UITypeEditor))]
		public virtual string VisualStyle
		{
			get { return (string)ViewState["VisualStyle"] ?? EmbeddedVisualStyles[0]; }
			set { ViewState["VisualStyle"] = value; OnVisualStyleChanged(); }
		}

		/// <summary>
		/// Gets or sets the folder of the external visual styles.
		/// </summary>
		[C1Category("Category.Appearance"), C1Description("C1ThemeableControl.VisualStylePath"), DefaultValue("~/C1WebiPhoneVisualStyles"), UrlProperty, Layout(LayoutType.Appearance)]
		public virtual string VisualStylePath
		{
			get { return (string)ViewState["VisualStylePath"] ?? "~/C1WebiPhoneVisualStyles"; }
			set { ViewState["VisualStylePath"] = value; }
		}

		/// <summary>
		/// Gets or sets whether the visual style is taken from the assembly.
		/// </summary>
		[C1Category("Category.Appearance"), C1Description("C1ThemeableControl.UseEmbeddedVisualStyles"), DefaultValue(true), Layout(LayoutType.Appearance)]
		public virtual bool UseEmbeddedVisualStyles
		{
			get { return (bool?)ViewState["UseEmbeddedVisualStyles"] ?? true; }
			set { ViewState["UseEmbeddedVisualStyles"] = value; }
		}

		/// <summary>
		/// Gets or sets whether the control's client scripts are registered.
		/// </summary>
		[C1Category("Category.Behavior"), C1Description("C1ThemeableControl.IncludeScripts"), DefaultValue(true), Layout(LayoutType.Behavior)]
		public virtual bool IncludeScripts
		{
			get { return (bool?)ViewState["IncludeScripts"] ?? true; }
			set { ViewState["IncludeScripts"] = value; }
		}

		/// <summary>
		/// Gets the format of an embedded style sheet's resource name: {0} the control type,
		/// {1} the visual style, {2} the file.
		/// </summary>
		protected virtual string ResourceNameFormat
		{
			get { return "C1.Web.iPhone.{0}.VisualStyles.{1}.{2}"; }
		}

		string IC1ThemeSupport.ResourceNameFormatInternal
		{
			get { return ResourceNameFormat; }
		}

		/// <summary>
		/// Registers the control's own extra style sheets at run time.
		/// </summary>
		public virtual void RegisterRunTimeStyleSheets() { }

		/// <summary>
		/// Renders the control's own extra style sheets at design time.
		/// </summary>
		public virtual void RenderDesignTimeStyleSheets(HtmlTextWriter writer) { }

		/// <summary>
		/// Called when the visual style changes.
		/// </summary>
		public virtual void OnVisualStyleChanged()
		{
			ChildControlsCreated = false;
		}

		#endregion

		#region ** script control

		/// <summary>
		/// Gets the descriptors that create the client object.
		/// </summary>
		protected virtual List<ScriptDescriptor> GetScriptDescriptors()
		{
			return new List<ScriptDescriptor>();
		}

		/// <summary>
		/// Gets the client scripts; the framework script comes first.
		/// </summary>
		protected virtual List<ScriptReference> GetScriptReferences()
		{
			return IncludeScripts ? FrameworkStringConstants.GetPSReferences() : new List<ScriptReference>();
		}

		/// <summary>
		/// Gets the markup and images that the client caches for the control.
		/// </summary>
		protected virtual void GetClientCacheVars(out List<string> imagesToCache, out string htmlToCache, out string hashKey)
		{
			imagesToCache = null;
			htmlToCache = null;
			hashKey = null;
		}

		IEnumerable<ScriptDescriptor> IScriptControl.GetScriptDescriptors()
		{
			return ControlBaseHelper.AddCacheVars(this, GetScriptDescriptors(), GetClientCacheVars);
		}

		IEnumerable<ScriptReference> IScriptControl.GetScriptReferences()
		{
			return IncludeScripts ? GetScriptReferences() : new List<ScriptReference>();
		}

		/// <summary>
		/// Registers the evaluation alert of an unlicensed control.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (!IsDesignMode && Page != null)
			{
				ClientScriptHelper.RegisterClientEvalAlert(LicenseVerified, Page, this);
			}
		}

		#endregion

		#region ** client data, post back

		/// <summary>
		/// Applies one property of the posted client state.
		/// </summary>
		protected virtual void LoadPropertyFromClientData(string propertyName, object value) { }

		/// <summary>
		/// Takes note of one posted client event; returns whether the control handles it.
		/// </summary>
		protected virtual bool LoadEventFromClientData(string eventName)
		{
			return false;
		}

		/// <summary>
		/// Raises the events noted by LoadEventFromClientData.
		/// </summary>
		protected virtual void RaiseLoadedEvents() { }

		internal void LoadPropertiesFromClientDataInternal(Hashtable data)
		{
			ControlBaseHelper.LoadClientData(data, LoadPropertyFromClientData, LoadEventFromClientData);
		}

		/// <summary>
		/// Loads the client state posted in the control's hidden field.
		/// </summary>
		public virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			LoadPropertiesFromClientDataInternal(JsonSerializationHelper.GetJsonData(postCollection));
			return true;
		}

		/// <summary>
		/// Raises the events that the posted client state carried.
		/// </summary>
		public virtual void RaisePostDataChangedEvent()
		{
			RaiseLoadedEvents();
		}

		/// <summary>
		/// Raises the event named by a post back's argument.
		/// </summary>
		public virtual void RaisePostBackEvent(string eventArgument)
		{
			if (!string.IsNullOrEmpty(eventArgument) && LoadEventFromClientData(eventArgument))
			{
				RaiseLoadedEvents();
			}
		}

		/// <summary>
		/// Gets the text of a posted value (the first element of an array).
		/// </summary>
		public static string TextFromArray(object value)
		{
			value = ControlBaseHelper.First(value);
			return value == null ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gets the integer of a posted value (the first element of an array).
		/// </summary>
		public static int IntFromArray(object value)
		{
			return Convert.ToInt32(ControlBaseHelper.First(value), System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Gets the boolean of a posted value (the first element of an array).
		/// </summary>
		public static bool ToBoolean(object value)
		{
			return Convert.ToBoolean(ControlBaseHelper.First(value), System.Globalization.CultureInfo.InvariantCulture);
		}

		#endregion
	}

	/// <summary>
	/// The base of the hierarchical data-bound controls, with the same services as
	/// <see cref="C1ThemeableControl"/>.
	/// </summary>
	[ParseChildren(true), PersistChildren(false)]
	public abstract class C1ThemeableHierarchicalDataBoundControl : HierarchicalDataBoundControl, IC1ThemeSupport, IScriptControl, IPostBackDataHandler, IPostBackEventHandler
	{
		private C1ThemeHelper _themeHelper;

		protected C1ThemeableHierarchicalDataBoundControl()
		{
			VerifyLicense();
		}

		internal bool LicenseVerified { get; set; }

		internal virtual void VerifyLicense()
		{
			LicenseVerified = ControlBaseHelper.VerifyLicense(this);
		}

		protected internal bool IsDesignMode
		{
			get { return DesignMode || HttpContext.Current == null; }
		}

		protected C1ThemeHelper ThemeHelper
		{
			get { return _themeHelper ?? (_themeHelper = new C1ThemeHelper(this)); }
		}

		protected ScriptManager CurrentScriptManager
		{
			get { return ControlBaseHelper.GetScriptManager(this); }
		}

		protected bool OnPropertyChanged(string propertyName)
		{
			return ControlBaseHelper.OnPropertyChanged(this, propertyName, IsTrackingViewState);
		}

		[Browsable(false)]
		public virtual string[] EmbeddedVisualStyles
		{
			get { return new string[] { "IPhone" }; }
		}

		[C1Category("Category.Appearance"), C1Description("C1ThemeableControl.VisualStyle"), Layout(LayoutType.Appearance)]
		[TypeConverter(typeof(StringConverter)), Editor("C1.Web.iPhone.Design.UITypeEditors.C1VisualStyleUITypeEditor", typeof(System.Drawing.Design.UITypeEditor))]
		public virtual string VisualStyle
		{
			get { return (string)ViewState["VisualStyle"] ?? EmbeddedVisualStyles[0]; }
			set { ViewState["VisualStyle"] = value; OnVisualStyleChanged(); }
		}

		[C1Category("Category.Appearance"), C1Description("C1ThemeableControl.VisualStylePath"), DefaultValue("~/C1WebiPhoneVisualStyles"), UrlProperty, Layout(LayoutType.Appearance)]
		public virtual string VisualStylePath
		{
			get { return (string)ViewState["VisualStylePath"] ?? "~/C1WebiPhoneVisualStyles"; }
			set { ViewState["VisualStylePath"] = value; }
		}

		[C1Category("Category.Appearance"), C1Description("C1ThemeableControl.UseEmbeddedVisualStyles"), DefaultValue(true), Layout(LayoutType.Appearance)]
		public virtual bool UseEmbeddedVisualStyles
		{
			get { return (bool?)ViewState["UseEmbeddedVisualStyles"] ?? true; }
			set { ViewState["UseEmbeddedVisualStyles"] = value; }
		}

		[C1Category("Category.Behavior"), C1Description("C1ThemeableControl.IncludeScripts"), DefaultValue(true), Layout(LayoutType.Behavior)]
		public virtual bool IncludeScripts
		{
			get { return (bool?)ViewState["IncludeScripts"] ?? true; }
			set { ViewState["IncludeScripts"] = value; }
		}

		protected virtual string ResourceNameFormat
		{
			get { return "C1.Web.iPhone.{0}.VisualStyles.{1}.{2}"; }
		}

		string IC1ThemeSupport.ResourceNameFormatInternal
		{
			get { return ResourceNameFormat; }
		}

		public virtual void RegisterRunTimeStyleSheets() { }

		public virtual void RenderDesignTimeStyleSheets(HtmlTextWriter writer) { }

		public virtual void OnVisualStyleChanged()
		{
			ChildControlsCreated = false;
		}

		protected virtual List<ScriptDescriptor> GetScriptDescriptors()
		{
			return new List<ScriptDescriptor>();
		}

		protected virtual List<ScriptReference> GetScriptReferences()
		{
			return IncludeScripts ? FrameworkStringConstants.GetPSReferences() : new List<ScriptReference>();
		}

		protected virtual void GetClientCacheVars(out List<string> imagesToCache, out string htmlToCache, out string hashKey)
		{
			imagesToCache = null;
			htmlToCache = null;
			hashKey = null;
		}

		IEnumerable<ScriptDescriptor> IScriptControl.GetScriptDescriptors()
		{
			return ControlBaseHelper.AddCacheVars(this, GetScriptDescriptors(), GetClientCacheVars);
		}

		IEnumerable<ScriptReference> IScriptControl.GetScriptReferences()
		{
			return IncludeScripts ? GetScriptReferences() : new List<ScriptReference>();
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (!IsDesignMode && Page != null)
			{
				ClientScriptHelper.RegisterClientEvalAlert(LicenseVerified, Page, this);
			}
		}

		protected virtual void LoadPropertyFromClientData(string propertyName, object value) { }

		protected virtual bool LoadEventFromClientData(string eventName)
		{
			return false;
		}

		protected virtual void RaiseLoadedEvents() { }

		internal void LoadPropertiesFromClientDataInternal(Hashtable data)
		{
			ControlBaseHelper.LoadClientData(data, LoadPropertyFromClientData, LoadEventFromClientData);
		}

		public virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			LoadPropertiesFromClientDataInternal(new JsonSerializableHelper(this).GetJsonData(postCollection));
			return true;
		}

		public virtual void RaisePostDataChangedEvent()
		{
			RaiseLoadedEvents();
		}

		public virtual void RaisePostBackEvent(string eventArgument)
		{
			if (!string.IsNullOrEmpty(eventArgument) && LoadEventFromClientData(eventArgument))
			{
				RaiseLoadedEvents();
			}
		}
	}

	/// <summary>
	/// What the two control bases share.
	/// </summary>
	internal static class ControlBaseHelper
	{
		/// <summary>
		/// The key of the posted client state that lists the client events.
		/// </summary>
		internal const string EventsKey = "__events";

		internal delegate void CacheVarsGetter(out List<string> imagesToCache, out string htmlToCache, out string hashKey);

		internal static bool VerifyLicense(Control control)
		{
			License license;
			bool valid = LicenseManager.IsValid(control.GetType(), control, out license);
			if (license != null)
			{
				license.Dispose();
			}
			return valid;
		}

		internal static ScriptManager GetScriptManager(Control control)
		{
			ScriptManager sm = control.Page == null ? null : ScriptManager.GetCurrent(control.Page);
			if (sm == null)
			{
				throw new InvalidOperationException("The control '" + control.ID + "' of type " + control.GetType().Name + " needs a ScriptManager on the page.");
			}
			return sm;
		}

		internal static bool OnPropertyChanged(Control control, string propertyName, bool tracking)
		{
			ISite site = control.Site;
			if (site != null && site.DesignMode)
			{
				IComponentChangeService changes = (IComponentChangeService)site.GetService(typeof(IComponentChangeService));
				if (changes != null)
				{
					changes.OnComponentChanged(control, TypeDescriptor.GetProperties(control)[propertyName], null, null);
				}
				return false;
			}
			return tracking;
		}

		// The client caches the control's markup and images; the descriptor of the client object
		// carries them.
		internal static IEnumerable<ScriptDescriptor> AddCacheVars(Control control, List<ScriptDescriptor> descriptors, CacheVarsGetter getter)
		{
			List<string> images;
			string html, key;
			getter(out images, out html, out key);
			if (key != null && descriptors.Count > 0 && descriptors[0] is ScriptComponentDescriptor)
			{
				ScriptComponentDescriptor d = (ScriptComponentDescriptor)descriptors[0];
				d.AddProperty("cacheKey", key);
				d.AddProperty("cacheHtml", html);
				if (images != null)
				{
					d.AddProperty("cacheImages", images.ToArray());
				}
			}
			return descriptors;
		}

		internal static void LoadClientData(Hashtable data, Action<string, object> loadProperty, Func<string, bool> loadEvent)
		{
			if (data == null)
			{
				return;
			}
			foreach (DictionaryEntry entry in data)
			{
				string name = (string)entry.Key;
				if (name == EventsKey)
				{
					IEnumerable events = entry.Value as IEnumerable;
					if (events != null && !(entry.Value is string))
					{
						foreach (object ev in events)
						{
							loadEvent(Convert.ToString(ev));
						}
					}
				}
				else
				{
					loadProperty(name, entry.Value);
				}
			}
		}

		internal static object First(object value)
		{
			IList list = value as IList;
			return list != null ? (list.Count > 0 ? list[0] : null) : value;
		}
	}
}

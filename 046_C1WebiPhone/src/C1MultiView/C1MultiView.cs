using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using C1.Web.iPhone.Design;
using System.Web.UI.Design;
using System.ComponentModel;

namespace C1.Web.iPhone.C1MultiView
{
	[LicenseProvider(typeof(ProductLicenseProvider))]
	[ParseChildren(true)]
	[Designer(typeof(C1MultiViewDesigner))]
	[ToolboxData("<{0}:C1MultiView runat=server></{0}:C1MultiView>")]
	[ToolboxBitmap(typeof(C1MultiView), "C1MultiView.png")]
	public class C1MultiView : C1ThemeableControl, INamingContainer, IPostBackDataHandler, IPostBackEventHandler, IC1Serializable, IWebApplicationMasterControl
	{
		#region Constructors and Destructor

		/// <summary>
		/// The JSON helper is given this control as both owner and source of the [Json] members
		/// sent to the client.
		/// </summary>
		public C1MultiView()
			: base(HtmlTextWriterTag.Div)
		{
			// The helper is created here because Render uses it to write the JSON data field.
			_json = new JsonSerializableHelper(this, this);
		}
		#endregion

		#region Properties and fields

		private JsonSerializableHelper _json;

		private int _requestSelectedIndex = -1;

		/// <summary>
		/// Gets the identifier for this control.
		/// </summary>
		/// <returns>The identifier for this control.</returns>
		[Json(true)]
		public override string UniqueID
		{
			get
			{
				return base.UniqueID;
			}
		}

		/// <summary>
		/// When set, this control replaces the naming container used for child IDs.
		/// </summary>
		internal System.Web.UI.Control NewParent = null;

		/// <summary>
		/// Overrides the System.Web.UI.Control.NamingContainer property to create
		/// a new naming container. For internal use.
		/// </summary>
		/// <returns>The System.Web.UI.Control object that contains this control. For
		/// internal use</returns>
		public override System.Web.UI.Control NamingContainer
		{
			get
			{
				if (NewParent != null)
					return NewParent;
				else
					return base.NamingContainer;
			}
		}

		private string _parentId = String.Empty;
		/// <summary>
		/// Specifies the identifier of the control's parent.
		/// </summary>
		[Json(true, true, "")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ParentId
		{
			get { return _parentId; }
			set { _parentId = value; }
		}

		/// <summary>
		/// Gets or sets the value indicating whether the page indicator is visible.
		/// </summary>
		[Json(true, true, true)]
		[LayoutAttribute(LayoutType.Appearance)]
		[DefaultValue(true)]
		[C1Description("C1MultiView.IsPageIndicatorVisible")]
		[C1Category("Category.Appearance")]
		public bool IsPageIndicatorVisible
		{
			get
			{
				if (ViewState["IsPageIndicatorVisible"] == null)
				{
					return true;
				}
				return (bool)ViewState["IsPageIndicatorVisible"];
			}
			set
			{
				if (this.IsPageIndicatorVisible != value)
				{
					ViewState["IsPageIndicatorVisible"] = value;
					OnPropertyChanged("IsPageIndicatorVisible");
				}
			}
		}

		/// <summary>
		/// Gets the collection of views in the multi view control.
		/// </summary>
		/// <remarks>
		/// Example:
		/// <code>
		/// ((<see cref="C1View"/>)this.C1MultiView1.Views[0]).Content[0].Text = "Test";
		/// </code>
		/// </remarks>
		[Json(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[C1Description("C1MultiView.Views")]
		[LayoutAttribute(LayoutType.Appearance)]
		[C1Category("Category.Appearance")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1ViewCollection Views
		{
			get
			{
				// CreateControlCollection returns a C1ViewCollection, which makes this cast valid.
				return (C1ViewCollection)this.Controls;
			}
		}

		internal void SetSelectedIndex(int index)
		{
			if ((index >= 0) && (index < Views.Count))
			{
				this.SelectedIndex = index;
			}
		}

		internal int SaveSelectedIndex()
		{
			if (ViewState["SelectedIndex"] == null)
				return 0;
			int selectedIndex = (int)ViewState["SelectedIndex"];
			// A stored index past the end, e.g. 3 after views shrink to 3, is cleared and read as
			// 0, so the getter never returns an index at or beyond Views.Count unless the
			// collection is empty.
			if (selectedIndex >= Views.Count)
			{
				ViewState["SelectedIndex"] = null;
				selectedIndex = 0;
			}

			return selectedIndex;
		}


		/// <summary>
		/// Gets or sets the selected view index.
		/// </summary>
		[Json(true, true, 0)]
		[DefaultValue(0)]
		[LayoutAttribute(LayoutType.Behavior)]
		[C1Category("Category.Behavior")]
		[C1Description("C1MultiView.SelectedIndex")]
		public int SelectedIndex
		{
			get
			{
				return SaveSelectedIndex();
			}
			set
			{
				// The comparison uses the clamped getter value, so assigning the value the getter
				// already reports raises no events.
				if (value != this.SelectedIndex)
				{
					CancelEventArgs e = new CancelEventArgs();
					// Handlers of BeforeSelectedIndexChange can veto the change; when they cancel,
					// ViewState keeps the old index and neither SelectedIndexChanged nor the
					// property-changed notification is raised.
					OnBeforeSelectedIndexChange(e);
					if (e.Cancel)
					{
						return;
					}
					// No range check happens here, so -1 from SelectView(string) with an unknown
					// ID is stored; SelectedPageView then returns null for it.
					ViewState["SelectedIndex"] = value;
					OnSelectedIndexChanged(EventArgs.Empty);
					OnPropertyChanged("SelectedIndex");
				}
			}
		}

		/// <summary>
		/// Gets the currently selected view.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public C1View SelectedPageView
		{
			get
			{
				// A stored out-of-range value such as -1 makes this return null.
				if (this.SelectedIndex < 0 || this.SelectedIndex >= this.Views.Count)
				{
					return null;
				}
				return (C1View)this.Views[this.SelectedIndex];
			}
		}

		/// <summary>
		/// Gets or sets whether the height of the multi view control will depend on the height of the content. 
		/// If set to true then the Height property will be ignored. 
		/// Note, if AutoHeight property is false and Height property is not specified then the resulting multi view height is equal to 
		/// device(window client area) height.
		/// </summary>
		[Json(true, true, false)]
		[DefaultValue(false)]
		[LayoutAttribute(LayoutType.Behavior)]
		[C1Category("Category.Behavior")]
		[C1Description("C1MultiView.AutoHeight", "Determines whether the height of the multi view control will depend on the height of the content. If set to true then the Height property will be ignored. Note, if AutoHeight property is false and Height property is not specified then the resulting multi view height is equal to device(window client area) height.")]
		public bool AutoHeight
		{
			get
			{
				if (this.ViewState["AutoHeight"] == null)
				{
					return false;
				}
				return (bool)this.ViewState["AutoHeight"];
			}
			set
			{
				if (this.AutoHeight != value)
				{
					ViewState["AutoHeight"] = value;
					OnPropertyChanged("AutoHeight");
				}
			}
		}

		/// <summary>
		/// Gets or sets the value indicating whether to automatically generate a postback event when the control is clicked.
		/// </summary>
		[Json(true, true, false)]
		[DefaultValue(false)]
		[LayoutAttribute(LayoutType.Behavior)]
		[C1Category("Category.Behavior")]
		[C1Description("C1MultiView.AutoPostBack")]
		public bool AutoPostBack
		{
			get
			{
				if (this.ViewState["AutoPostBack"] == null)
				{
					return false;
				}
				return (bool)this.ViewState["AutoPostBack"];
			}
			set
			{
				if (this.AutoPostBack != value)
				{
					ViewState["AutoPostBack"] = value;
					OnPropertyChanged("AutoPostBack");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether validation is performed when the click
		/// event is raised.
		/// </summary>
		[Json(true, true, false)]
		[DefaultValue(false)]
		[LayoutAttribute(LayoutType.Behavior)]
		[C1Category("Category.Behavior")]
		[C1Description("C1MultiView.CausesValidation")]
		public virtual bool CausesValidation
		{
			get
			{
				if (this.ViewState["CausesValidation"] == null)
				{
					return false;
				}
				return ((bool)this.ViewState["CausesValidation"]);
			}
			set
			{
				ViewState["CausesValidation"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the value indicating which group of validation input controls
		/// will be validated.
		/// </summary>
		[Json(true, true, "")]
		[DefaultValue("")]
		[Bindable(true)]
		[LayoutAttribute(LayoutType.Behavior)]
		[C1Category("Category.Behavior")]
		[C1Description("C1MultiView.ValidationGroup")]
		public string ValidationGroup
		{
			get
			{
				string s = (string)ViewState["ValidationGroup"];
				if (s == null)
					return string.Empty;
				else
					return s;
			}
			set { ViewState["ValidationGroup"] = value; }
		}

		/// <summary>
		/// Gets a value indicating whether a server control is enabled.
		/// </summary>
		[Json(true, true, true)]
		[DefaultValue(true)]
		[LayoutAttribute(LayoutType.Appearance)]
		[C1Category("Category.Appearance")]
		public override bool Enabled
		{
			get
			{
				return base.Enabled;
			}
			set
			{
				base.Enabled = value;
			}
		}

		#endregion

		#region Methods
		/// <summary>
		/// Makes the view, which comes first, active.
		/// </summary>
		public void MoveFirst()
		{
			// With no views this does nothing, so index 0 is never stored for an empty control.
			if (Views.Count > 0 && this.SelectedIndex != 0)
			{
				this.SelectedIndex = 0;
			}
		}
		/// <summary>
		/// Makes the previous view active.
		/// </summary>
		public void MovePrevious()
		{
			if (this.SelectedIndex > 0)
			{
				this.SelectedIndex--;
			}
		}
		/// <summary>
		/// Makes the next view active.
		/// </summary>
		public void MoveNext()
		{
			// With no views Count - 1 is -1, so the index does not move.
			if (this.SelectedIndex < Views.Count - 1)
			{
				this.SelectedIndex++;
			}
		}
		/// <summary>
		/// Makes the view, which comes last, active.
		/// </summary>
		public void MoveLast()
		{
			// Views.Count - 1 is the last valid index.
			if (Views.Count > 0 && this.SelectedIndex != Views.Count - 1)
			{
				this.SelectedIndex = Views.Count - 1;
			}
		}
		
		/// <summary>
		/// Returns the view index equal to the specified <paramref name="pageViewID" />.
		/// </summary>
		/// <param name="pageViewID">The target view ID.</param>
		/// <returns>Returns the view index. 
		/// Returns -1, if the view with the specified ID is not found.</returns>
		public int FindPageView(string pageViewID)
		{
			for (int i = 0; i < Views.Count; i++)
			{
				if (((C1View)Views[i]).ID == pageViewID)
				{
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// Selects view with the specified index.
		/// </summary>
		/// <param name="index">The target view index.</param>
		public void SelectView(int index)
		{
            if ((index >= 0) && (index < Views.Count))
            {
                this.SelectedIndex = index;
            }
		}
		/// <summary>
		/// Selects view with the specified ID.
		/// </summary>
		/// <param name="pageViewID">The target view ID.</param>
		public void SelectView(string pageViewID)
		{
			// FindPageView returns -1 for an unknown ID and that value is assigned as it is,
			// unlike SelectView(int), which ignores out-of-range indexes.
			int index = FindPageView(pageViewID);
			SelectedIndex = index;
		}
		/// <summary>
		/// Removes the view with the specified index.
		/// </summary>
		/// <param name="index">The view index.</param>
		public void RemoveView(int index)
		{
			int selectedIndex = SelectedIndex;
			Views.RemoveAt(index);
			// Removing a view before the selected one shifts the rest down one place, so the index
			// is decremented to keep the same view selected. Example: selected 3, remove 1, new
			// index 2.
			if (index < selectedIndex)
			{
				SelectedIndex = Math.Max(0, selectedIndex - 1);
			}
		}
		protected override ControlCollection CreateControlCollection()
		{
			return new C1ViewCollection(this);
		}

		internal bool VisualStyleEnabled
		{
			get
			{
				if (ViewState["VisualStyleEnabled"] == null)
				{
					return true;
				}
				return (bool)ViewState["VisualStyleEnabled"];
			}
			set
			{
				ViewState["VisualStyleEnabled"] = value;
			}
		}

		internal void InternalOnPreRender(EventArgs e)
		{
			this.OnPreRender(e);
		}
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (IsDesignMode)
				return;

			if (VisualStyleEnabled)
			{
				ThemeHelper.RegisterRunTimeVisualStyle();
			}

			CurrentScriptManager.RegisterScriptControl<C1MultiView>(this);

			if (Page != null)
			{
				// Registering for postback data and raise-event calls lets the page route posted
				// values and events to this control on the next request.
				Page.RegisterRequiresRaiseEvent(this);
				Page.RegisterRequiresPostBack(this);
			}

			Common.RenderSpecialIPhoneMetas(this, Page);

			// The request parameter is named after ID, e.g. "MultiView1_SelectedPageIndex",
			// matching the indicator links rendered when JavaScript is disabled.
			string varName = ID + "_SelectedPageIndex";
			string queryString = Page.Request.Params[varName];
			if (!String.IsNullOrEmpty(queryString))
			{
				// int.Parse throws on a non-numeric value, and any parsed number is passed to
				// SelectedIndex without a range check.
				int value = int.Parse(queryString);
				SelectedIndex = value;
			}
		}

		protected virtual string GetControlCssClass()
		{
			string cssClass = "C1MultiView C1MultiPage";

			// A visual style is added as a suffix to the second class. Example: a style named "X"
			// gives "C1MultiView C1MultiPage_X".
			if (this.VisualStyle != "")
				cssClass += "_" + this.VisualStyle;

			cssClass += " " + this.CssClass;
			cssClass = cssClass.Trim();

			return cssClass;
		}

		public override Unit Width
		{
			get
			{
				return base.Width;
			}
			set
			{
				// Percentage sizes are rejected because the layout works in pixels, e.g. strip
				// width = view width times view count.
				if (!value.IsEmpty && value.Type == UnitType.Percentage)
				{
					throw new HttpException(C1Localizer.GetString("C1MultiView.Exception.PercentageValueIsNotAllowed"));
				}
				base.Width = value;
			}
		}
		public override Unit Height
		{
			get
			{
				return base.Height;
			}
			set
			{
				if (!value.IsEmpty && value.Type == UnitType.Percentage)
				{
					throw new HttpException(C1Localizer.GetString("C1MultiView.Exception.PercentageValueIsNotAllowed"));
				}
				base.Height = value;
			}
		}

		#region THIS
		[Json(true)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ViewWidth
		{
			get
			{
				// 320 pixels is used when no pixel width is found in Width or Style.
				return Common.FindPixelWidthValue(Width, Style, 320);
			}
		}

		[Json(true, true, false)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsCustomViewWidth
		{
			get
			{
				// Passing 0 as the fallback shows whether a pixel width was actually given.
				return (Common.FindPixelWidthValue(Width, Style, 0) != 0);
			}
		}
		[Json(true)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ViewHeight
		{
			get
			{
				// 416 pixels is used when no pixel height is found in Height or Style.
				return Common.FindPixelHeightValue(Height, Style, 416);
			}
		}
		[Json(true, true, false)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsCustomViewHeight
		{
			get
			{
				// When AutoHeight is on, any given height is ignored.
				return ((!this.AutoHeight) && (Common.FindPixelHeightValue(Height, Style, 0) != 0));
			}
		}
		#endregion

		protected override void AddAttributesToRender(HtmlTextWriter htmlTextWriter)
		{
			// An ID is made sure of before attributes are written, so the element always has an id
			// for the client script and the JSON field.
			EnsureID();
			base.AddAttributesToRender(htmlTextWriter);
		}

		private void CheckControlTreeEnabled()
		{
			if (!DesignMode)
			{
				Control c = this.Parent;
				while (c != null)
				{

					// Any disabled WebControl ancestor disables this control, so it renders
					// disabled even when its own Enabled was true.
					if (((c is WebControl) && !((WebControl)c).Enabled))
					{
						this.Enabled = false;
						break;
					}

					c = c.Parent;
				}
			}
		}

		protected override void Render(HtmlTextWriter htmlTextWriter)
		{
			HtmlTextWriterWrapper writer = new HtmlTextWriterWrapper(htmlTextWriter);

			// With a NewParent set, the master script is left for the new parent to write.
			if (NewParent == null)
				ClientScriptHelper.WriteVersionComment(writer.writer, IsDesignMode);

			CheckControlTreeEnabled();
			// CssClass is swapped for the composed class while rendering and restored afterwards,
			// so the composed value is not saved into state or doubled on the next render.
			string htmlClass = CssClass;

			CssClass = GetControlCssClass();
			this.AddAttributesToRender(writer.writer);

			#region BlackBerry
			if (Common.IsBlackBerryMode)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
				if (IsCustomViewHeight)
				{
					writer.AddStyleAttribute(HtmlTextWriterStyle.Height, ViewHeight.ToString() + "px");
				}
			}
			#endregion
			writer.RenderBeginTag(HtmlTextWriterTag.Div);

			if (IsCustomViewWidth)
			{
				writer.AddStyleAttribute(HtmlTextWriterStyle.Width, Unit.Pixel(ViewWidth).ToString());
				writer.AddStyleAttribute(HtmlTextWriterStyle.Overflow, "hidden");
			}

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1PageContainer");

			if (IsCustomViewHeight)
			{
				// The page container is 12 pixels shorter than the control. Example: a 416 px view
				// height gives a 404 px container.
				Unit height = Unit.Pixel(ViewHeight - 12);
				writer.AddStyleAttribute(HtmlTextWriterStyle.Height, height.ToString());
			}

			writer.RenderBeginTag(HtmlTextWriterTag.Div);

			if (Common.IsJavascriptDisabled)
			{
				if (IsCustomViewHeight)
				{
					Unit height = Unit.Pixel(ViewHeight - 12);
					writer.AddStyleAttribute(HtmlTextWriterStyle.Height, height.ToString());
				}
			}

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Pages");

			if (!Common.IsJavascriptDisabled)
			{
				// When scripts run, all views sit side by side in one strip. Example: 3 views at
				// 320 px give a 960 px wide strip.
				writer.AddStyleAttribute(HtmlTextWriterStyle.Width, string.Concat((ViewWidth * this.Views.Count).ToString(), "px"));
			}
			writer.RenderBeginTag(HtmlTextWriterTag.Div);

			// If design mode or js is disabled, we render just one view.
			bool renderSingleView = false;
			// Without scripts or in the designer nothing can slide between views, so only the
			// selected view is written.
			if (Common.IsJavascriptDisabled || this.DesignMode)
			{
				renderSingleView = true;
			}

			if (renderSingleView)
			{
				int visibleIndex = this.SelectedIndex;
				if ((visibleIndex >= 0) && (visibleIndex < Views.Count))
				{
					C1View view = (C1View)Views[visibleIndex];
					if (IsCustomViewWidth)
					{
						view.Width = Unit.Pixel(ViewWidth);
					}
					if (Common.IsJavascriptDisabled)
					{
						if (IsCustomViewHeight)
						{
							Unit height = Unit.Pixel(ViewHeight - 12);
							view.Height = height;
						}
					}
					view.RenderControl(writer.writer);
				}
			}
			else
			{
				// Render all views.
				foreach (C1View view in this.Controls)
				{
					if (IsCustomViewWidth)
					{
						view.Width = Unit.Pixel(ViewWidth);
					}
					view.RenderControl(writer.writer);
				}
			}
			writer.RenderEndTag();
			writer.RenderEndTag();	// pages container


			// view indicatior
			RenderPageIndicator(writer.writer);

			if (this.VisualStyleEnabled)
			{
				ThemeHelper.RenderDesignTimeVisualStyle(writer.writer);
			}

			writer.RenderEndTag(); // container

			this.CssClass = htmlClass;

			if (!IsDesignMode)
			{
				// The JSON state and script descriptors are written only at run time, after the
				// markup.
				_json.RenderJsonDataField(writer.writer);
				CurrentScriptManager.RegisterScriptDescriptors(this);
			}
		}

		private void RenderPageIndicator(HtmlTextWriter htmlTextWriter)
		{
			HtmlTextWriterWrapper writerw = new HtmlTextWriterWrapper(htmlTextWriter);

			int selectedIndex = SelectedIndex;

			if (!IsPageIndicatorVisible)
			{
				writerw.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
			}
			writerw.AddAttribute(HtmlTextWriterAttribute.Class, "C1ViewIndicators");
			// Each indicator dot takes 10 pixels. Example: 4 views give a 40 px wide indicator
			// bar.
			writerw.AddStyleAttribute(HtmlTextWriterStyle.Width, string.Concat((Views.Count * 10).ToString(), "px"));
			writerw.RenderBeginTag(HtmlTextWriterTag.Div);
			for (int i = 0; i < Views.Count; i++)
			{
				C1View view = (C1View)Views[i];
				string cssClass = "C1Inactive";
				if (i == selectedIndex)
				{
					cssClass = "C1Active";
				}

				// With fewer than two views, or for a view whose DisplayVisible is false, the dot
				// is hidden.
				if ((Views.Count < 2) || !view.DisplayVisible)
				{
					writerw.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
				}

				writerw.AddAttribute(HtmlTextWriterAttribute.Class, cssClass);

				if (Common.IsJavascriptDisabled)
				{
					// Without JavaScript each dot is a link carrying the view's Index in the query
					// string, which OnPreRender reads back on the next request.
					writerw.AddAttribute(HtmlTextWriterAttribute.Href, string.Concat("?", this.ID, "_SelectedPageIndex=", view.Index));
					writerw.RenderBeginTag(HtmlTextWriterTag.A);
				}
				else
				{
					writerw.RenderBeginTag(HtmlTextWriterTag.Div);
				}
				writerw.RenderEndTag(); // div
			}

			writerw.RenderEndTag();
		}

		#region state
		/// <summary>
		/// The UniqueIDs of the current views are saved next to the base state so LoadViewState can
		/// drop views that did not exist when the state was saved.
		/// </summary>
		protected override object SaveViewState()
		{
			List<string> ids = new List<string>();
			foreach (C1View view in this.Views)
			{
				ids.Add(view.UniqueID);
			}

			return new object[]{
				base.SaveViewState(),
				ids.ToArray()
			};
		}
		protected override void LoadViewState(object savedState)
		{
			object[] arr = (object[])savedState;
			base.LoadViewState(arr[0]);

			// Hashtable.Add throws on a repeated key, so two views with the same UniqueID make
			// loading fail.
			string[] ids = (string[])arr[1];

			Hashtable ht = new Hashtable();
			foreach (string id in ids)
			{
				ht.Add(id, id);
			}

			int i;
			C1View view;
			for (i = 0; i < this.Views.Count; i++)
			{
				view = this.Views[i] as C1View;
				if ((view != null) && !ht.ContainsKey(view.UniqueID))
				{
					// The counter steps back after a removal because the following view moves into
					// slot i.
					this.Views.RemoveAt(i);
					i--;
				}
			}
		}
		#endregion

		#region save/load layout
		/// <summary>
		/// Saves the layout of the C1Multiview into a file (.aspx file).
		/// </summary>
		/// <param name="filename"></param>
		public void SaveLayout(string filename)
		{
			C1MultiViewSerializer s = new C1MultiViewSerializer(this);
			s.SaveLayout(filename);
		}

		/// <summary>
		/// Saves the layout of the C1Multiview into a stream
		/// </summary>
		/// <param name="stream">Stream where the layout of the C1Multiview is saved into.</param>
		public void SaveLayout(System.IO.Stream stream)
		{
			C1MultiViewSerializer s = new C1MultiViewSerializer(this);
			s.SaveLayout(stream);
		}

		/// <summary>
		/// Loads the layout of the C1Multiview from a file (.aspx file).
		/// </summary>
		/// <param name="filename"></param>
		public void LoadLayout(string filename)
		{
			LoadLayout(filename, LayoutType.All);
		}

		/// <summary>
		/// Loads the layout of the C1Multiview from stream.
		/// </summary>
		/// <param name="stream">Stream where the layout of the C1Multiview is found in.</param>
		public void LoadLayout(System.IO.Stream stream)
		{
			LoadLayout(stream, LayoutType.All);
		}

		/// <summary>
		/// Loads the layout of the C1Multiview from a file accoriding with the serialization conditions.
		/// </summary>
		/// <param name="filename">File containing the layout of the C1Multiview</param>
		/// <param name="layoutTypes">Condition for deserialization</param>
		public void LoadLayout(string filename, LayoutType layoutTypes)
		{
			C1MultiViewSerializer s = new C1MultiViewSerializer(this);
			s.LoadLayout(filename, layoutTypes);
		}

		/// <summary>
		/// Loads the layout of the C1Multiview from stream accoriding with the serialization conditions.
		/// </summary>
		/// <param name="stream">Stream where the layout of the C1Multiview is found in.</param>
		/// <param name="layoutTypes">Condition for deserialization</param>
		public void LoadLayout(System.IO.Stream stream, LayoutType layoutTypes)
		{
			C1MultiViewSerializer s = new C1MultiViewSerializer(this);
			s.LoadLayout(stream, layoutTypes);
		}
		#endregion

		#region Infrastructure

		/// <summary>
		/// Provides a way for inheriting controls to override and add more behaviors declared 
		/// in IScriptControl.
		/// </summary>
		/// <returns></returns>
		protected override List<ScriptDescriptor> GetScriptDescriptors()
		{
			List<ScriptDescriptor> desc = base.GetScriptDescriptors();

			// Pass any serializable values to the client side.
			ScriptControlDescriptor descriptor = new ScriptControlDescriptor("C1.Web.iPhone.C1MultiView.C1MultiView", this.ClientID);
			desc.Add(descriptor);

			return desc;
		}

		protected override List<ScriptReference> GetScriptReferences()
		{
			List<ScriptReference> refs = base.GetScriptReferences();
			refs.AddRange(GetControlScriptReferences());
			return refs;
		}

		/// <summary>
		/// Controls invokes this function to ask C1MultiView to add all necessary references.
		/// </summary>
		/// <returns></returns>
		public static List<ScriptReference> GetControlScriptReferences()
		{
			List<ScriptReference> refs = new List<ScriptReference>();
			refs.AddRange(FrameworkStringConstants.GetPSReferences());
			string path = "C1.Web.iPhone.C1MultiView.Resources.C1MultiViewClient.js";
			// The script is loaded as an embedded resource from the named assembly.
			ScriptReference reference = new ScriptReference(path, "C1.Web.iPhone.4");
			refs.Add(reference);
			return refs;
		}

		/// <summary>
		/// Override LoadEventFromClientData to handle unique event named "SelectedIndexChanged:{index}".
		/// </summary>
		/// <param name="eventName"></param>
		/// <returns></returns>
		protected override bool LoadEventFromClientData(string eventName)
		{
			bool handled = false;

			if (eventName.StartsWith("SelectedIndexChanged:"))
			{
				// The text after the "SelectedIndexChanged:" prefix must be an integer, or
				// int.Parse throws. Example: "SelectedIndexChanged:2" stores 2.
				_requestSelectedIndex = int.Parse(eventName.Substring("SelectedIndexChanged:".Length));
				handled = true;
			}
			return handled;
		}


		/// <summary>
		/// We are not changing ViewState. Instead, we are changing "SelectedIndex" property to make
		/// it consistant with the C1MultiView.js. That is because the c1multiview.js is used directly
		/// to catch client side events and designer must reflect those change.
		/// </summary>
		protected override void RaiseLoadedEvents()
		{
			// -1 means the client sent no selection event in this request.
			if (_requestSelectedIndex != -1)
			{
				// The index from the client is applied through the property, so the Before and
				// After events still run and a handler can cancel the change.
				this.SelectedIndex = _requestSelectedIndex;
			}
		}


		/// <summary>
		/// PostbackOnSelectedIndexChanged is used to provide server functionality when client 
		/// event is triggered. By default the C1MultiView.js process the pagination action but 
		/// not visually precess. When SelectedIndexChanged is defined, the derived click function
		/// will be rendered and the functionality will be bubbled to the server.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Json(true, true, false)]
		public bool PostbackOnSelectedIndexChanged
		{
			get
			{
				// The flag is sent to the client as JSON, so a server round trip is requested only
				// when some handler is attached to either selection event.
				return ((_selectedIndexChanged != null) || (_beforeSelectedIndexChange != null));
			}
		}


		CancelEventHandler _beforeSelectedIndexChange;
		[C1Description("C1MultiView.BeforeSelectedIndexChange")]
		public event CancelEventHandler BeforeSelectedIndexChange
		{
			add
			{
				CancelEventHandler h;
				// Each handler list is swapped in with compare-and-exchange and retried until no
				// other thread has changed the field between the read and the write.
				do
				{
					h = _beforeSelectedIndexChange;
					CancelEventHandler nh = (CancelEventHandler)Delegate.Combine(h, value);
					if (System.Threading.Interlocked.CompareExchange(
						ref _beforeSelectedIndexChange, nh, h) == h)
						break;
				}
				while (true);
			}
			remove
			{
				CancelEventHandler h;
				do
				{
					h = _beforeSelectedIndexChange;
					CancelEventHandler nh = (CancelEventHandler)Delegate.Remove(h, value);
					if (System.Threading.Interlocked.CompareExchange(
						ref _beforeSelectedIndexChange, nh, h) == h)
						break;
				}
				while (true);
			}
		}

		protected void OnBeforeSelectedIndexChange(CancelEventArgs e)
		{
			if (_beforeSelectedIndexChange != null)
			{
				_beforeSelectedIndexChange(this, e);
			}
		}

		EventHandler _selectedIndexChanged;
		[C1Description("C1MultiView.SelectedIndexChanged")]
		public event EventHandler SelectedIndexChanged
		{
			add
			{
				EventHandler h;
				do
				{
					h = _selectedIndexChanged;
					EventHandler nh = (EventHandler)Delegate.Combine(h, value);
					if (System.Threading.Interlocked.CompareExchange(
						ref _selectedIndexChanged, nh, h) == h)
						break;
				}
				while (true);
			}
			remove
			{
				EventHandler h;
				do
				{
					h = _selectedIndexChanged;
					EventHandler nh = (EventHandler)Delegate.Remove(h, value);
					if (System.Threading.Interlocked.CompareExchange(
						ref _selectedIndexChanged, nh, h) == h)
						break;
				}
				while (true);
			}
		}

		protected void OnSelectedIndexChanged(EventArgs e)
		{
			if (_selectedIndexChanged != null)
			{
				_selectedIndexChanged(this, e);
			}
		}

		internal void InitializeStateFromDataStorage(Hashtable state)
		{
			if (state == null)
			{
				return;
			}

			foreach (string key in state.Keys)
			{
				if (key == "Views")
				{
					if (state["Views"] != null)
					{
						ArrayList views = (ArrayList)state["Views"];
						for (int i = 0; i < views.Count; i++)
						{
							// Stored entries beyond the current number of views are skipped.
							if (i >= Views.Count)
								break;

							if (views[i] != null && Views[i] != null)
							{

								((C1View)Views[i]).InitializeStateFromDataStorage((Hashtable)views[i]);
							}
						}
					}
				}
				else if (key == "VisibleIndex")
				{
					// Values out of range are ignored by SetSelectedIndex.
					this.SetSelectedIndex((int)state[key]);
				}
				else
				{
					try
					{
						// Any other key is taken as the name of a public property and set by
						// reflection, and a failed set is ignored. The != comparison compares
						// object references, so boxed values that are equal still get assigned.
						PropertyInfo pi = this.GetType().GetProperty(key);
						if (pi != null &&
						   pi.CanWrite &&
						   pi.GetValue(this, null) != state[key])
						{
							pi.SetValue(this, state[key], null);
						}
					}
					catch (Exception)
					{
					}
				}
			}

		}
		#endregion

		/// <summary>
		/// Gets the format used to resolve the name of the visual style resource.
		/// </summary>
		protected override string ResourceNameFormat
		{
			get { return "C1.Web.iPhone.{0}.VisualStyles.{1}.{2}"; }
		}


		[DefaultValue("cres:HomeScreenIcon.png")]
		[Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[UrlProperty]
		[LayoutAttribute(LayoutType.Misc)]
		[C1Description("C1ViewPort.HomeScreenImageUrl")]
		[C1Category("Category.WebApplication")]
		public virtual string HomeScreenImageUrl
		{
			get
			{
				return (ViewState["HomeScreenImageUrl"] != null) ? (string)ViewState["HomeScreenImageUrl"] : "cres:HomeScreenIcon.png";
			}
			set
			{
				if (HomeScreenImageUrl != value)
				{
					ViewState["HomeScreenImageUrl"] = value;
					OnPropertyChanged("HomeScreenImageUrl");
				}
			}
		}

		[DefaultValue("cres:StartupImage.png")]
		[Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[UrlProperty]
		[LayoutAttribute(LayoutType.Misc)]
		[C1Description("C1ViewPort.StartupImageUrl")]
		[C1Category("Category.WebApplication")]
		public virtual string StartupImageUrl
		{
			get
			{
				return (ViewState["StartupImageUrl"] != null) ? (string)ViewState["StartupImageUrl"] : "cres:StartupImage.png";
			}
			set
			{
				if (StartupImageUrl != value)
				{
					ViewState["StartupImageUrl"] = value;
					OnPropertyChanged("StartupImageUrl");
				}
			}
		}

		[DefaultValue(false)]
		[LayoutAttribute(LayoutType.Misc)]
		[C1Description("C1ViewPort.FullScreenCapable")]
		[C1Category("Category.WebApplication")]
		public virtual bool FullScreenCapable
		{
			get
			{
				return (ViewState["FullScreenCapable"] != null) ? (bool)ViewState["FullScreenCapable"] : false;
			}
			set
			{
				if (FullScreenCapable != value)
				{
					ViewState["FullScreenCapable"] = value;
					OnPropertyChanged("FullScreenCapable");
				}
			}
		}

		[DefaultValue(StatusBarStyle.Standard)]
		[LayoutAttribute(LayoutType.Misc)]
		[Json(true, true, StatusBarStyle.Standard)]
		[C1Description("C1ViewPort.StatusBarStyle")]
		[C1Category("Category.WebApplication")]
		public StatusBarStyle StatusBarStyle
		{
			get
			{
				return (ViewState["StatusBarStyle"] != null) ? (StatusBarStyle)ViewState["StatusBarStyle"] : StatusBarStyle.Standard;
			}
			set
			{
				if (this.StatusBarStyle != value)
				{
					ViewState["StatusBarStyle"] = value;
					OnPropertyChanged("StatusBarStyle");
				}
			}
		}

		#endregion
	}
}

using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Collections;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using C1.Web.iPhone;
using C1.Web.iPhone.Design;
using System.Reflection;
using System.Collections.Generic;

namespace C1.Web.iPhone.C1MultiView
{
	/// <summary>
	/// The <see cref="C1MultiView"/> control that provides set of <see cref="C1View"/> for mobile applications.
	/// </summary>
	[LicenseProvider(typeof(C1.Web.iPhone.C1LicenseProvider)), ToolboxData("<{0}:C1MultiView runat=server></{0}:C1MultiView>"), ToolboxBitmap(typeof(C1MultiView), "C1MultiView.png"), ParseChildren(true), Designer(typeof(C1MultiViewDesigner))]
	public class C1MultiView : C1ThemeableControl, INamingContainer, IPostBackDataHandler, IPostBackEventHandler, IC1Serializable, IWebApplicationMasterControl
	{
		private JsonSerializableHelper _helper;
		internal System.Web.UI.Control PostbackControl;
		private string _parentId = string.Empty;
		private int postBackSelectedIndex = -1;
		private const string OnSelectedIndexChangedCommand = "SelectedIndexChanged";

		/// <summary>
		/// Initializes a new instance of the <see cref="C1MultiView"/> class.
		/// </summary>
		public C1MultiView()
			: base(HtmlTextWriterTag.Div)
		{
			_helper = new JsonSerializableHelper(this, this);
		}

		/// <summary>
		/// Unique id of control.
		/// </summary>
		[Json(true)]
		public override string UniqueID
		{
			get
			{
				return base.UniqueID;
			}
		}

		/// <summary>
		/// Gets a reference to naming container.
		/// </summary>
		public override System.Web.UI.Control NamingContainer
		{
			get
			{
				// When PostbackControl is set, it stands in as the naming container. This changes
				// how UniqueID and ClientID are composed.
				if (PostbackControl != null)
				{
					return PostbackControl;
				}
				return base.NamingContainer;
			}
		}

		/// <summary>
		/// Gets or sets reference to parent control - <see cref="C1ViewPort"/>.
		/// </summary>
		[Json(true, true, "")]
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ParentId
		{
			get
			{
				return _parentId;
			}
			set
			{
				_parentId = value;
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether paging indicator with dots is visible.
		/// </summary>
		[C1Category("Category.Appearance")]
		[C1Description("C1MultiView.IsPageIndicatorVisible")]
		[DefaultValue(true)]
		[Layout(LayoutType.Appearance)]
		[Json(true, true, true)]
		public bool IsPageIndicatorVisible
		{
			get
			{
				// A missing entry means the default value, true.
				return this.ViewState["IsPageIndicatorVisible"] == null ? true : (bool)this.ViewState["IsPageIndicatorVisible"];
			}
			set
			{
				// Setting the same value writes nothing and raises no change notification.
				if (IsPageIndicatorVisible != value)
				{
					this.ViewState["IsPageIndicatorVisible"] = value;
					OnPropertyChanged("IsPageIndicatorVisible");
				}
			}
		}

		/// <summary>
		/// Contains collection of pages (<see cref="C1View"/>).
		/// </summary>
		[C1Category("Category.Appearance")]
		[C1Description("C1MultiView.Views")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Json(true)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Layout(LayoutType.Appearance), Browsable(false)]
		public C1ViewCollection Views
		{
			get
			{
				return this.Controls as C1ViewCollection;
			}
		}

		/// <summary>
		/// Out-of-range indexes are ignored rather than stored.
		/// </summary>
		internal void NavigateByIndex(int navigateIndex)
		{
			if (navigateIndex >= 0 && navigateIndex < Views.Count)
			{
				SelectedIndex = navigateIndex;
			}
		}

		internal int GetActiveView()
		{
			// A missing entry means the default first page.
			if (this.ViewState["SelectedIndex"] == null)
				return 0;

			int selectedIndex = (int)(this.ViewState["SelectedIndex"]);

			// The stored index can point past the end after views are removed. In that case the
			// entry is cleared and the first page is used. Negative values are returned unchanged.
			if (selectedIndex >= Views.Count)
			{
				this.ViewState["SelectedIndex"] = null;
				selectedIndex = 0;
			}

			return selectedIndex;
		}

		/// <summary>
		/// Gets or sets zero based index of selected page.
		/// </summary>
		[C1Category("Category.Behavior")]
		[C1Description("C1MultiView.SelectedIndex")]
		[DefaultValue(0)]
		[Json(true, true, 0)]
		[Layout(LayoutType.Behavior)]
		public int SelectedIndex
		{
			get
			{
				return GetActiveView();
			}
			set
			{
				// Assigning the current value does nothing and raises no events.
				if (value != SelectedIndex)
				{
					CancelEventArgs e = new CancelEventArgs();
					// Handlers of BeforeSelectedIndexChange still see the old index, and
					// cancelling leaves ViewState untouched. SelectedIndexChanged and the property
					// notification follow only after the new value is stored.
					OnBeforeSelectedIndexChange(e);
					if (e.Cancel)
					{
						return;
					}

					this.ViewState["SelectedIndex"] = value;
					OnSelectedIndexChanged(EventArgs.Empty);
					OnPropertyChanged("SelectedIndex");
				}
			}
		}

		/// <summary>
		/// Gets the <see cref="C1View"/> that is active .
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public C1View SelectedPageView
		{

			get
			{
				if (SelectedIndex >= 0 && SelectedIndex < Views.Count)
				{
					return Views[SelectedIndex] as C1View;
				}
				return null;
			}
		}

		/// <summary>
		/// Automatically adjusts the height of control to fill the content.
		/// </summary>
		[C1Category("Category.Behavior")]
		[C1Description("C1MultiView.AutoHeight", "Determines whether the height of the multi view control will depend on the height of the content. If set to true then the Height property will be ignored. Note, if AutoHeight property is false and Height property is not specified then the resulting multi view height is equal to device(window client area) height.")]
		[DefaultValue(false)]
		[Layout(LayoutType.Behavior)]
		[Json(true, true, false)]
		public bool AutoHeight
		{
			get
			{
				return this.ViewState["AutoHeight"] == null ? false : (bool)this.ViewState["AutoHeight"];
			}
			set
			{
				if (AutoHeight != value)
				{
					this.ViewState["AutoHeight"] = value;
					OnPropertyChanged("AutoHeight");
				}
			}
		}

		/// <summary>
		/// Causes the client side pagination to generate a postback and raise the SelectedIndexChanged server event.
		/// </summary>
		[C1Category("Category.Behavior")]
		[C1Description("C1MultiView.AutoPostBack")]
		[DefaultValue(false)]
		[Layout(LayoutType.Behavior)]
		[Json(true, true, false)]
		public bool AutoPostBack
		{
			get
			{
				return this.ViewState["AutoPostBack"] == null ? false : (bool)this.ViewState["AutoPostBack"];
			}
			set
			{
				if (AutoPostBack != value)
				{
					this.ViewState["AutoPostBack"] = value;
					OnPropertyChanged("AutoPostBack");
				}
			}
		}

		/// <summary>
		/// This property can ignore any defined validation controls within the page when page is postback callback.
		/// </summary>
		[C1Category("Category.Behavior")]
		[C1Description("C1MultiView.CausesValidation")]
		[DefaultValue(false)]
		[Layout(LayoutType.Behavior)]
		[Json(true, true, false)]
		public virtual bool CausesValidation
		{
			get
			{
				return this.ViewState["CausesValidation"] == null ? false : (bool)this.ViewState["CausesValidation"];
			}
			set
			{
				this.ViewState["CausesValidation"] = value;
			}
		}

		/// <summary>
		/// The ValidationGroup property specifies to which ValidationGroup this control belogs to.
		/// </summary>
		[C1Category("Category.Behavior")]
		[C1Description("C1MultiView.ValidationGroup")]
		[DefaultValue("")]
		[Bindable(true)]
		[Layout(LayoutType.Behavior)]
		[Json(true, true, "")]
		public string ValidationGroup
		{
			get
			{
				string s = (string)this.ViewState["ValidationGroup"];
				return s == null ? string.Empty : s;
			}
			set
			{
				this.ViewState["ValidationGroup"] = value;
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether the control is grayed out and disabled.
		/// </summary>
		[C1Category("Category.Appearance")]
		[DefaultValue(true)]
		[Layout(LayoutType.Appearance)]
		[Json(true, true, true)]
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

		/// <summary>
		/// Goes to the first page.
		/// </summary>
		public void MoveFirst()
		{
			// Does nothing when there are no views or the first page is already selected.
			if (Views.Count > 0 && SelectedIndex != 0)
			{
				SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Goes to the previous page.
		/// </summary>
		public void MovePrevious()
		{
			if (SelectedIndex > 0)
			{
				SelectedIndex = SelectedIndex - 1;
			}
		}

		/// <summary>
		/// Goes to the next page.
		/// </summary>
		public void MoveNext()
		{
			// With no views, Count - 1 is -1, so nothing happens.
			if (SelectedIndex < Views.Count - 1)
			{
				SelectedIndex = SelectedIndex + 1;
			}
		}

		/// <summary>
		/// Goes to the last page.
		/// </summary>
		public void MoveLast()
		{
			// Does nothing when there are no views or the last page is already selected.
			if (Views.Count > 0 && SelectedIndex != Views.Count - 1)
			{
				SelectedIndex = Views.Count - 1;
			}
		}

		/// <summary>
		/// Finds the first <see cref="C1View"/> in the collection with the specified ID.
		/// </summary>
		/// <param name="pageViewID">Id of the page to find.</param>
		/// <returns>Index of the page in the collection, or -1 if none are found.</returns>
		public int FindPageView(string pageViewID)
		{
			for (int i = 0; i < this.Views.Count; i++)
			{
				// The first match wins if several views share an ID.
				if (((C1View)Views[i]).ID == pageViewID)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Selects specific view by index.
		/// </summary>
		/// <param name="index">Zero based index of page to be activated.</param>
		public void SelectView(int index)
		{
			if (index >= 0 && index < Views.Count)
			{
				SelectedIndex = index;
			}
		}

		/// <summary>
		/// Selects a view with the specified ID.
		/// </summary>
		/// <param name="pageViewID">ID of the page to be activated.</param>
		public void SelectView(string pageViewID)
		{
			// FindPageView returns -1 when no view has this ID, and that value goes straight to
			// the setter.
			int index = FindPageView(pageViewID);
			SelectedIndex = index;
		}

		/// <summary>
		/// Removes <see cref="C1View"/> from the collection.
		/// </summary>
		/// <param name="index">Zero based index of <see cref="C1View"/>.</param>
		public void RemoveView(int index)
		{
			Views.RemoveAt(index);
			// Removing a view before the selected one shifts the index down so the same view stays
			// selected. For example, with index 3 selected, removing index 1 gives 2. Removing the
			// selected view itself keeps the index, so the following view becomes selected. If
			// there is no following view, GetActiveView falls back to 0.
			if (index < SelectedIndex)
			{
				SelectedIndex = Math.Max(0, SelectedIndex - 1);
			}
		}

		/// <summary>
		/// Creates the new instance of the <see cref="C1ViewCollection"/> class.
		/// </summary>
		/// <returns></returns>
		protected override ControlCollection CreateControlCollection()
		{
			// Views reads Controls as this collection type, so this override is what makes Views
			// non-null.
			return new C1ViewCollection(this);
		}

		internal bool VisualStyleEnabled
		{
			get
			{
				// Style output is on unless it is explicitly turned off. The flag is internal, so
				// only the assembly can change it.
				return this.ViewState["VisualStyleEnabled"] == null ? true : (bool)this.ViewState["VisualStyleEnabled"];
			}
			set
			{
				this.ViewState["VisualStyleEnabled"] = value;
			}
		}

		internal void InternalOnPreRender(EventArgs args)
		{
			OnPreRender(args);
		}

		/// <summary>
		/// Override OnPreRender event of <see cref="System.Web.UI.WebControls.WebControl"/>
		/// Registers the script control and the run-time visual style.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (!IsDesignMode)
			{
				if (VisualStyleEnabled)
				{
					// The run-time style is registered before the script control, during
					// PreRender.
					ThemeHelper.RegisterRunTimeVisualStyle();
				}
				CurrentScriptManager.RegisterScriptControl<C1MultiView>(this);
				if (this.Page != null)
				{
					// Registering for postback makes the page call this control's postback data
					// handling on every postback. That happens even when no form field carries its
					// name.
					this.Page.RegisterRequiresRaiseEvent(this);
					this.Page.RegisterRequiresPostBack(this);
				}
				Common.RegisterHiddenInput(this, this.Page);

				// This key must match the query-string name built in RenderPageIndicator. The
				// value goes through the SelectedIndex setter, so BeforeSelectedIndexChange can
				// still cancel it.
				string pageIdx = this.ID + "_SelectedPageIndex";
				string pageIndex = this.Page.Request.Params[pageIdx];

				if (!string.IsNullOrEmpty(pageIndex))
				{
					int idx = int.Parse(pageIndex);
					this.SelectedIndex = idx;
				}
			}
		}

		/// <summary>
		/// Returns css class attribute value which used for design.
		/// </summary>
		/// <returns></returns>
		protected virtual string GetControlCssClass()
		{
			// For example, VisualStyle "X" with CssClass "my" gives "C1MultiView C1MultiPage_X
			// my". Trim drops the trailing space when CssClass is empty.
			String str = "C1MultiView C1MultiPage";
			if (VisualStyle != "")
			{
				str += "_" + VisualStyle;
			}
			str += " " + this.CssClass;

			str = str.Trim();
			return str;
		}

		/// <summary>
		/// Sets/gets the width of multi view control.
		/// </summary>
		public override Unit Width
		{
			get
			{
				return base.Width;
			}
			set
			{
				// Percentages are refused because ViewWidth, ViewHeight and the strip width are
				// computed in pixels.
				if (!value.IsEmpty && value.Type == UnitType.Percentage)
				{
					throw new HttpException(C1Localizer.GetString("C1MultiView.Exception.PercentageValueIsNotAllowed"));
				}
				base.Width = value;
			}
		}
		/// <summary>
		/// Sets/gets the height of multi view control.
		/// </summary>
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

		/// <summary>
		/// Gets pixel width of the multi view control.
		/// </summary>
		[Json(true)]
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int ViewWidth
		{
			get
			{
				// A default of 320 is used when no pixel width is found. IsCustomViewWidth passes
				// 0 instead, which tells a set width apart from this default.
				return Common.FindPixelWidthValue(this.Width, this.Style, 320);
			}
		}

		/// <summary>
		/// Determines whether ViewWidth is default or custom.
		/// </summary>
		[Browsable(false)]
		[Json(true, true, false)]
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsCustomViewWidth
		{
			get
			{
				var pixWidth = Common.FindPixelWidthValue(this.Width, this.Style, 0);
				return pixWidth != 0;
			}
		}

		/// <summary>
		/// Gets pixel height of the multi view control.
		/// </summary>
		[Json(true)]
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int ViewHeight
		{
			get
			{
				// A default of 416 is used when no pixel height is found. IsCustomViewHeight
				// passes 0 to detect whether a height was set.
				return Common.FindPixelHeightValue(this.Height, this.Style, 416);
			}
		}

		/// <summary>
		/// Determines whether ViewHeight is default or custom.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Json(true, true, false)]
		public bool IsCustomViewHeight
		{
			get
			{
				var pixHeight = Common.FindPixelHeightValue(this.Height, this.Style, 0);
				// With AutoHeight on, the height never counts as custom, so Height is ignored when
				// rendering.
				return this.AutoHeight == false && pixHeight != 0;
			}
		}

		/// <summary>
		/// Override AddAttributesToRender event of <see cref="System.Web.UI.WebControls.WebControl"/>
		/// </summary>
		/// <param name="htmlTextWriter"></param>
		protected override void AddAttributesToRender(HtmlTextWriter htmlTextWriter)
		{
			// An ID is assigned before the attributes are written, so the rendered element always
			// has an id for the client script.
			this.EnsureID();
			base.AddAttributesToRender(htmlTextWriter);
		}

		/// <summary>
		/// If any WebControl ancestor is disabled, this control disables itself. This writes the
		/// Enabled property, so the change stays after render. Design mode is skipped.
		/// </summary>
		private void CalcEmulatedEnabled()
		{
			if (!this.DesignMode)
			{
				System.Web.UI.Control c = Parent;
				for (; c != null; c = c.Parent)
				{
					WebControl wc = c as WebControl;
					if (wc != null && !wc.Enabled)
					{
						Enabled = false;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Render control content to the specified writer. For internal use only.
		/// </summary>
		/// <param name="htmlTextWriter">An <see cref="T:System.Web.UI.HtmlTextWriter"/> that represents the output stream to render HTML content on the client.</param>
		protected override void Render(HtmlTextWriter htmlTextWriter)
		{
			HtmlTextWriterWrapper writer = new HtmlTextWriterWrapper(htmlTextWriter);
			// The exception forwarder is started only when the control is not hosted by
			// PostbackControl.
			if (PostbackControl == null)
				HttpUnhandledExceptionForwarder.BeginRender(writer.writer, IsDesignMode);
			CalcEmulatedEnabled();

			// The composed class is set only for the duration of Render and restored at the end,
			// so the property keeps the value the page assigned.
			string oldClass = this.CssClass;
			this.CssClass = GetControlCssClass();

			AddAttributesToRender(writer.writer);
			// BlackBerry mode puts the class and custom height directly on the outer div.
			if (Common.IsBlackBerryMode)
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, this.CssClass);
				if (this.IsCustomViewHeight)
				{
					writer.AddStyleAttribute(HtmlTextWriterStyle.Height, this.ViewHeight + "px");
				}
			}

			writer.RenderBeginTag(HtmlTextWriterTag.Div);

			if (this.IsCustomViewWidth)
			{
				writer.AddStyleAttribute(HtmlTextWriterStyle.Width, Unit.Pixel(this.ViewWidth).ToString());
				writer.AddStyleAttribute(HtmlTextWriterStyle.Overflow, "hidden");
			}

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1PageContainer");

			Unit heightUnit;
			if (IsCustomViewHeight)
			{
				// With a custom height, the page container is 12 pixels shorter than the control.
				// For example, Height 400px gives a container of 388px.
				heightUnit = Unit.Pixel(this.ViewHeight-12);
				writer.AddStyleAttribute(HtmlTextWriterStyle.Height, heightUnit.ToString());
			}

			writer.RenderBeginTag(HtmlTextWriterTag.Div);

			if (Common.IsJavascriptDisabled && IsCustomViewHeight)
			{
				heightUnit = Unit.Pixel(this.ViewHeight-12);
				writer.AddStyleAttribute(HtmlTextWriterStyle.Height, heightUnit.ToString());
			}

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Pages");

			if (!Common.IsJavascriptDisabled)
			{
				// The strip holds every page side by side, so its width is one page width per
				// view. For example, three views at the default 320px give 960px.
				writer.AddStyleAttribute(HtmlTextWriterStyle.Width, ViewWidth * Views.Count + "px");
			}

			writer.RenderBeginTag(HtmlTextWriterTag.Div);


			// Without client script, nothing slides between pages. The same holds in the designer.
			// In both cases only the selected view is rendered.
			bool renderSinglePage = false;
			if (Common.IsJavascriptDisabled || this.DesignMode)
			{
				renderSinglePage = true;
			}

			if (renderSinglePage)
			{
				int idx = this.SelectedIndex;
				if (idx >= 0 && idx < Views.Count)
				{
					C1View view = Views[idx] as C1View;

					if (IsCustomViewWidth)
					{
						view.Width = Unit.Pixel(this.ViewWidth);
					}

					// The view gets the same reduced height as the container only when script is
					// off.
					if (Common.IsJavascriptDisabled && IsCustomViewHeight)
					{
						var heigthUnit = Unit.Pixel(this.ViewHeight - 12);
						view.Height = heigthUnit;
					}

					view.RenderControl(writer.writer);
				}
			}
			else
			{
				// Every child is cast to C1View here, so the collection must hold only views.
				foreach (C1View view in this.Controls)
				{
					if (IsCustomViewWidth)
					{
						view.Width = Unit.Pixel(this.ViewWidth);
					}
				
					view.RenderControl(writer.writer);
				}
			}

			writer.RenderEndTag();
			writer.RenderEndTag();

			// The indicator is written inside the outer div but after the page container is
			// closed.
			this.RenderPageIndicator(writer.writer);

			if (VisualStyleEnabled)
			{
				ThemeHelper.RenderDesignTimeVisualStyle(writer.writer);
			}

			writer.RenderEndTag();

			this.CssClass = oldClass;

			// The JSON data field and the script descriptors are produced only at run time, after
			// the markup.
			if (!IsDesignMode)
			{
				_helper.RenderJsonDataField(writer.writer);
				CurrentScriptManager.RegisterScriptDescriptors(this);
			}
		}

		private void RenderPageIndicator(HtmlTextWriter writer)
		{
			HtmlTextWriterWrapper htmlWriter = new HtmlTextWriterWrapper(writer);
			int activeIndex = this.SelectedIndex;
			if (!IsPageIndicatorVisible)
			{
				htmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
			}
			htmlWriter.AddAttribute(HtmlTextWriterAttribute.Class, "C1ViewIndicators");
			// Each indicator dot takes 10 pixels. For example, five views give an indicator 50px
			// wide.
			htmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Width, (Views.Count * 10) + "px");
			htmlWriter.RenderBeginTag(HtmlTextWriterTag.Div);

			for (int i = 0; i < Views.Count; i++)
			{
				C1View PageView = (C1View)Views[i];
				string indicatorClass = "C1Inactive";
				if (i == activeIndex) indicatorClass = "C1Active";

				// Hidden dots are still written out so that each dot keeps the same position as
				// its view index. A single view shows no dots at all.
				if (Views.Count < 2 || PageView.DisplayVisible == false)
				{
					htmlWriter.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
				}

				htmlWriter.AddAttribute(HtmlTextWriterAttribute.Class, indicatorClass);
				if (Common.IsJavascriptDisabled)
				{
					// Without script, each dot is a plain link whose query string carries the
					// target index. OnPreRender reads that index back under the same key.
					htmlWriter.AddAttribute(HtmlTextWriterAttribute.Href, "?" + this.ID + "_SelectedPageIndex=" + PageView.Index);
					htmlWriter.RenderBeginTag(HtmlTextWriterTag.A);
				}
				else
				{
					htmlWriter.RenderBeginTag(HtmlTextWriterTag.Div);
				}

				htmlWriter.RenderEndTag();
			}
			htmlWriter.RenderEndTag();
		}

		/// <summary>
		/// Override SaveViewState event of <see cref="System.Web.UI.WebControls.WebControl"/>
		/// </summary>
		protected override object SaveViewState()
		{
			// Only the UniqueIDs of the current views are saved. LoadViewState uses them to drop
			// views the page recreates but that were removed before the last save.
			List<string> views = new List<string>();
			foreach (C1View view in Views)
			{
				views.Add(view.UniqueID);
			}
			return new object[] { base.SaveViewState(), views.ToArray() };
		}

		/// <summary>
		/// Override LoadViewState event of <see cref="System.Web.UI.WebControls.WebControl"/>
		/// </summary>
		/// <param name="savedState"></param>
		protected override void LoadViewState(object savedState)
		{
			object[] objs = (object[])savedState;
			base.LoadViewState(objs[0]);

			string[] viewIds = (string[])objs[1];
			// Hashtable.Add throws on a repeated key, so the saved UniqueIDs are expected to be
			// distinct.
			Hashtable hashTable = new Hashtable();

			foreach(string viewId in viewIds)
			{
				hashTable.Add(viewId, viewId);
			}

			for (int i = 0; i < Views.Count; i++)
			{
				C1View view = Views[i] as C1View;
				if (view != null)
				{
					if (!hashTable.ContainsKey(view.UniqueID))
					{
						Views.RemoveAt(i);
						// RemoveAt shifts the later views down, so the same index is checked
						// again.
						i--;
					}
				}
			}
		}

		#region Persister
		/// <summary>
		/// Saves the layout(state) of control to specific file.
		/// </summary>
		/// <param name="filename">The file where layout(state) will be saved.</param>
		public void SaveLayout(string filename)
		{
			C1MultiViewSerializer serializer = new C1MultiViewSerializer(this);
			serializer.SaveLayout(filename);
		}

		/// <summary>
		/// Saves the layout(state) of control to specific stream.
		/// </summary>
		/// <param name="stream">The stream where layout(state) will be saved.</param>
		public void SaveLayout(Stream stream)
		{
			C1MultiViewSerializer serializer = new C1MultiViewSerializer(this);
			serializer.SaveLayout(stream);
		}

		/// <summary>
		/// Loads the layout(state) of control from specific file.
		/// </summary>
		/// <param name="filename">The file from where layout(state) will be loaded.</param>
		public void LoadLayout(string filename)
		{
			this.LoadLayout(filename, LayoutType.All);
		}

		/// <summary>
		/// Loads the layout(state) of control from specific stream.
		/// </summary>
		/// <param name="stream">The stream from where layout(state) will be loaded.</param>
		public void LoadLayout(Stream stream)
		{
			LoadLayout(stream, LayoutType.All);
		}

		/// <summary>
		/// Loads the layout(state) of control from specific file and specific data layout types.
		/// </summary>
		/// <param name="filename">The file from where layout(state) will be loaded.</param>
		/// <param name="layoutTypes">Layout types which should be loaded from data file.</param>
		public void LoadLayout(string filename, LayoutType layoutTypes)
		{
			C1MultiViewSerializer serializer = new C1MultiViewSerializer(this);
			serializer.LoadLayout(filename, layoutTypes);
		}

		/// <summary>
		/// Loads the layout(state) of control from specific stream and specific data layout types.
		/// </summary>
		/// <param name="stream">The stream from where layout(state) will be loaded.</param>
		/// <param name="layoutTypes">Layout types which should be loaded from data stream.</param>
		public void LoadLayout(Stream stream, LayoutType layoutTypes)
		{
			C1MultiViewSerializer serializer = new C1MultiViewSerializer(this);
			serializer.LoadLayout(stream, layoutTypes);
		}
		#endregion
		#region ** script management
		/// <summary>
		/// When overridden in a derived class, returns client script components to create during initialization for the browser.
		/// </summary>
		/// <returns>An iterator that exposes the client script components to create during initialization for the browser.</returns>
		protected override List<ScriptDescriptor> GetScriptDescriptors()
		{
			List<ScriptDescriptor> descriptors = base.GetScriptDescriptors();
			// The client type name must match the class defined in the embedded script.
			ScriptControlDescriptor desc = new ScriptControlDescriptor(
				"C1.Web.iPhone.C1MultiView.C1MultiView", this.ClientID);

			descriptors.Add(desc);

			return descriptors;
		}

		/// <summary>
		/// When overridden in a derived class, gets the client script libraries that are required by the System.Web.UI.Control class.
		/// </summary>
		/// <returns>A list that contains the script libraries that are required by the <see cref="System.Web.UI.Control"/> class.</returns>
		protected override List<ScriptReference> GetScriptReferences()
		{
			List<ScriptReference> references = base.GetScriptReferences();
			references.AddRange(GetControlScriptReferences());
			return references;
		}

		/// <summary>
		/// Gets the script references.
		/// </summary>
		/// <returns></returns>
		public static List<ScriptReference> GetControlScriptReferences()
		{
			List<ScriptReference> references = new List<ScriptReference>();
			references.AddRange(FrameworkStringConstants.GetPSReferences());
			// NotifyScriptLoaded tells the script loader when this file has finished loading.
			ScriptReference reference = new ScriptReference("C1.Web.iPhone.C1MultiView.Resources.C1MultiViewClient.js", "C1.Web.iPhone.3");
			reference.NotifyScriptLoaded = true;
			references.Add(reference);
			return references;
		}
		/// <summary>
		/// When overridden in a derived class, loads data sent from the parent page's HTML form to the server.
		/// </summary>
		/// <param name="eventName">Command name with additional parameters.</param>
		/// <returns>true if the control's state has changed since it was last posted back; otherwise, false.</returns>
		protected override bool LoadEventFromClientData(string eventName)
		{
			bool hasChanged = false;
			// The client sends commands as "SelectedIndexChanged:<n>". For example,
			// "SelectedIndexChanged:2" stores 2. Other commands report no change.
			if (eventName.StartsWith(OnSelectedIndexChangedCommand + ":"))
			{
				// The index is only stored here. RaiseLoadedEvents applies it later through the
				// setter, so the change events fire after postback data has been loaded.
				postBackSelectedIndex = int.Parse(eventName.Substring((OnSelectedIndexChangedCommand + ":").Length));
				hasChanged = true;
			}
			return hasChanged;
		}
		#endregion

		#region ** RaiseLoadedEvents

		/// <summary>
		/// Called after all step postback data has been processed, including events raised by step postback. 
		/// </summary>
		protected override void RaiseLoadedEvents()
		{
			// -1 means no index was posted in this request.
			if (postBackSelectedIndex != -1)
			{
				this.SelectedIndex = postBackSelectedIndex;
			}
		}
		#endregion
		#region ** postback client event
		/// <summary>
		/// Determines whether a postback event handler has been registered for the SelectedIndexChanged event.
		/// </summary>
		[Json(true, true, false)]
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool PostbackOnSelectedIndexChanged
		{
			get
			{
				// This is sent to the client as JSON. When any handler is attached to either
				// event, a page change must reach the server.
				return SelectedIndexChanged != null || BeforeSelectedIndexChange != null;
			}
		}

		/// <summary>
		/// Occurs before changing of SelectedIndex property.
		/// </summary>
		[C1Description("C1MultiView.BeforeSelectedIndexChange")]
		public event CancelEventHandler BeforeSelectedIndexChange;

		/// <summary>
		/// Raises the BeforeSelectedIndexChange event.
		/// </summary>
		protected void OnBeforeSelectedIndexChange(CancelEventArgs e)
		{
			if (BeforeSelectedIndexChange != null)
				BeforeSelectedIndexChange(this, e);
		}
		/// <summary>
		/// Occurs when the index of selected page is changed on the server.
		/// </summary>
		[C1Description("C1MultiView.SelectedIndexChanged")]
		public event EventHandler SelectedIndexChanged;

		/// <summary>
		/// Raises the SelectedIndexChanged event.
		/// </summary>
		protected void OnSelectedIndexChanged(EventArgs e)
		{
			if (SelectedIndexChanged != null)
				SelectedIndexChanged(this, e);
		}
		#endregion

		/// <summary>
		/// Applies a saved state table. A null table is ignored.
		/// </summary>
		internal void Load(Hashtable state)
		{
			if (state == null)
			{ return; }

			foreach (string stateName in state.Keys)
			{
				if (stateName == "Views")
				{
					if (state["Views"] != null)
					{
						ArrayList viewsState = (ArrayList)state["Views"];
						// View states are matched by position. Entries beyond the current number
						// of views are dropped, and null entries are skipped.
						for (int i = 0; i < viewsState.Count; i++)
						{
							if (i < this.Views.Count)
							{
								if (viewsState[i] != null && Views[i] != null)
								{
									((C1View)Views[i]).Load((Hashtable)viewsState[i]);
								}
							}
							else
							{ break; }
						}
					}
				}
				else if (stateName == "VisibleIndex")
				{
					// NavigateByIndex ignores indexes outside the current views.
					this.NavigateByIndex((int)state[stateName]);
				}
				else
				{
					try
					{
						// Any other key is treated as the name of a public writable property and
						// set by reflection.
						PropertyInfo pi = this.GetType().GetProperty(stateName);
						if (pi != null && (pi.CanWrite == true))
						{
							if (pi.GetValue(this, null) != state[stateName])
							{
								pi.SetValue(this, state[stateName], null);
							}
						}
					}
					catch (Exception)
					{ }
				}
			}
		}

		/// <summary>
		/// Gets the resource name format. 
		/// </summary>
		protected override string ResourceNameFormat
		{
			get
			{
				return "C1.Web.iPhone.{0}.VisualStyles.{1}.{2}";
			}
		}

		/// <summary>
		/// Gets or sets the Uri of the image displayed when the site is added to the home screen.
		/// </summary>
		[C1Category("Category.WebApplication")]
		[C1Description("C1ViewPort.HomeScreenImageUrl")]
		[DefaultValue("cres:HomeScreenIcon.png")]
		[Layout(LayoutType.Misc)]
		[UrlProperty]
		[Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public virtual string HomeScreenImageUrl
		{
			get
			{
				// Until a value is assigned, the built-in resource path is returned. That default
				// is not stored in ViewState.
				if (this.ViewState["HomeScreenImageUrl"] != null)
				{
					return (string)this.ViewState["HomeScreenImageUrl"];
				}
				return "cres:HomeScreenIcon.png";
			}
			set
			{
				if (HomeScreenImageUrl != value)
				{
					this.ViewState["HomeScreenImageUrl"] = value;
					OnPropertyChanged("HomeScreenImageUrl");
				}
			}
		}

		/// <summary>
		/// Gets or sets the Uri of the image displayed while the site is loading.
		/// </summary>
		[C1Category("Category.WebApplication")]
		[C1Description("C1ViewPort.StartupImageUrl")]
		[DefaultValue("cres:StartupImage.png")]
		[Layout(LayoutType.Misc)]
		[UrlProperty]
		[Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public virtual string StartupImageUrl
		{
			get
			{
				if (this.ViewState["StartupImageUrl"] != null)
				{
					return (string)this.ViewState["StartupImageUrl"];
				}
				return "cres:StartupImage.png";
			}
			set
			{
				if (StartupImageUrl != value)
				{
					this.ViewState["StartupImageUrl"] = value;
					OnPropertyChanged("StartupImageUrl");
				}
			}
		}

		/// <summary>
		/// Determines whether web application can run in full screen mode.
		/// </summary>
		[C1Category("Category.WebApplication")]
		[C1Description("C1ViewPort.FullScreenCapable")]
		[DefaultValue(false)]
		[Layout(LayoutType.Misc)]
		public virtual bool FullScreenCapable
		{
			get
			{
				return this.ViewState["FullScreenCapable"] == null ? false : (bool)this.ViewState["FullScreenCapable"];
			}
			set
			{
				if (FullScreenCapable != value)
				{
					this.ViewState["FullScreenCapable"] = value;
					OnPropertyChanged("FullScreenCapable");
				}
			}
		}

		/// <summary>
		/// Gets or sets the style of the status bar.
		/// </summary>
		[C1Category("Category.WebApplication")]
		[C1Description("C1ViewPort.StatusBarStyle")]
		[DefaultValue(StatusBarStyle.Standard)]
		[Layout(LayoutType.Misc)]
		[Json(true, true, StatusBarStyle.Standard)]
		public StatusBarStyle StatusBarStyle
		{
			get
			{
				// A missing entry means Standard.
				return this.ViewState["StatusBarStyle"] == null ? StatusBarStyle.Standard
					: (StatusBarStyle)this.ViewState["StatusBarStyle"];
			}
			set
			{
				if (this.StatusBarStyle != value)
				{
					this.ViewState["StatusBarStyle"] = value;
					OnPropertyChanged("StatusBarStyle");
				}
			}
		}
	}
}

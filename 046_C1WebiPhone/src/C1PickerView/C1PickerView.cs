using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using C1.Web.iPhone;
using C1.Web.iPhone.Design;
using C1.Web.iPhone.C1PickerView;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

namespace C1.Web.iPhone.C1PickerView
{
	/// <summary>
	/// Represents a C1PickerView Web control
	/// </summary>
	[ToolboxBitmap(typeof(C1PickerView), "C1PickerView.png")]
	[ToolboxData("<{0}:C1PickerView runat=\"server\"></{0}:C1PickerView>")]
	[Designer(typeof(C1.Web.iPhone.Design.C1PickerViewDesigner))]
	[ParseChildren(true)]
	[Localizable(true)]
	[LicenseProvider(typeof(ProductLicenseProvider))]
	public class C1PickerView : C1ThemeableControl, IPostBackDataHandler, IPostBackEventHandler, IUrlResolutionService, IC1Serializable
	{
		#region Fields

		private C1PickerCollection _pickers;
		
		private SelectedIndexChangingHandler _selectedIndexChangingHandler;
		private SelectedIndexChangedHandler _selectedIndexChangedHandler;

		/// <summary>
		/// Wheel indexes reported as changed in the current postback; the list is refilled by
		/// LoadEventFromClientData and cleared after RaiseLoadedEvents.
		/// </summary>
		private List<int> _selectedIndexChangedIndexer = new List<int>();
		/// <summary>
		/// Maps a wheel index to the new selection the client proposed. Entries are overwritten by
		/// later postbacks and never removed.
		/// </summary>
		private Hashtable _pendingSelectedIndexChangedIndexer = new Hashtable();

		#endregion

		#region ctors

		/// <summary>
		/// Initializes a new instance of the <see cref="C1PickerView"/> class. 
		/// </summary>
		public C1PickerView()
			: base(HtmlTextWriterTag.Div)
		{
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets a value indicating whether post back should be occurred when the selection of the control is changed.
		/// </summary>
		[Json(true, true, false), DefaultValue(false), C1Category("Category.Behavior")]
		[C1Description("C1PickerView.AutoPostBackOnSelect"), Layout(LayoutType.Behavior)]
		public bool AutoPostBackOnSelect
		{
			get
			{
				object o = ViewState["AutoPostBackOnSelect"];
				return (o != null) ? (bool)o : false;
			}
			set
			{
				if (this.AutoPostBackOnSelect != value)
				{
					ViewState["AutoPostBackOnSelect"] = value;
					OnPropertyChanged("AutoPostBackOnSelect");
				}
			}
		}


		/// <summary>
		/// Gets the <see cref="C1PickerCollection"/> object, that describes the available pickers.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty), NotifyParentProperty(true), Browsable(false)]
		[C1Description("C1PickerView.Pickers")]
		[RefreshProperties(RefreshProperties.All), MergableProperty(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[C1Category("Category.Appearance"), Layout(LayoutType.Appearance)]
		public virtual C1PickerCollection Pickers
		{
			get
			{
				// The collection is created lazily and bound to this control as owner.
				if (_pickers == null)
					_pickers = new C1PickerCollection(this);

				return _pickers;
			}
		}

		/// <summary>
		/// Gets the ruler position of the pickerview.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), Json(true)]
		public int RulerPosition
		{
			get
			{
				// Fixed pixel value sent to the client script through the Json attribute; it
				// cannot be set.
				return 76;
			}
		}

		/// <summary>
		/// Gets the item height of the pickerview.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Json(true), Browsable(false)]
		public int PickerItemHeight
		{
			get
			{
				// Fixed item height in pixels that the client script uses for each wheel row.
				return 44;
			}
		}

		/// <summary>
		/// Gets visual style collection embedded resource name.
		/// </summary>
		/// <value>
		/// Embedded visual style collection resource name.
		/// </value>
		public override string[] EmbeddedVisualStyles
		{
			get
			{
				return new string[] { "IPhone" };
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the PickerView is visible.
		/// </summary>
		[Json(true, true, true), DefaultValue(true), Layout(LayoutType.Appearance), C1Category("Category.Appearance"), C1Description("C1PickerView.DisplayVisible")]
		public bool DisplayVisible
		{
			get
			{
				return ViewState["DisplayVisible"] == null || (bool)ViewState["DisplayVisible"];
			}
			set
			{
				if (this.DisplayVisible != value)
				{
					ViewState["DisplayVisible"] = value;
					OnPropertyChanged("DisplayVisible");
				}
			}
		}

		/// <summary>
		/// Gets or sets the width of the control.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		 Browsable(false),
		 EditorBrowsable(EditorBrowsableState.Never)]
		public override Unit Width
		{
			get { return base.Width; }
			set { base.Width = value; }
		}

		/// <summary>
		/// Gets or sets the height of the control.
		/// </summary>
		[Browsable(false),
		 EditorBrowsable(EditorBrowsableState.Never),
		 DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Unit Height
		{
			get { return base.Height; }
			set { base.Height = value; }
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when the selection of the control gets changing on the server side.
		/// </summary>
		[C1Description("C1PickerView.SelectedIndexChanging"), Browsable(true), C1Category("Category.Events")]
		public event SelectedIndexChangingHandler SelectedIndexChanging
		{
			add
			{
				// Lock-free add: the updated delegate is stored only if the field still holds the
				// value read, and the loop retries when another thread changed it first.
				SelectedIndexChangingHandler handler = _selectedIndexChangingHandler;
				SelectedIndexChangingHandler comparand;
				do
				{
					comparand = handler;
					SelectedIndexChangingHandler updated = (SelectedIndexChangingHandler)Delegate.Combine(comparand, value);
					handler = System.Threading.Interlocked.CompareExchange(ref _selectedIndexChangingHandler, updated, comparand);
				} while (handler != comparand);
			}
			remove
			{
				// Same compare-and-swap retry as add; removing a handler that is not attached
				// leaves the delegate unchanged.
				SelectedIndexChangingHandler handler = _selectedIndexChangingHandler;
				SelectedIndexChangingHandler comparand;
				do
				{
					comparand = handler;
					SelectedIndexChangingHandler updated = (SelectedIndexChangingHandler)Delegate.Remove(comparand, value);
					handler = System.Threading.Interlocked.CompareExchange(ref _selectedIndexChangingHandler, updated, comparand);
				} while (handler != comparand);
			}
		}

		/// <summary>
		/// Occurs when the selection of the control gets changed on the server side.
		/// </summary>
		[C1Description("C1PickerView.SelectedIndexChanged"), Browsable(true), C1Category("Category.Events")]
		public event SelectedIndexChangedHandler SelectedIndexChanged
		{
			add
			{
				SelectedIndexChangedHandler handler = _selectedIndexChangedHandler;
				SelectedIndexChangedHandler comparand;
				do
				{
					comparand = handler;
					SelectedIndexChangedHandler updated = (SelectedIndexChangedHandler)Delegate.Combine(comparand, value);
					handler = System.Threading.Interlocked.CompareExchange(ref _selectedIndexChangedHandler, updated, comparand);
				} while (handler != comparand);
			}
			remove
			{
				SelectedIndexChangedHandler handler = _selectedIndexChangedHandler;
				SelectedIndexChangedHandler comparand;
				do
				{
					comparand = handler;
					SelectedIndexChangedHandler updated = (SelectedIndexChangedHandler)Delegate.Remove(comparand, value);
					handler = System.Threading.Interlocked.CompareExchange(ref _selectedIndexChangedHandler, updated, comparand);
				} while (handler != comparand);
			}
		}

		#endregion

		#region ClientSide Properties

		/// <summary>
		/// Gets or sets a value that represents the name of the javascript client-side method to call when the SelectedIndexChanging event occurs. 
		/// </summary>
		[Bindable(false),
		C1Category("Category.ClientSideEvents"),
		Json(true, true, ""),
		DefaultValue(""),
		ClientSideHandlerArgs("cancelArgs"),
		Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor)),
		C1Description("C1PickerView.OnClientSelectedIndexChanging"),
		Layout(Web.iPhone.LayoutType.Behavior)]
		public string OnClientSelectedIndexChanging
		{
			get
			{
				return this.ViewState["OnClientSelectedIndexChanging"] == null ? string.Empty : (string)this.ViewState["OnClientSelectedIndexChanging"];
			}
			set
			{
				if (this.OnClientSelectedIndexChanging != value)
				{
					this.ViewState["OnClientSelectedIndexChanging"] = value;
					OnPropertyChanged("OnClientSelectedIndexChanging");
				}
			}
		}

		/// <summary>
		/// Gets or sets the name of the JavaScript client-side method to call when the <see cref="C1PickerView.SelectedIndexChanged"/> event occurs.
		/// </summary>
		/// <remarks>
		///<para>The JavaScript method's name must agree with the following model: functionName(control, args)</para>
		///<para>where:</para>
		///<para>control - the name of the selecting C1PickerView JavaScript object.</para>
		///<para>args - the name of the C1SelectedIndexChangedEventArgs JavaScript object.
		/// </para>
		/// </remarks>
		[Bindable(false),
		C1Category("Category.ClientSideEvents"),
		Json(true, true, ""),
		DefaultValue(""),
		ClientSideHandlerArgs("args"),
		Editor("C1.Web.iPhone.Design.UITypeEditors.C1ClientHandlerUITypeEditor", typeof(UITypeEditor)),
		C1Description("C1PickerView.OnClientSelectedIndexChanged"), Layout(Web.iPhone.LayoutType.Behavior)]
		public string OnClientSelectedIndexChanged
		{
			get
			{
				return this.ViewState["OnClientSelectedIndexChanged"] == null ? string.Empty : (string)this.ViewState["OnClientSelectedIndexChanged"];
			}
			set
			{
				if (this.OnClientSelectedIndexChanged != value)
				{
					this.ViewState["OnClientSelectedIndexChanged"] = value;
					OnPropertyChanged("OnClientSelectedIndexChanged");
				}
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Called by the ASP.NET page framework to notify server controls that use composition-based implementation to create any child controls they contain in preparation for posting back or rendering.
		/// </summary>
		protected override void CreateChildControls()
		{
			// Controls are rebuilt from the Pickers collection, so the child list always matches
			// the collection order.
			base.Controls.Clear();
			for (int i = 0; i < Pickers.Count; i++)
			{
				base.Controls.Add(Pickers[i]);
			}
		}

		/// <summary>
		/// Raises the PreRender event.
		/// </summary>
		/// <param name="e">A EventArgs object that contains the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (!(this.IsDesignMode))
			{
				Common.RenderSpecialIPhoneMetas(this, Page);
				this.RegisterRunTimeVisualStyleInternal();
				this.CurrentScriptManager.RegisterScriptControl<C1PickerView>(this);

				// This repeats the design-mode test just made above, so it always passes here.
				if (!this.IsDesignMode)
				{
					if (this.Page != null)
					{
						// Both registrations are required so the page calls this control's
						// postback-data and postback-event methods on every postback, even when
						// the control did not cause it.
						this.Page.RegisterRequiresRaiseEvent(this);
						this.Page.RegisterRequiresPostBack(this);
					}
				}
			}
		}

		/// <summary>
		/// Adds HTML attributes and styles that need to be rendered to the specified HtmlTextWriterTag. This method is used primarily by control developers.
		/// </summary>
		/// <param name="writer">A System.Web.UI.HtmlTextWriter that represents the output stream to render HTML content on the client.</param>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			EnsureID();
			// The control is hidden with display:none instead of being left out of the output, so
			// client script can still find it and show it later.
			if (!this.IsDesignMode && this.DetermineIsHidden())
			{
				writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
			}
			base.AddAttributesToRender(writer);
		}

		/// <summary>
		/// Outputs server control content to a provided System.Web.UI.HtmlTextWriter object, which writes the content to be rendered on the client.
		/// </summary>
		/// <param name="writer">The System.Web.UI.HtmlTextWriter object that receives the server control content.</param>
		protected override void Render(HtmlTextWriter writer)
		{
			EnsureChildControls();
			if (this.IsDesignMode)
				this.RenderDesignTimeVisualStyleInternal(writer);

			string controlCssClass = DetermineCssClass();
			string oldCssClass = CssClass;
			// Joins the generated classes to a user CssClass with a single space, and adds no
			// leading space when CssClass is empty.
			if (oldCssClass != String.Empty)
				controlCssClass = " " + controlCssClass;
			// CssClass is changed only for the duration of rendering and put back below, so the
			// generated classes are never stored in view state.
			CssClass = oldCssClass + controlCssClass + " ui-helper-device-width";


			base.Render(writer);

			if (!IsDesignMode)
			{
				CurrentScriptManager.RegisterScriptDescriptors(this);

				JsonSerializationHelper.RenderJsonDataField(writer);
			}

			CssClass = oldCssClass;
		}

		/// <summary>
		/// Renders the contents of the control to the specified writer.  This method is used primarily by control developers.
		/// </summary>
		/// <param name="writer">A System.Web.UI.HtmlTextWriter that represents the output stream to render HTML content on the client.</param>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			// The wheels are centred in a fixed 320-pixel-wide container.
			var containerWidth = 320;
			var pickers = Pickers;
			int count = pickers.Count;
			int width = 0;
			for (int i = 0; i < count; i++)
			{
				if (this.IsDesignMode)
				{
					// At design time each wheel is placed absolutely, shifted 2px per earlier
					// wheel to match the 2px gap counted into the width.
					Pickers[i].Style[HtmlTextWriterStyle.Left] = (width + 2 * i).ToString() + "px";
					Pickers[i].Style[HtmlTextWriterStyle.Top] = "0px";
					Pickers[i].Style[HtmlTextWriterStyle.Position] = "absolute";
				}
				// Only the numeric part of Width is used, so wheel widths are taken as pixels
				// whatever unit was set.
				width += (int)pickers[i].Width.Value;
			}
			width += 2 * count;
			// Example: two wheels of 100px give width 100 + 100 + 2*2 = 204 and a left offset of
			// (320 - 204) / 2 = 58px. If the wheels are wider than 320px, the offset is negative.
			var marginLeft = (containerWidth - width) / 2;
			writer.AddStyleAttribute(HtmlTextWriterStyle.Left, marginLeft + "px");
			writer.AddStyleAttribute(HtmlTextWriterStyle.Width, width + "px");
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1PickersContainer");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			for (int i = 0; i < Pickers.Count; i++)
			{
				Pickers[i].RenderControl(writer);
			}
			writer.RenderEndTag();
		}

		/// <summary>
		/// Renders a visual style on design mode.
		/// </summary>
		/// <param name="writer">A System.Web.UI.HtmlTextWriter that represents the output stream to render HTML content on the client.</param>
		protected virtual void RenderDesignTimeVisualStyleInternal(HtmlTextWriter writer)
		{
			ThemeHelper.RenderDesignTimeVisualStyle(writer);
		}

		/// <summary>
		/// Registers a visual style to run the time.
		/// </summary>
		protected virtual void RegisterRunTimeVisualStyleInternal()
		{
			ThemeHelper.RegisterRunTimeVisualStyle();
		}

		/// <summary>
		/// Determines whether the control is hidden or not.
		/// </summary>
		/// <returns>Boolean value determining whether to hide the control.</returns>
		protected virtual bool DetermineIsHidden()
		{
			return (!this.DisplayVisible && !this.IsDesignMode);
		}

		/// <summary>
		/// Determines the CSS class for the control.
		/// </summary>
		/// <returns>The CSS class for the control.</returns>
		protected virtual string DetermineCssClass()
		{
			string cssClass = "C1Control C1PickerView";
			
			cssClass += " C1PickerView_" + VisualStyle;
			
			return cssClass;
		}

		#endregion

		#region Layout

		/// <summary>
		/// Save the layout of control.
		/// </summary>
		/// <param name="filename">Save path of layout file.</param>
		public void SaveLayout(string filename)
		{
			C1PickerViewSerializer ser = new C1PickerViewSerializer(this);
			ser.SaveLayout(filename);
		}

		/// <summary>
		/// Save the layout of control.
		/// </summary>
		/// <param name="stream">Stream to save layout file.</param>
		public void SaveLayout(System.IO.Stream stream)
		{
			C1PickerViewSerializer ser = new C1PickerViewSerializer(this);
			ser.SaveLayout(stream);
		}

		/// <summary>
		/// Read the layout from file to control then apply to control.
		/// </summary>
		/// <param name="filename">The file to load.</param>
		public void LoadLayout(string filename)
		{
			LoadLayout(filename, Web.iPhone.LayoutType.All);
		}

		/// <summary>
		/// Read the layout from stream to control then apply to control.
		/// </summary>
		/// <param name="stream">Stream to load.</param>
		public void LoadLayout(System.IO.Stream stream)
		{
			LoadLayout(stream, Web.iPhone.LayoutType.All);
		}

		/// <summary>
		/// Read the layout from file to control then apply to control.
		/// </summary>
		/// <param name="filename">The file to load.</param>
		/// <param name="layoutTypes">Types of properties to store in layout file.</param>
		public void LoadLayout(string filename, Web.iPhone.LayoutType layoutTypes)
		{
			C1PickerViewSerializer ser = new C1PickerViewSerializer(this);
			ser.LoadLayout(filename, layoutTypes);
		}

		/// <summary>
		/// Read the layout from stream to control then apply to control.
		/// </summary>
		/// <param name="stream">Stream to load.</param>
		/// <param name="layoutTypes">Types of properties to store in layout file.</param>
		public void LoadLayout(System.IO.Stream stream, Web.iPhone.LayoutType layoutTypes)
		{
			C1PickerViewSerializer ser = new C1PickerViewSerializer(this);
			ser.LoadLayout(stream, layoutTypes);
		}

		#endregion

		#region IUrlResolutionService Members

		string IUrlResolutionService.ResolveClientUrl(string relativeUrl)
		{
			return this.ResolveRelativeUrl(relativeUrl);
		}

		/// <summary>
		/// Resolves the URL.
		/// </summary>
		/// <param name="relativeUrl">The relative URL.</param>
		/// <returns>relative URL.</returns>
		internal string ResolveRelativeUrl(string relativeUrl)
		{
			return Common.GetPlatformResourceUrl(this, this.Page, relativeUrl);
		}

		#endregion

		#region ScriptControl

		/// <summary>
		/// Gets embeded visual style resource format.
		/// </summary>
		protected override string ResourceNameFormat
		{
			get
			{
				return "C1.Web.iPhone.{0}.VisualStyles.{1}.{2}";
			}
		}

		/// <summary>
		/// Gets a collection of <see cref="T:System.Web.UI.ScriptDescriptor"></see> objects that represent the ECMAScript (JavaScript) client component descriptors for this control.
		/// </summary>
		/// <remarks>Server controls that require client behaviors should override this method to return descriptors for the client behaviors. The data in these client behavior descriptors must match expectations of the client behavior and control object properties.</remarks>
		/// <returns>An enumerable list of client script component descriptors.</returns>
		protected override List<ScriptDescriptor> GetScriptDescriptors()
		{
			List<ScriptDescriptor> descriptors = new List<ScriptDescriptor>();
			ScriptControlDescriptor descriptor = new ScriptControlDescriptor("C1.Web.iPhone.C1PickerView.C1PickerView", this.ClientID);
			descriptors.Add(descriptor);
			return descriptors;
		}

		/// <summary>
		/// Returns a collection of <see cref="System.Web.UI.ScriptReference"/> objects that define script resources that the control requires.
		/// </summary>
		/// <returns>An enumerable list of script references.</returns>
		protected override List<ScriptReference> GetScriptReferences()
		{
			List<ScriptReference> reference = base.GetScriptReferences();
			reference.AddRange(GetControlScriptReferences());

			return reference;
		}

		public static List<ScriptReference> GetControlScriptReferences()
		{
			List<ScriptReference> reference = new List<ScriptReference>();
			reference.AddRange(FrameworkStringConstants.GetPSReferences());

			string script = "C1.Web.iPhone.C1PickerView.Resources.C1PickerViewClient.js";
			// The script is loaded from the embedded resources of the named assembly, so the
			// resource name must match the one compiled into it.
			ScriptReference scriptRef = new ScriptReference(script, "C1.Web.iPhone.4");
			reference.Add(scriptRef);

			return reference;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the indexes of the selected items of pickers separated by comma.
		/// </summary>
		[Json(true), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never)]
		public string SelectedIndexes
		{
			get
			{
				// Example: three wheels selecting 0, 4 and 2 give "0,4,2". The client sends the
				// same format back as "SelectedIndexes".
				string indexes = "";
				for (int i = 0; i < Pickers.Count; i++)
				{
					if (i > 0) indexes += ",";
					indexes += Pickers[i].SelectedIndex;
				}
				return indexes;
			}
		}

		#endregion

		#region Load Propertes, Events

		/// <summary>
		/// Load values of properties from client data and set them to control properties.
		/// </summary>
		/// <param name="propertyName">The name of the property.</param>
		/// <param name="value">The value of the property</param>
		protected override void LoadPropertyFromClientData(string propertyName, object value)
		{
			if (value != null)
			{
				// Client keys look like "PendingSelectIndex_<wheel>"; the numeric suffix selects
				// the wheel. A non-numeric suffix makes int.Parse throw.
				if (propertyName.StartsWith("PendingSelectIndex_"))
				{
					propertyName = propertyName.Remove(0, "PendingSelectIndex_".Length);
					int id = int.Parse(propertyName);
					// A direct unbox, so the value must arrive as a boxed int; any other numeric
					// type throws InvalidCastException.
					int pendingIndex = (int)value;
					_pendingSelectedIndexChangedIndexer[id] = pendingIndex;
					return;
				}
				switch (propertyName)
				{
					case "SelectedIndexes":
						string strValue = TextFromArray(value);
						string[] indexes = strValue.Split(',');
						for (int i = 0; i < indexes.Length; i++)
						{
							// Extra indexes beyond the number of wheels are ignored. Fewer indexes
							// leave the remaining wheels unchanged, and an empty entry makes
							// int.Parse throw.
							if (i >= Pickers.Count) break;
							int index = int.Parse(indexes[i]);
							Pickers[i].SelectedIndex = index;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Load indexes of changed lists from client data.
		/// </summary>
		/// <param name="eventName">The name of the event.</param>
		/// <returns>A boolean value determining whether to raise post data changed event for managing SelectedIndex changed or not.</returns>
		protected override bool LoadEventFromClientData(string eventName)
		{
			// Event names look like "SelectedIndexChanged_<wheel>". Returning true asks for the
			// loaded events to be raised; the same wheel can be queued more than once.
			if (eventName.StartsWith("SelectedIndexChanged_"))
			{
				eventName = eventName.Replace("SelectedIndexChanged_", "");
				int id = int.Parse(eventName);
				this._selectedIndexChangedIndexer.Add(id);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Raises events that needs to be raised after the page has been loaded.
		/// </summary>
		protected override void RaiseLoadedEvents()
		{
			if (this._selectedIndexChangedIndexer != null)
			{
				for (int i = 0; i < this._selectedIndexChangedIndexer.Count; i++)
				{
					int changedIndex = this._selectedIndexChangedIndexer[i];
					// A change is raised only when the client also sent a pending index for that
					// wheel. Wheel numbers outside the collection are skipped.
					if (this._pendingSelectedIndexChangedIndexer.Contains(changedIndex))
					{
						int pendingIndex = (int)this._pendingSelectedIndexChangedIndexer[changedIndex];
						if (changedIndex < this.Pickers.Count)
						{
							SelectedIndexChangingArgs args = new SelectedIndexChangingArgs(this.Pickers[changedIndex], pendingIndex);
							// The changing handlers run first and can cancel; only if none cancels
							// is the new index applied and the changed event raised.
							if (this._selectedIndexChangingHandler != null)
								this._selectedIndexChangingHandler(args);
							if (!args.Cancel)
							{
								this.Pickers[changedIndex].SelectedIndex = pendingIndex;
								if (this._selectedIndexChangedHandler != null)
									this._selectedIndexChangedHandler(new SelectedIndexChangedArgs(this.Pickers[changedIndex]));
							}
						}
					}
				}
				// The queue is cleared so the same changes are not raised again. Pending indexes
				// are kept, so they are still available to a later postback.
				this._selectedIndexChangedIndexer = new List<int>();
			}

		}

		#endregion
	}

	/// <summary>
	/// Provides data for the <see cref="C1PickerView.SelectedIndexChanging"/> event.
	/// </summary>
	public class SelectedIndexChangingArgs : CancelEventArgs
	{
		private C1Picker _targetPicker;
		private int _newIndex;

		/// <summary>
		/// Initializes a new instance of the <see cref="SelectedIndexChangingArgs"/> class. 
		/// </summary>
		/// <param name="targetPicker">The picker being selected.</param>
		/// <param name="newIndex">The new selected index of the target picker.</param>
		public SelectedIndexChangingArgs(C1Picker targetPicker, int newIndex)
		{
			this._targetPicker = targetPicker;
			this._newIndex = newIndex;
		}

		/// <summary>
		/// The new selected index of the item.
		/// </summary>
		public int NewIndex
		{
			get
			{
				return this._newIndex;
			}
		}

		/// <summary>
		/// The selecting picker.
		/// </summary>
		public C1Picker Picker
		{
			get
			{
				return this._targetPicker;
			}
		}

	}

	/// <summary>
	/// Provides data for the <see cref="C1PickerView.SelectedIndexChanged"/> event.
	/// </summary>
	public class SelectedIndexChangedArgs : EventArgs
	{
		private C1Picker _targetPicker;

		/// <summary>
		/// Initializes a new instance of the <see cref="SelectedIndexChangedArgs"/> class. 
		/// </summary>
		/// <param name="targetPicker">The picker being selected.</param>
		public SelectedIndexChangedArgs(C1Picker targetPicker)
		{
			this._targetPicker = targetPicker;
		}

		/// <summary>
		/// The selecting picker.
		/// </summary>
		public C1Picker Picker
		{
			get
			{
				return this._targetPicker;
			}
		}
	}
}

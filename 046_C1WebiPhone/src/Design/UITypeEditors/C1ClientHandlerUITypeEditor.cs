/*
 * Drop-down designer editor for a control's client-side event property: it scans the page's inline
 * JavaScript blocks for named functions, lists them under an "add new handler" entry, and returns
 * the picked name. Picking the first entry builds a unique function name, writes a stub function
 * into the page, and subscribes once to the next component change. That change handler
 * unsubscribes itself and jumps to the new function in HTML view. The list box, tooltip and
 * handler state are fields, so one editor instance carries state from EditValue into its event
 * handlers.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using C1.Web.iPhone;

namespace C1.Web.iPhone.Design.UITypeEditors
{
	/// <summary>
	/// Summary description for ClientHandlerUITypeEditor.
	/// </summary>
	public class C1ClientHandlerUITypeEditor : UITypeEditor
	{
		#region ** fields
		IWindowsFormsEditorService _evSvc;
		ToolTip _toolTip;
		/// <summary>
		/// Index of the item whose tooltip is currently shown; -1 means none yet, so the first
		/// hover always sets one.
		/// </summary>
		int _lastTooltipIndex = -1;
		/// <summary>
		/// Name of the generated handler, kept so OnComponentChanged can locate it after EditValue
		/// returns.
		/// </summary>
		string _retVal;
		ListBox _lbx;
		System.Web.UI.Control _ctl;
		ITypeDescriptorContext _context;
		IServiceProvider _provider;
		IComponentChangeService _changeSvc;
		ComponentChangedEventHandler _changedEventHandle;		
		#endregion

		#region ** ctor
		public C1ClientHandlerUITypeEditor()
		{
			_lbx = new ListBox();
			_lbx.BorderStyle = BorderStyle.None;
			_toolTip = new ToolTip();
		}
		#endregion

		#region ** implements UITypeEditor

		public virtual string ClientSideHandlerDefaultInnerComment
		{
			get
			{
				// Yields three comment lines ("//", "// Put your code here.", "//") joined by
				// CRLF, used both inside the stub and later to find that stub in HTML view.
				string strReturn = "";
				strReturn += @"  //" + "\r\n";
				strReturn += "  // Put your code here." + "\r\n";
				strReturn += "  //";

				return strReturn;
			}
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			_ctl = (System.Web.UI.Control)context.Instance;
			if (_ctl == null)
			{
				return value;
			}

			this._provider = provider;
			this._context = context;

			// get an instance of DesignerHost 
			IDesignerHost host = provider.GetService(typeof(IDesignerHost)) as IDesignerHost;

			// find designer
			System.ComponentModel.IComponent comp = (System.ComponentModel.IComponent)context.Instance;
			// Casting to ControlDesigner means a designer of another type throws here instead of
			// giving null.
			var designer = (System.Web.UI.Design.ControlDesigner)host.GetDesigner(comp);
			// If the instance has no designer of its own, retry with the component it exposes
			// through C1ITypedOwner.
			if (designer == null)
			{
				if (comp is C1ITypedOwner)
					comp = ((C1ITypedOwner)comp).GetOwner();

				designer = (System.Web.UI.Design.ControlDesigner)host.GetDesigner(comp);
			}

			// this _lbx list is used to list current page's function handlers 
			_lbx.Items.Clear();
			// Unsorted so the "add new" entry inserted at index 0 stays first and handlers keep
			// their order in the page.
			_lbx.Sorted = false;

			// get user scripts defined on the page
			var userScriptCol = VSDesignerHelperMethods.GetClientScriptsInDocument(designer);
			if (userScriptCol == null)
				return value; 

			var etor = userScriptCol.GetEnumerator();
			ClientScriptItem userScript;

			// target user script block
			while (etor.MoveNext())
			{
				userScript = (ClientScriptItem)etor.Current;

				// a script block
				if (!(userScript.Source != null && userScript.Source.Length > 0))
				{
					// is JavaScript/JScript
					if (string.Compare(userScript.Type, @"text/javascript", true) == 0
						|| string.Compare(userScript.Language, "javascript", true) == 0)
					{
						string strScript = userScript.Text;
						string handlerName = "";
						int functionTagPos = 0;
						int parenthesesPos = 0;
						// Scanning stops once either "function" or a following "(" can no longer
						// be found.
						while (functionTagPos >= 0 && parenthesesPos >= 0)
						{
							functionTagPos = strScript.IndexOf("function", functionTagPos);
							if (functionTagPos >= 0)
							{
								// is a erroneous case, ignore:
								// 1) in comment

								if (
									IsInComment(strScript, functionTagPos)
									|| IsInSignleLineComment(strScript, functionTagPos)
									|| IsInString(strScript, functionTagPos)
									|| IsAfterNewKeyword(strScript, functionTagPos))
									functionTagPos++;
								else
								{
									parenthesesPos = strScript.IndexOf("(", functionTagPos);
									if (parenthesesPos >= 0)
									{
										// Text between the 8-letter keyword and "(" is the name;
										// "function foo(" at 0 gives Substring(8, 4) = " foo",
										// trimmed to "foo", while "function(" gives an empty name
										// and is not listed.
										handlerName = strScript.Substring(functionTagPos + 8, parenthesesPos - functionTagPos - 8).Trim();
										if (handlerName != null && handlerName.Length > 0)
											_lbx.Items.Add(handlerName);

										// Resuming the search from the "(" avoids rereading the
										// same keyword.
										functionTagPos = parenthesesPos;
									}
								}
							}
						}
					}
				}
			}

			_lbx.Items.Insert(0, LocalizationHelper.GetString2("AddNewClientSideHandler"));
			this._lbx.Click += new EventHandler(OnSelected);
			this._lbx.MouseMove += new MouseEventHandler(OnMouseMove);

			this._evSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (_evSvc == null)
			{
				return value;
			}

			this._evSvc.DropDownControl(this._lbx);

			// -1 means the drop-down closed with nothing chosen, 0 is the "add new" entry, and any
			// higher index is an existing handler name returned as is.
			if (this._lbx.SelectedIndex == -1)
			{
				return value;
			}
			else if (this._lbx.SelectedIndex > 0)
			{
				return this._lbx.SelectedItem;
			}

			int iGeneratedTime = 1;
			// Default name is ID_PropertyName, e.g. "Button1_OnClientClick"; if that is already
			// listed, digits are appended, giving "Button1_OnClientClick1", then "...2", until the
			// name is unused.
			this._retVal = this._ctl.ID + "_" + context.PropertyDescriptor.Name;

			// generate a function name which does not conflict with existing names
			while (_retVal.Length > 0 && _lbx.Items.Contains(_retVal))
			{
				this._retVal = this._ctl.ID + "_" + context.PropertyDescriptor.Name + iGeneratedTime;

				iGeneratedTime++;
			}

			if (_retVal.Length == 0)
			{
				return "";
			}

			string strArgs = "";


			// The property's ClientSideHandlerArgsAttribute, when present, supplies the parameter
			// list written into the stub's signature.
			ClientSideHandlerArgsAttribute csArgsAtt = (ClientSideHandlerArgsAttribute)context.PropertyDescriptor.Attributes[typeof(ClientSideHandlerArgsAttribute)];
			if (csArgsAtt != null)
				strArgs = csArgsAtt.Arguments;

			string strScriptBlock = "function " + _retVal + "("+ strArgs + "){\n" + ClientSideHandlerDefaultInnerComment + "\n};\n";
			// add script block to add user's code
			VSDesignerHelperMethods.AddScriptBlockToDocument(designer, strScriptBlock);

			// The editor cannot move to HTML view until the property value has been committed, so
			// it waits for the next ComponentChanged event.
			_changeSvc = host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			_changedEventHandle = new ComponentChangedEventHandler(OnComponentChanged);
			_changeSvc.ComponentChanged += _changedEventHandle;

			return this._retVal;
		}

		void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			// The null check plus the unsubscribe make this run only once per generated handler.
			if (_changedEventHandle != null)
			{  
				_changeSvc.ComponentChanged -= _changedEventHandle;

				// Do nothing if isInModalMode is true
				if (!C1BaseItemEditorForm.isInModalMode)
				{
					VSDesignerHelperMethods.SwitchToHtmlViewAndSelectFunction(_provider, this._retVal, ClientSideHandlerDefaultInnerComment);
				}

				_changedEventHandle = null;
				_changeSvc = null;
			}
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// A drop-down is offered only when a specific property is being edited.
			if (context != null && context.PropertyDescriptor != null)
			{
				return UITypeEditorEditStyle.DropDown;
			}

			return UITypeEditorEditStyle.None;
		}

		bool IsInComment(string strScript, int pos)
		{
			// determines if the pos is inside /* */
			return strScript.LastIndexOf("*/", pos) < strScript.LastIndexOf("/*", pos);
		}

		bool IsAfterNewKeyword(string strScript, int pos)
		{
			// is a erroneous case, ignore in situation like this "var somefunc = new
			return Math.Max(strScript.LastIndexOf("\n", pos),
								strScript.LastIndexOf(";", pos)) < strScript.LastIndexOf("new", pos);
		}

		bool IsInString(string strScript, int pos)
		{
			int lastIndexOfDoubleQoute = strScript.LastIndexOf("\"", pos);
			int lastIndexOfSingleQoute = strScript.LastIndexOf("'", pos);


			int lastIndexofLineFeed = strScript.LastIndexOf("\n", pos);
			int lastIndexofSemiColon = strScript.LastIndexOf(";", pos);

			// Treated as in a string when a quote appears after the last newline or semicolon,
			// which also matches a closed string earlier on the same statement.
			return Math.Max(lastIndexofLineFeed, lastIndexofSemiColon)
			< Math.Max(lastIndexOfDoubleQoute, lastIndexOfSingleQoute);
		}

		bool IsInSignleLineComment(string strScript, int pos)
		{
			// determines if the pos is inside //
			return strScript.LastIndexOf("\n", pos) < strScript.LastIndexOf("//", pos);
		}

		void OnSelected(object sender, EventArgs e)
		{
			_evSvc.CloseDropDown();
		}

		void OnMouseMove(object sender, MouseEventArgs e)
		{
			// Tooltip shows the full item text, since long handler names may be cut off in the
			// narrow drop-down.
			int currentIndex = _lbx.IndexFromPoint(new System.Drawing.Point(e.X, e.Y));
			if (currentIndex >= 0)
			{
				if (currentIndex == _lastTooltipIndex)
				{
					return;
				}

				_lastTooltipIndex = currentIndex;

				this._toolTip.SetToolTip(this._lbx, this._lbx.Items[currentIndex].ToString());
			}
		}

		#endregion
	}
}

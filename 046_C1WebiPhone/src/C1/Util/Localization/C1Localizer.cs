using System;
using System.Collections;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;

namespace C1.Util.Localization
{
	/// <summary>
	/// Localization strings getter class. 
	/// </summary>
	/// <remarks>
	/// This class is used to resolve localized strings while transforming design-time
	/// and interesting run-time attributes, as well as C1Descriptions.
	/// Moreover, it can be used to recursively apply the localization on a Windows Form.
	/// </remarks>
	internal class C1Localizer
	{
		/// <summary>
		/// All four tables are built together by InitTables for the current UI culture on first
		/// use, and each later call reuses them, so a culture change after that first call has no
		/// effect here.
		/// </summary>
		private static Hashtable _htDesc;
		private static Hashtable _htCat;
		private static Hashtable _htGetStr;
		private static Hashtable _htForms;

		/// <summary>
		/// Initialize the localization string tables.
		/// </summary>
		private static void InitTables()
		{
			// Only the culture name is passed on; StringTables fills entries only when it starts
			// with "ja", so any other culture leaves every table empty.
			CultureInfo ci = CultureInfo.CurrentUICulture;
			_htDesc = new Hashtable();
			_htCat = new Hashtable();
			_htGetStr = new Hashtable();
			_htForms = new Hashtable();

			StringTables.InitTables(_htDesc, _htCat, _htGetStr, _htForms, ci.Name);
		}

		/// <summary>
		/// Gets localized string as specified in C1Description attributes.
		/// </summary>
		/// <param name="key">A key designating the localized string.</param>
		/// <returns>A localized version of the string specified by key parameter.</returns>
		internal static string GetStringDescription(string key)
		{
			// The check is not synchronized, so two first callers on different threads may each
			// rebuild all four tables; the tables built last are the ones kept.
			if (_htDesc == null)
				InitTables();

			// Returns null when the key has no entry, unlike GetString, which falls back to the
			// key itself.
			return (string)_htDesc[key];
		}

		/// <summary>
		/// Gets localized string as specified in Category attributes.
		/// </summary>
		/// <param name="key">A key designating the localized string.</param>
		/// <returns>A localized version of the string specified by key parameter.</returns>
		internal static string GetStringCategory(string key)
		{
			if (_htCat == null)
				InitTables();

			// Returns null for an unknown key, so the caller decides what to use in its place.
			return (string)_htCat[key];
		}

		/// <summary>
		/// Gets localized string designated by the key.
		/// </summary>
		/// <param name="key">A key designating the localized string.</param>
		/// <returns>A localized version of the string specified by key parameter.</returns>
		internal static string GetString(string key)
		{
			if (_htGetStr == null)
				InitTables();

			// A missing entry falls back to the key text itself, so callers always get a
			// displayable string for a non-null key.
			string result = (string)_htGetStr[key];
			if (result == null)
				return key;
			else
				return result;
		}

		/// <summary>
		/// Localize the controls on the form exactly same as the form.
		/// </summary>
		/// <param name="frm">A form to be localized.</param>
		internal static void LocalizeForm(Control frm, System.ComponentModel.IContainer components)
		{
			if (_htForms == null)
				InitTables();

			// Only the form's own Name is looked up here; base-class tables are used only by
			// LocalizeInheritedForm.
			if (_htForms != null && _htForms.Contains(frm.Name))
			{
				Hashtable ht = (Hashtable)_htForms[frm.Name];
				LocalizeControl(frm, components, ht);
			}
		}

		/// <summary>
		/// Localize the controls on the form applying the hashtables of the both
		/// this and all parent forms. This is useful when you want to localize
		/// inherited forms. In that case, you should write all strings for the
		/// base form in the most derived form dictionary. 
		/// </summary>
		/// <param name="frm">A form to be localized.</param>
		internal static void LocalizeInheritedForm(Control frm, System.ComponentModel.IContainer components, object[] miscObjects)
		{
			if (_htForms == null)
				InitTables();

			if (_htForms != null)
			{
				Type type = frm.GetType();
				string name = frm.Name;
				// Walks from the form's own Name up through each base type, applying every table
				// found, so a string missing from one level can still be replaced by another
				// level's table.
				while (true)
				{
					if (_htForms.Contains(name))
					{
						Hashtable ht = (Hashtable)_htForms[name];
						LocalizeControl(frm, components, ht);
						if (miscObjects != null)
						{
							foreach (var obj in miscObjects)
							{
								LocalizeMiscObject(obj, ht);
							}
						}
					}

					// The loop stops at the first base type that is not a Control;
					// System.Windows.Forms.Control itself is still looked up before that.
					type = type.BaseType;
					if (!typeof(Control).IsAssignableFrom(type))
						break;

					// Base types are keyed by their name with the namespace prefix removed, e.g. a
					// base type "A.B.MyForm" is looked up as "MyForm", and a nested type keeps its
					// "Outer+Inner" form.
					name = type.FullName.Replace(type.Namespace + ".", string.Empty);
				}
			}
		}

		/// <summary>
		/// Localize the controls on the form applying the hashtables of the both
		/// this and all parent forms. This is useful when you want to localize
		/// inherited forms. In that case, you should write all strings for the
		/// base form in the most derived form dictionary. 
		/// </summary>
		/// <param name="frm">A form to be localized.</param>
		internal static void LocalizeInheritedForm(Control frm, System.ComponentModel.IContainer components)
		{
			LocalizeInheritedForm(frm, components, null);
		}

		/// <summary>
		/// Localize child controls on the control using the specified hashtable, recursively.
		/// </summary>
		/// <param name="ctl">A control to be localized.</param>
		/// <param name="ht">A hashtable having localized strings.</param>
		internal static void LocalizeControl(Control ctl, System.ComponentModel.IContainer components, Hashtable ht)
		{
			//localize text properties
			string txt = Lookup(ctl.Text, ht);
			if (txt != null)
				ctl.Text = txt;

			if (ctl.ContextMenu != null)
				LocalizeContextMenuItems(ctl.ContextMenu.MenuItems, ht);

			//localize controls on the component 
			if (ctl is UserControl && components == null)
			{
				// Only instance non-public fields declared exactly as ToolTip are picked up; a
				// field of a derived tooltip type is not matched.
				var fields = ctl.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
				foreach (var field in fields)
				{
					if (field.FieldType == typeof(ToolTip))
					{
						var toolTip = field.GetValue(ctl) as ToolTip;
						// This new container is passed to the recursive calls below, so child
						// controls also get their tooltips localized.
						if (components == null)
							components = new System.ComponentModel.Container();
						components.Add(toolTip);
					}
				}

			}

			if (components != null)
			{
				foreach (var obj in components.Components)
				{
					var toolTip = obj as ToolTip;
					if (toolTip != null)
					{
						txt = toolTip.GetToolTip(ctl);
						txt = Lookup(txt, ht);
						if (txt != null)
							toolTip.SetToolTip(ctl, txt);
					}
				}
			}

			// A LinkLabel marks its link with "<" and ">" in its text; the brackets are removed
			// and the text between them becomes the link area.
			if (ctl is LinkLabel)
			{
				txt = ctl.Text;

				// The second LinkLabel test always holds inside this branch, so l is never null
				// below.
				LinkLabel l = null;

				if (ctl is LinkLabel)
					l = (LinkLabel)ctl;

				int startIndex = txt.IndexOf('<');
				int endIndex = txt.IndexOf('>');

				if (startIndex > -1 && endIndex > -1 && endIndex > startIndex)
				{
					txt = txt.Replace("<", "");
					txt = txt.Replace(">", "");
					l.Text = txt;
					// For "Click <here> now", startIndex is 6 and endIndex is 11; after the
					// brackets are removed "here" starts at 6 with length 11 - 6 - 1 = 4.
					l.LinkArea = new LinkArea(startIndex, endIndex - startIndex - 1);
				}
				else
					l.LinkArea = new LinkArea(0, txt.Length); // unlink any previously linked label.
			}

			if (ctl is ToolBar)
			{
				//also, localize tool bar buttons
				foreach (ToolBarButton tbb in ((ToolBar)ctl).Buttons)
				{
					txt = Lookup(tbb.Text, ht);
					if (txt != null)
						tbb.Text = txt;

					txt = Lookup(tbb.ToolTipText, ht);
					if (txt != null)
						tbb.ToolTipText = txt;

					if (tbb.DropDownMenu != null
						&& tbb.DropDownMenu.MenuItems != null)
					{
						LocalizeContextMenuItems(tbb.DropDownMenu.MenuItems, ht);
					}
				}
			}

			//toolstripitems
			if (ctl is ToolStrip)
			{
				LocalizeToolStripItems(((ToolStrip)ctl).Items, ht);
			}

			// StatusStrip derives from ToolStrip, so the previous branch has already handled its
			// items and this call localizes them a second time.
			if (ctl is StatusStrip)
			{
				LocalizeToolStripItems(((StatusStrip)ctl).Items, ht);
			}

			if (ctl is TabPage)
			{
				TabPage tabPage = (TabPage)ctl;
				txt = Lookup(tabPage.ToolTipText, ht);
				if (txt != null)
					tabPage.ToolTipText = txt;
			}

			//localize context menu of the form
			Form frm = ctl as Form;
			if (frm != null && frm.Menu != null)
				LocalizeContextMenuItems(frm.Menu.MenuItems, ht);

			//localize context menu of the datagrid
			DataGrid dataGrid = ctl as DataGrid;
			if (dataGrid != null)
				LocalizeDataGridTableStyles(dataGrid.TableStyles, ht);

			// Recursion goes down the whole control tree with the same table and container, so one
			// form table covers nested panels and user controls.
			foreach (Control c in ctl.Controls)
			{
				LocalizeControl (c, components, ht);
			}
		}

		/// <summary>
		/// Localize context menu items and their child context menu items, recursively, using the specified hashtable.
		/// </summary>
		/// <param name="items">Menu items to be localized.</param>
		/// <param name="ht">A hashtable having localized strings.</param>
		internal static void LocalizeContextMenuItems(Menu.MenuItemCollection items, Hashtable ht)
		{
			foreach (MenuItem item in items)
			{
				string txt = Lookup(item.Text, ht);
				if (txt != null)
					item.Text = txt;

				// Submenus are handled recursively at any depth with the same table.
				if (item.MenuItems != null)
					LocalizeContextMenuItems(item.MenuItems, ht);
			}
		}

		/// <summary>
		/// Only the first matching kind is handled: context menu, then column headers, then file
		/// dialog, then any IList. An object of another type is left unchanged.
		/// </summary>
		private static void LocalizeMiscObject(object obj, Hashtable ht)
		{
			var cm = obj as ContextMenu;
			if (cm != null)
			{
				LocalizeContextMenuItems(cm.MenuItems, ht);
				return;
			}
			var columnHeaders = obj as ListView.ColumnHeaderCollection;
			if (columnHeaders != null)
			{
				LocalizeListViewColumnHeaders(columnHeaders, ht);
				return;
			}
			var fileDialog = obj as FileDialog;
			if (fileDialog != null)
			{
				LocalizeFileDialog(fileDialog, ht);
				return;
			}
			// This is the catch-all for lists such as combo box items; LocalizeStringIList changes
			// only string entries.
			var strList = obj as System.Collections.IList;
			if (strList != null)
			{
				LocalizeStringIList(strList, ht);
				return ;
			}
		}

		private static void LocalizeListViewColumnHeaders(ListView.ColumnHeaderCollection headers, Hashtable ht)
		{
			if (headers != null)
			{
				foreach (ColumnHeader item in headers)
				{
					string txt = Lookup(item.Text, ht);
					if (txt != null)
						item.Text = txt;
				}
			}
		}

		private static void LocalizeFileDialog(FileDialog dialog, Hashtable ht)
		{
			if (dialog != null)
			{
				string txt = Lookup(dialog.Title, ht);
				if (txt != null)
					dialog.Title = txt;
				// The filter string is looked up as one whole key, so the table needs the complete
				// "description|pattern" text as its key.
				txt = Lookup(dialog.Filter, ht);
				if (txt != null)
					dialog.Filter = txt;
			}
		}

		private static void LocalizeDataGridTableStyles(GridTableStylesCollection styles, Hashtable ht)
		{
			if (styles != null)
			{
				foreach (DataGridTableStyle item in styles)
				{
					LocalizeDataGridColumnStyles(item.GridColumnStyles, ht);
				}
			}
		}

		private static void LocalizeDataGridColumnStyles(GridColumnStylesCollection styles, Hashtable ht)
		{
			if (styles != null)
			{
				foreach (DataGridColumnStyle item in styles)
				{
					string txt = Lookup(item.HeaderText, ht);
					if (txt != null)
						item.HeaderText = txt;
				}
			}
		}

		private static void LocalizeToolStripItems(ToolStripItemCollection tsic, Hashtable ht)
		{
			if (tsic != null)
			{
				foreach (ToolStripItem item in tsic)
				{
					string txt = Lookup(item.Text, ht);
					if (txt != null)
						item.Text = txt;

					txt = Lookup(item.ToolTipText, ht);
					if (txt != null)
						item.ToolTipText = txt;

					// Drop-down items are handled recursively; combo box items are localized as a
					// string list.
					if (item is ToolStripDropDownItem)
						LocalizeToolStripItems(((ToolStripDropDownItem)item).DropDownItems, ht);
					else if (item is ToolStripComboBox)
						LocalizeStringIList(((ToolStripComboBox)item).Items, ht);
				}
			}
		}

		/// <summary>
		/// Returns localized string designated by the key.
		/// </summary>
		/// <param name="key">A key designating the localized string.</param>
		/// <param name="ht">A hashtable having localized strings.</param>
		/// <returns>A localized version of the string specified by key parameter.</returns>
		internal static string Lookup(string key, Hashtable ht)
		{
			// An empty or null key returns null, which callers treat as "leave unchanged". A table
			// without the key also returns null.
			if (!string.IsNullOrEmpty(key))
				return (string)ht[key];
			return null;
		}

		private static void LocalizeStringIList(System.Collections.IList list, Hashtable ht)
		{
			// Read-only lists are skipped entirely, because writing to them would throw.
			if (list != null && !list.IsReadOnly)
			{
				for (int i = 0; i < list.Count; i++)
				{
					// Entries that are not strings, or that have no translation, keep their
					// original value.
					string txt = list[i] as string;
					if (txt != null)
					{
						txt = Lookup(txt, ht);
						if (txt != null)
						{
							list[i] = txt;
						}
					}
				}
			}
		}
	}
}

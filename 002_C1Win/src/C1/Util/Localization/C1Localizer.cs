using System;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;
using System.ComponentModel;

namespace C1.Util.Localization
{
	#region C1Localizer

	/// <summary>
	/// Centralized point for managing resolution of even small 
	/// bits of text used in property sheets and dialog boxes.
	/// Properties and methods should be at most one-lined identifiers.
	/// </summary>
	internal class C1Localizer
	{
		private static Hashtable _htDesc;		// description strings for attributes, etc.
		private static Hashtable _htCat;		// category strings for attributes
		private static Hashtable _htGetStr;		// Get(string) resources
		private static Hashtable _htForms;		// hashtable of form hashtables

		internal static CultureInfo CurrentUICulture;  // this encapsulates project/system CultureInfo

		/// <summary>
		/// Tables start null and are filled lazily on the first lookup, so the culture used is the
		/// one held in CurrentUICulture at that moment.
		/// </summary>
		static C1Localizer()
		{
			_htDesc = null;
			_htCat = null;
			_htGetStr = null;
			_htForms = null;

			// Hardcoded CultureInfo for project/system.
			CurrentUICulture = CultureInfo.CurrentUICulture;
		}

		/// <summary>
		/// Gets the resource matching the descriptionAttribute key
		/// </summary>
		/// <param name="key">Resource key for attribute</param>
		internal static string GetStringDescription(string key)
		{
			// InitTables fills all four tables together, so a null check on any one of them
			// triggers a single load for every getter.
			if (_htDesc == null)
				InitTables();
			if (_htDesc != null && _htDesc.Contains(key))
				return (string)_htDesc[key];
			return null;
		}

		/// <summary>
		/// Gets the resource matching the categoryAttribute key
		/// </summary>
		/// <param name="key">Resource key for attribute</param>
		internal static string GetStringCategory(string key)
		{
			if (_htCat == null)
				InitTables();
			if (_htCat != null && _htCat.Contains(key))
				return (string)_htCat[key];
			return null;
		}

		/// <summary>
		/// Gets the resource.  If not found, simply returns the identifier
		/// </summary>
		/// <param name="key">Resource key</param>
		internal static string GetString(string key)
		{
			if (_htGetStr == null)
				InitTables();
			if (_htGetStr != null && _htGetStr.Contains(key))
				return (string)_htGetStr[key];
			// Unlike the description and category getters, a miss returns the key itself rather
			// than null, so callers can pass readable text as the key.
			return key;
		}

		internal static void LocalizeForm(Control frm, IContainer components)
		{
			if (_htForms == null)
				InitTables();
			// Forms are matched by Control.Name; a form with no table entry is left untouched.
			if (_htForms != null && _htForms.Contains(frm.Name))
			{
				Hashtable ht = (Hashtable)_htForms[frm.Name];
				LocalizeControl(frm, components, ht);
			}
		}

		/// <summary>
		/// Localizes a control (and its children) given the control, components, and the hashtable
		/// mapping values to their localized counterparts.
		/// </summary>
		internal static void LocalizeControl(Control ctl, IContainer components, Hashtable ht)
		{
			// Text should be always localized.
			string s = Lookup(ctl.Text, ht);
			if (s != null)
				ctl.Text = s;
			if (ctl.ContextMenu!=null)
			{
				LocalizeContextMenuItems(ctl.ContextMenu.MenuItems, ht);
			}

			// Every ToolTip component in the container is checked, so a control registered with
			// several tooltips gets each one translated.
			if (components != null)
			{
				// find tooltip for the control
				foreach (Component comp in components.Components)
				{
					ToolTip toolTip = null;
					if (comp is ToolTip)
						toolTip = (ToolTip)comp;
					if (toolTip != null)
					{
						s = toolTip.GetToolTip(ctl);
						s = Lookup(s, ht);
						if (s != null)
							toolTip.SetToolTip(ctl, s);
					}
				}
			}

			// custom processing for some controls
			if (ctl is LinkLabel)
			{
				// localize LinkSpans (if any...), and set LinkArea to first instance of <>-marked text
				s = ctl.Text;
				LinkLabel link = null;
				if (ctl is LinkLabel)
					link = (LinkLabel)ctl;
				int i = s.IndexOf('<');
				int j = s.IndexOf('>');
				// Only a '<' that comes before a '>' marks a link; otherwise the whole text
				// becomes the link. For "See <help> now", i=4 and j=9, so after removing the
				// markers the link covers "help" at index 4, length 4.
				if (i > -1 && j > -1 && j > i)
				{
					s = s.Replace("<", "");
					s = s.Replace(">", "");
					link.Text = s;
					link.LinkArea = new LinkArea(i, j - i - 1);
				}
				else
					link.LinkArea = new LinkArea(0, s.Length);
			}
			if (ctl is ToolBar)
			{
				foreach (ToolBarButton tbb in ((ToolBar)ctl).Buttons)
				{
					s = Lookup(tbb.Text, ht);
					if (s != null)
						tbb.Text = s;
					s = Lookup(tbb.ToolTipText, ht);
					if (s != null)
						tbb.ToolTipText = s;
				}
			}
			if (ctl is TabPage)
			{
				// localize TabPage.ToolTipText...
				TabPage tp = null;
				if (ctl is TabPage)
					tp = (TabPage)ctl;
				s = Lookup(tp.ToolTipText, ht);
				if (s != null)
					tp.ToolTipText = s;
			}
			// localize everybody else
			foreach (Control child in ctl.Controls)
			{
				// Recurses into every child with the same table, so nested controls resolve keys
				// from the form's table.
				LocalizeControl(child, components, ht);
			}
		}

		/// <summary>
		/// Localize the items in our hidden ContextMenus...
		/// </summary>
		internal static void LocalizeContextMenuItems(Menu.MenuItemCollection items, Hashtable ht)
		{
			string s;
			foreach(MenuItem item in items)
			{
				s = Lookup(item.Text, ht);
				if (s!=null)
				{
					item.Text = s;
				}
				if (item.MenuItems!=null)
				{
					LocalizeContextMenuItems(item.MenuItems, ht);
				}
			}
		}
		/// <summary>
		/// Returns the lookup value in the hashtable, if present, null otherwise
		/// </summary>
		internal static string Lookup(string key, Hashtable ht)
		{
			// Empty or null text is never looked up and yields null, so callers leave such text
			// unchanged.
			if (key == null || key.Length == 0)
				return null;
			// A missing key returns null because Hashtable's indexer does not throw.
			return (string)ht[key];
		}

		/// <summary>
		/// Initializes the new Hashtables to contain the strings
		/// for the current thread's CurrentUICulture
		/// </summary>
		private static void InitTables()
		{
			// localize the tables
			_htDesc = new Hashtable();
			_htCat = new Hashtable();
			_htGetStr = new Hashtable();
			_htForms = new Hashtable();

			// Table contents depend on the culture name only, for example "en-US".
			string CurrentUICultureName = CurrentUICulture.Name;
			StringTables.InitTables(_htDesc, _htCat, _htGetStr, _htForms, CurrentUICultureName);
		}
	}
	#endregion //C1Localizer

}

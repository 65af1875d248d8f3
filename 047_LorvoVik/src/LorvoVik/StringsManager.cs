using System;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace C1.C1Preview.Localization
{
	/// <summary>
	/// Gives the program's strings. Each string is a static property of a strings class (or of a
	/// class nested in it) and is looked up under its path, e.g. "MainForm.ColHdrProduct", in the
	/// ResourceManager that the strings class holds for the UI culture; the built-in text is used
	/// when there is no resource manager or no such string.
	/// </summary>
	public static class StringsManager
	{
		public static string GetString(MethodBase getter, string defaultValue)
		{
			string key = getter.Name.StartsWith("get_") ? getter.Name.Substring(4) : getter.Name;
			Type top = getter.DeclaringType;
			for (; top.DeclaringType != null; top = top.DeclaringType)
				key = top.Name + "." + key;
			PropertyInfo rmProp = top.GetProperty("ResourceManager", BindingFlags.Public | BindingFlags.Static);
			ResourceManager rm = rmProp == null ? null : rmProp.GetValue(null, null) as ResourceManager;
			string value = null;
			if (rm != null)
			{
				PropertyInfo cultureProp = top.GetProperty("UICulture", BindingFlags.Public | BindingFlags.Static);
				value = rm.GetString(key, cultureProp == null ? null : cultureProp.GetValue(null, null) as System.Globalization.CultureInfo);
			}
			return value ?? defaultValue;
		}

		/// <summary>
		/// Applies the strings of the class nested in <paramref name="strings"/> that is named like
		/// <paramref name="formType"/> to the form: a string named like a control or menu item of the
		/// form becomes its text, and a string "TT_name" the tooltip of control "name" (in the
		/// form's first ToolTip).
		/// </summary>
		public static void LocalizeControl(Type strings, Control form, Type formType)
		{
			Type table = strings.GetNestedType(formType.Name, BindingFlags.Public);
			if (table == null)
				return;
			ToolTip toolTip = null;
			foreach (FieldInfo fi in formType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
			{
				if (toolTip == null && typeof(ToolTip).IsAssignableFrom(fi.FieldType))
					toolTip = fi.GetValue(form) as ToolTip;
			}
			foreach (PropertyInfo pi in table.GetProperties(BindingFlags.Public | BindingFlags.Static))
			{
				if (pi.PropertyType != typeof(string))
					continue;
				bool isTip = pi.Name.StartsWith("TT_");
				string name = isTip ? pi.Name.Substring(3) : pi.Name;
				FieldInfo field = formType.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				object target = field == null ? null : field.GetValue(form);
				string text = (string)pi.GetValue(null, null);
				if (isTip && toolTip != null && target is Control)
					toolTip.SetToolTip((Control)target, text);
				else if (!isTip && target is Control)
					((Control)target).Text = text;
				else if (!isTip && target is ToolStripItem)
					((ToolStripItem)target).Text = text;
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Markup;

namespace C1.Util.Localization
{
    /// <summary>
    /// Localized version of the DescriptionAttribute.
    /// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal class C1DescriptionAttribute : System.ComponentModel.DescriptionAttribute
	{
		string _key;

		public C1DescriptionAttribute(string key)
			: base(key)
		{
			_key = key;
		}

		public C1DescriptionAttribute(string key, string description)
		{
			_key = key;
            base.DescriptionValue = description;
		}

		public override string Description
		{
			get
			{
				// The localized text is looked up once; the key is nulled afterwards, so later
				// reads return the cached value even if no translation was found.
				if (_key != null)
				{
					var s = C1Localizer.GetStringDescription(_key);
					if (s != null)
						base.DescriptionValue = s;
					_key = null; 
				}
				return base.Description;
			}
		}
    }

    /// <summary>
    /// Localized version of the CategoryAttribute.
    /// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal class C1CategoryAttribute : System.ComponentModel.CategoryAttribute
	{
		string _value;

		public C1CategoryAttribute(string name)
			: base(name)
		{
		}

		protected override string GetLocalizedString(string value)
		{
			// Falls back to the raw category name when no localized category exists.
			return _value ?? C1Localizer.GetStringCategory(value) ?? value;
		}
	}


	/// <summary>
	/// Localizer class that supports the lookup of strings used in the product's
	/// interface.
	/// </summary>
	internal class C1Localizer
	{
		// hashtables containing all the string translations.
		static Dictionary<string, string> _htDesc = null;	// descriptions for design time
		static Dictionary<string, string> _htCat = null;	// categories for design time
		static Dictionary<string, string> _htGetStr = null;	// rest of the strings
		static Dictionary<string, Dictionary<string, string>> _htForms = null;	// AboutForm and LicensingForm

		// culture we're currently using when initializing the string tables.
		internal static CultureInfo CurrentUICulture = CultureInfo.CurrentCulture;

		public static ResourceManager GetLocalizedResourceManager(Assembly ctlAsm)
		{
			// Find the resourceset name - normally the item is the first name
			return GetLocalizedResourceManager(ctlAsm, ctlAsm.FullName.Split(',')[0]);
		}

		// given an assembly, monkey with the assembly name and the resource name to get
		// the assembly/resource name for the equivalent localized component.
		public static System.Resources.ResourceManager GetLocalizedResourceManager(Assembly ctlAsm, string resourceSetName)
		{
			// Without a running application there is no application assembly to search, so no
			// manager is returned.
			if (Application.Current != null)
			{
				// Get the namespace of this class' assembly.
				Assembly localAsm = Application.Current.GetType().Assembly;

				// Need to build assembly names of the form
				// Namespace.Resources.resourceManager
				string urlResourceSetName = String.Format(
					"{0}.Resources.{1}",
					Application.Current.GetType().Namespace,
					resourceSetName);

				// Need to build assembly names of the form
				// Namespace.Resources.resourceManager
				string controlAssemblyName = ctlAsm.FullName.Split(',')[0];
				// fix assembly versions
				controlAssemblyName = Regex.Replace(controlAssemblyName, "\\.\\d", "");
				string controlResourceSetName = String.Format(
					"{0}.Resources.{1}",
					controlAssemblyName,
					resourceSetName);

				// Create two resource managers - referencing the .exe embedded strings
				// if those exist, referencing the library embedded strings otherwise.
				ResourceManager resourceManagerUrl, resourceManagerControl;
				resourceManagerUrl = new ResourceManager(urlResourceSetName, localAsm);
				resourceManagerControl = new ResourceManager(controlResourceSetName, ctlAsm);

				// To look for the proper localized resource set, iterate through the
				// parent cultures of the current UI culture from most to least specific


                CultureInfo ci = CultureInfo.CurrentUICulture;
                // Walks from the current UI culture up through its parents; at each level the
                // application resources are tried before the control library's.
                for (CultureInfo Loc = ci; Loc != null; Loc = GetParent(Loc))
				{
					// if hit the invariant culture, retrieve the neutral resources
					if (Loc == CultureInfo.InvariantCulture)
					{
						// At the invariant culture only the application's neutral resources are
						// accepted, and null is returned if they are absent.
						try
						{
							// check for an exact culture match at each parent.  Return null
							// instead of throwing exceptions if not found.
							ResourceSet resourceSetUrl = resourceManagerUrl.GetResourceSet(
								ci, true, true);
							if (resourceSetUrl != null)
								return resourceManagerUrl;
						}
						catch { }
						return null;
					}

					// first look for a matching resource in the .exe (application) assembly
                    if (resourceManagerUrl != null)
                    {
                        try
                        {
                            // check for an exact culture match at each parent.  Return null
                            // instead of throwing exceptions if not found.
                            ResourceSet resourceSetUrl = resourceManagerUrl.GetResourceSet(
                                        Loc, true, false);
                            if (resourceSetUrl != null)
                                return resourceManagerUrl;
                        }
                        catch { }
                    }
                    // next look for a matching resource in the control's class library
					if (resourceManagerControl != null)
					{
						try
						{
							// check for an exact culture match at each parent.  Return null
							// instead of throwing exceptions if not found.
							ResourceSet resourceSetControl = resourceManagerControl.GetResourceSet(
								Loc, true, false);
							if (resourceSetControl != null)
								return resourceManagerControl;
						}
						catch { }
					}

					// go up to the next parent
					if (Loc == CultureInfo.InvariantCulture)
						break;
				}
			} 

			return null;
		}

		private static CultureInfo GetParent(CultureInfo ci)
		{
			if (ci == null)
				return null;
			CultureInfo parent = ci.Parent;
			// A culture whose parent equals itself is the root, which ends the walk and avoids an
			// endless loop.
			if (ci.Equals(parent))
				return null;
			return parent;
		}

		// return localized string for a particular key.
		// if the key is not found, then return null
		internal static string GetStringDescription(string key)
		{
			// load resource dynamically if not loaded yet.
			if (_htDesc == null)
				InitTables();

			// if the string is found, return it
			if (_htDesc != null && _htDesc.ContainsKey(key))
				return _htDesc[key];

			// otherwise, return null
			return null;
		}

		// return localized category for a particular key.
		// if the key is not found, then return null
		internal static string GetStringCategory(string key)
		{
			// load resource dynamically if not loaded yet.
			if (_htCat == null)
				InitTables();

			// if the string is found, return it
			if (_htCat != null && _htCat.ContainsKey(key))
				return _htCat[key];

			// otherwise, return null
			return null;
		}

		// retrieve string from appropriate table, reading in the
		// tables if necessary.
		internal static string GetString(string key)
		{
			// load resource dynamically if not loaded yet.
			if (_htGetStr == null)
				InitTables();

			// if the string is found, return it
			if (_htGetStr != null && _htGetStr.ContainsKey(key))
				return _htGetStr[key];

			// otherwise, return the key
			return key;
		}

		internal static string GetFormString(string formName, string key)
		{
			// load resource dynamically if not loaded yet.
			if (_htForms == null)
				InitTables();

			// if the string is found, return it
			if (_htForms != null && _htForms.ContainsKey(formName) && _htForms[formName] != null && _htForms[formName].ContainsKey(key))
				return _htForms[formName][key];

			// otherwise, return the key
			return key;
		}

		internal static string GetAboutString(string key)
		{
			return GetFormString("AboutForm", key);
		}

		internal static string GetLicString(string key)
		{
			return GetFormString("LicensingForm", key);
		}

		// initialize our hashtables
		private static void InitTables()
		{
			// build hashtable out of invariant strings.
			_htDesc = new Dictionary<string, string>();
			_htCat = new Dictionary<string, string>();
			_htGetStr = new Dictionary<string, string>();
			_htForms = new Dictionary<string, Dictionary<string, string>>();
			string locale = CurrentUICulture.Name;
			StringTables.InitTables(_htDesc, _htCat, _htGetStr, _htForms, locale);
		}
	}
}

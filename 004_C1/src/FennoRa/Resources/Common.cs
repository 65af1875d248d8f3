using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Text;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Diagnostics;

namespace FennoRa.Resources
{
	// Strongly typed resources for each assembly.
	public class Common<R> where R: Common<R>, new()
	{
		static System.Resources.ResourceManager _resMgrC1;
		static System.Resources.ResourceManager _resMgrApp;

		public static S ResourceManager
		{
			get
			{
				{
					if (_resMgrC1 == null)
					{
						Assembly assemblyC1 = typeof(R).Assembly;

						string rootName = assemblyC1.FullName.Split(',')[0];
						// fix rootName not matching resource file
						rootName = Regex.Replace(rootName, @"\.\d", "");

						// Phone namespaces are odd:
						// assembly: C1.Phone.Gauge
						// namespace C1.Phone.Gauge
						string resNamespace = typeof(R).Namespace.Replace("Silverlight", "Phone");
						string resFilename = typeof(R).Name.Replace("_", ".");

						_resMgrC1 = new ResourceManager(resNamespace + "." + resFilename, typeof(R).Assembly);

#if !NETCORE

						{
							// if the user hasn't localized a C1 resource,
							// fallback to app's resource file
							if (Application.Current != null)
							{
								Assembly assemblyApp = Application.Current.GetType().Assembly;
								string resNamespaceApp = Application.Current.GetType().Namespace + ".Resources." + rootName;
								_resMgrApp = new ResourceManager(resNamespaceApp, assemblyApp);
								if (_resMgrApp != null)
								{
									try
									{
										CultureInfo culture = CultureInfo.CurrentUICulture;
										var rs = _resMgrApp.GetResourceSet(culture, true, true);
										if (rs == null)
											_resMgrApp = null;
									}
									catch
									{
										_resMgrApp = null;
									}
								}
							}
						}
#endif
					}
				}
				return new S();
			}
		}

		public struct S
		{
			public string GetString(string name, CultureInfo culture)
			{
				if (_resMgrApp != null)
				{
					try
					{
						string res = _resMgrApp.GetString(name, culture);
						if (res != null)
							return res;
					}
					catch { }
				}

				return _resMgrC1.GetString(name, culture);
			}
		}
	}

	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	public class FennoRa : Common<FennoRa>
	{

		private static global::System.Globalization.CultureInfo resourceCulture;

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Globalization.CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		public static string Cancel
		{
			get { return Common<FennoRa>.ResourceManager.GetString("Cancel", resourceCulture); }
		}

		public static string Close
		{
			get { return Common<FennoRa>.ResourceManager.GetString("Close", resourceCulture); }
		}

		public static string CloseGlobal
		{
			get { return Common<FennoRa>.ResourceManager.GetString("CloseGlobal", resourceCulture); }
		}

		public static string Menu
		{
			get { return Common<FennoRa>.ResourceManager.GetString("Menu", resourceCulture); }
		}

		public static string Next
		{
			get { return Common<FennoRa>.ResourceManager.GetString("Next", resourceCulture); }
		}

		public static string No
		{
			get { return Common<FennoRa>.ResourceManager.GetString("No", resourceCulture); }
		}

		public static string OK
		{
			get { return Common<FennoRa>.ResourceManager.GetString("OK", resourceCulture); }
		}

		public static string Pin
		{
			get { return Common<FennoRa>.ResourceManager.GetString("Pin", resourceCulture); }
		}

		public static string Previous
		{
			get { return Common<FennoRa>.ResourceManager.GetString("Previous", resourceCulture); }
		}

		public static string SelectAFile
		{
			get { return Common<FennoRa>.ResourceManager.GetString("SelectAFile", resourceCulture); }
		}

		public static string UnPin
		{
			get { return Common<FennoRa>.ResourceManager.GetString("UnPin", resourceCulture); }
		}

		public static string Yes
		{
			get { return Common<FennoRa>.ResourceManager.GetString("Yes", resourceCulture); }
		}
	}
}

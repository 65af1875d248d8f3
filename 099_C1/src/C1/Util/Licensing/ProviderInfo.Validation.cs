using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

namespace C1.Util.Licensing
{
	/// <summary>
	/// Static licence checks shared by the suite's controls and their designers.
	/// </summary>
	public partial class ProviderInfo
	{
		// registry key where a licensed installation keeps its design-time keys, one value per product code
		private const string DesigntimeKeysPath = @"Software\VelteNor\Licenses";
		private static List<Type> _naggedTypes = new List<Type>();

		/// <summary>
		/// Checks the runtime licence of a type: the key that a licensed build saves in the
		/// application's licence resources. Nags once per type at run time when there is none.
		/// </summary>
		public static LicenseInfo Validate(Type type, object instance)
		{
			string key = null;
			if (LicenseManager.CurrentContext != null)
			{
				key = LicenseManager.CurrentContext.GetSavedLicenseKey(type, null);
			}
			LicenseInfo li = new LicenseInfo(type, IsProductKey(type, key) ? key : null);
			if (!li.IsValid && instance != null && !IsDesignMode(instance) && !_naggedTypes.Contains(type))
			{
				_naggedTypes.Add(type);
				string msg = "Evaluation version.\r\nThis dialog will not be shown if you rebuild your application using a licensed version of the product.";
				MessageBox.Show(msg, GetTitle(type));
			}
			return li;
		}

		/// <summary>
		/// Checks the design-time licence of a type: the key that a licensed installation keeps
		/// in the current user's registry under the product's code.
		/// </summary>
		public static LicenseInfo ValidateDesigntime(Type type, object instance)
		{
			string key = null;
			using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(DesigntimeKeysPath))
			{
				if (rk != null)
				{
					foreach (C1ProductInfoAttribute info in type.Assembly.GetCustomAttributes(typeof(C1ProductInfoAttribute), true))
					{
						key = rk.GetValue(info.ProductCode) as string;
						if (IsProductKey(type, key))
						{
							break;
						}
						key = null;
					}
				}
			}
			return new LicenseInfo(type, key);
		}

		/// <summary>
		/// Gets the suite's type that a component is (or derives from).
		/// </summary>
		public static Type GetC1Type(object component)
		{
			Type type = component as Type ?? component.GetType();
			for (Type t = type; t != null; t = t.BaseType)
			{
				if (t.Assembly.IsDefined(typeof(C1ProductInfoAttribute), true) || t.Namespace != null && (t.Namespace.StartsWith("C1.") || t.Namespace.StartsWith("FennoRa")))
				{
					return t;
				}
			}
			return type;
		}

		/// <summary>
		/// Shows the product's about box with its version and licence state.
		/// </summary>
		public static void ShowAboutBox(object instance)
		{
			ShowAboutBox(GetC1Type(instance), instance, true);
		}

		public static void ShowAboutBox(Type type, object instance, bool designTime)
		{
			LicenseInfo li = designTime ? ValidateDesigntime(type, instance) : Validate(type, null);
			string text = string.Format("{0}\r\nVersion {1}\r\n\r\n{2}", GetTitle(type), type.Assembly.GetName().Version,
				li.IsValid ? "Licensed version." : "Evaluation version.\r\nNo licence for this product was found on this machine.");
			MessageBox.Show(text, "About " + type.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		// a key is valid when it decodes to a product code that the type's assembly carries
		private static bool IsProductKey(Type type, string key)
		{
			string licInfo = string.IsNullOrEmpty(key) ? null : Decrypt(key);
			string[] parts = licInfo == null ? new string[0] : licInfo.Split('\t');
			if (parts.Length >= 4 && parts[0].Length == 2)
			{
				foreach (C1ProductInfoAttribute info in type.Assembly.GetCustomAttributes(typeof(C1ProductInfoAttribute), true))
				{
					if (info.ProductCode == parts[0]) return true;
				}
			}
			return false;
		}

		private static bool IsDesignMode(object instance)
		{
			Component c = instance as Component;
			return c != null && c.Site != null && c.Site.DesignMode;
		}

		private static string GetTitle(Type type)
		{
			foreach (AssemblyTitleAttribute t in type.Assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), true))
			{
				return t.Title;
			}
			return type.Assembly.GetName().Name;
		}
	}

	/// <summary>
	/// The result of a licence check.
	/// </summary>
	public class LicenseInfo
	{
		internal LicenseInfo(Type type, string key)
		{
			Type = type;
			License = key == null ? null : new ProductLicense(key);
		}

		public Type Type { get; private set; }

		/// <summary>
		/// Gets the licence that was found, or null.
		/// </summary>
		public ProductLicense License { get; private set; }

		public bool IsValid
		{
			get { return License != null; }
		}
	}

	/// <summary>
	/// A product licence; its runtime key is what a licensed control carries at run time.
	/// </summary>
	public class ProductLicense
	{
		internal ProductLicense(string runtimeKey)
		{
			RuntimeKey = runtimeKey;
		}

		public string RuntimeKey { get; private set; }
	}
}

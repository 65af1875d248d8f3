using System;
using System.Text;
using System.Collections;
using System.Resources;
using System.Globalization;
using System.Threading;
using System.Reflection;
using System.Web;

namespace C1.Web.iPhone.Localization
{
	/// <summary>
	/// Resource loader that provides unified entry point for C1WebUI's resources (strings, images, ...).
	/// NOTE: This is internal class and is not supposed for direct use.
	/// </summary>
	public class C1ResourceLoader
	{
		/// <summary>
		/// Static and shared across all loaders and threads; it remembers cultures whose global
		/// resources failed. Hashtable allows one writer with many readers.
		/// </summary>
		private static Hashtable _resourceManagers = new Hashtable();
		private IResLoader _globalResourceStrategy;
		private IResLoader _embededResourceStrategy;

		private readonly string _baseName;
		private readonly Assembly _assembly;

		/// <summary>
		/// Initializes new instance of <see cref="C1ResourceLoader"/> using specified assembly qualied name as parameter.
		/// </summary>
		public C1ResourceLoader()
		{
			_baseName = "C1.Web.iPhone.Localization.Resources.C1iPhone";
			_assembly = Assembly.GetExecutingAssembly();

			Initialize();
		}

		/// <summary>
		/// Initializes new instance of <see cref="C1ResourceLoader"/> using specified assembly qualied name as parameter.
		/// </summary>
		public C1ResourceLoader(string baseName, Assembly assembly)
		{
			_baseName = baseName;
			_assembly = assembly;

			Initialize();
		}

		private void Initialize()
		{
			// The class key is the last dotted part of the base name. Example:
			// "C1.Web.iPhone.Localization.Resources.C1iPhone" gives "C1iPhone". A name with no dot
			// gives LastIndexOf -1, so Substring(-1) throws.
			_globalResourceStrategy = new GlobalResourceStrategy(_baseName.Substring(_baseName.LastIndexOf('.')).TrimStart('.'));
			_embededResourceStrategy = new ResXResourceStrategy(_baseName, _assembly);
		}

		/// <summary>
		/// Gets file or string resource using specified resource key and current ui culture.
		/// </summary>
		/// <param name="resourceKey">Resource key.</param>
		/// <returns></returns>
		public string GetString(string resourceKey)
		{
			return GetString(resourceKey, CultureInfo.CurrentUICulture);
		}

		/// <summary>
		/// Gets file or string resource using specified resource key and <see cref="CultureInfo"/>.
		/// </summary>
		/// <param name="resourceKey">Resource key.</param>
		/// <param name="culture">Specific culture.</param>
		/// <returns></returns>
		public string GetString(string resourceKey, CultureInfo culture)
		{
            // App_GlobalResources entries override the embedded strings; the embedded ones are
            // used only when the global lookup returns null.
            string result = _globalResourceStrategy.GetResource(resourceKey, culture);
			if (result == null)
                result = _embededResourceStrategy.GetResource(resourceKey, culture);
            return result;
		}

		/// <summary>
		/// Create a new <see cref="C1ResourceLoader"/> instance.
		/// </summary>
		/// <param name="baseName">
		/// A root name that is used by the <see cref="C1ResourceLoader"/> to generate resource file names.
		/// </param>
		/// <param name="assembly">
		/// Represents an assembly, which is a reusable, versionable, and self-describing
		/// building block of a common language runtime application.
		/// </param>
		/// <returns>
		/// A new instance of the <see cref="C1ResourceLoader"/> class.
		/// </returns>
		public static C1ResourceLoader GetResourceLoader(string baseName, Assembly assembly)
		{
			return new C1ResourceLoader(baseName, assembly);
		}

		interface IResLoader
		{
			string GetResource(string resourceKey, CultureInfo culture);
		}

		class ResXResourceStrategy : IResLoader
		{
			private readonly ResourceManager _objResManager;

			public ResXResourceStrategy(string baseName, Assembly assembly)
			{
				_objResManager = new ResourceManager(baseName, assembly);
                _objResManager.IgnoreCase = true;
			}

			public string GetResource(string resourceKey, CultureInfo culture)
			{
				// This sets both the UI culture and the formatting culture of the calling thread
				// as a side effect that outlives the call. A null culture here is not checked.
				Thread.CurrentThread.CurrentUICulture = culture;
				Thread.CurrentThread.CurrentCulture = culture;
				return _objResManager.GetString(resourceKey, culture);
			}
		}

		class GlobalResourceStrategy : IResLoader
		{
			private readonly string _classKey;
			public GlobalResourceStrategy(string classKey)
			{
				_classKey = classKey;
			}

			public string GetResource(string resourceKey, CultureInfo culture)
			{
				string result = null;
				string currentCulture = culture == null ?
				CultureInfo.CurrentUICulture.Name :
					culture.Name;

				// Lookups are cached per class key and culture name, and only failures are stored.
				string exists = _resourceManagers[_classKey + currentCulture] as string;
				if (exists == "no")
					return result;

                try
                {
					// Any exception marks the class and culture pair as "no", so later calls skip
					// the global lookup and return null.
					result = (string)HttpContext.GetGlobalResourceObject(_classKey, resourceKey, culture); ;
                }
                catch
                {
					_resourceManagers[_classKey + currentCulture] = "no";
                }
				return result;
			}
		}
	}
}

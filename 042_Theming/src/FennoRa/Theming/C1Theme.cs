using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Windows;
using FennoRa.Theming.Primitives;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace FennoRa.Theming
{
    /// <summary>
    /// Base class for all C1 Themes.
    /// </summary>
	public abstract class C1Theme : Theme
	{
		#region constructors

        /// <summary>
        /// Overridden. Initializes a new instance of the <see cref="C1Theme"/> class.
        /// </summary>
        /// <param name="resAssembly">Assembly containing the theme.</param>
        /// <param name="themeName">Name of the theme.</param>
		public C1Theme(Assembly resAssembly, string themeName) :
			base(Merge(resAssembly, C1ResName(themeName), resAssembly, MSResName(themeName), null, string.Empty))
		{
			Initialize();
		}

        /// <summary>
        /// Overridden. Initializes a new instance of the <see cref="C1Theme"/> class.
        /// </summary>
        /// <param name="resAssembly">Assembly containing the theme.</param>
        /// <param name="themeName">Name of the theme.</param>
        /// <param name="assemblyOverrides">Assembly containing the overrides.</param>
        /// <param name="customOverrides">The override text.</param>
		public C1Theme(Assembly resAssembly, string themeName, Assembly assemblyOverrides, string customOverrides)
			: base(Merge(resAssembly, C1ResName(themeName), resAssembly, MSResName(themeName), assemblyOverrides, customOverrides))
		{
			Initialize();
		}

        /// <summary>
        /// Overridden. Initializes a new instance of the <see cref="C1Theme"/> class.
        /// </summary>
        /// <param name="assemblyName">Name of the assembly containing the theme.</param>
        /// <param name="themeUri">URI where the theme is located.</param>
        /// <param name="assemblyOverrides">Assembly containing the overrides.</param>
        /// <param name="customOverrides">The override text.</param>
		public C1Theme(string assemblyName, Uri themeUri, Assembly assemblyOverrides, string customOverrides)
			: base(Merge(assemblyName, themeUri, assemblyOverrides, customOverrides))
		{
			Initialize();
		}

        /// <summary>
        /// Overridden. Initializes a new instance of the <see cref="C1Theme"/> class.
        /// </summary>
        /// <param name="assembly">Assembly containing the theme.</param>
        /// <param name="overridesUri">URI where the overrides are located.</param>
        /// <param name="baseUri">URI where the base theme is located.</param>
		public C1Theme(Assembly assembly, string overridesUri, string baseUri)
			: base(Merge(assembly, overridesUri, assembly, baseUri, null, string.Empty))
		{
			Initialize();
		}

        /// <summary>
        /// Overridden. Initializes a new instance of the <see cref="C1Theme"/> class.
        /// </summary>
        /// <param name="resAssembly">Assembly containing the theme.</param>
        /// <param name="themeName">Name of the theme.</param>
        /// <param name="nsLastName">Name of the namespace.</param>
        /// <param name="assemblyOverrides">Assembly containing the overrides.</param>
        /// <param name="customOverrides">The override text.</param>
		protected C1Theme(Assembly resAssembly, string themeName, string nsLastName,
			Assembly assemblyOverrides, string customOverrides)
			: base(Merge(resAssembly, C1ResName(themeName, nsLastName),
			resAssembly, MSResName(nsLastName), assemblyOverrides, customOverrides))
		{
			Initialize();
		}

		private void Initialize()
		{
			HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
			VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
			HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
			VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;
		}
		#endregion constructors

		#region theme document parts

		const string DefaultGenericLocation = ";component/themes/generic.xaml";
		/// <summary>
		/// Make a filename for the .xaml file containing themes.
		/// This is used when creating themes based on a blend theme (base theme).
		/// </summary>
		static string C1ResName(string themeName)
		{
			return string.Format("{1}.{0}.{0}.xaml", themeName, C1_Theming_Namespace);
		}

		static string C1ResName(string themeName, string nsLastName)
		{
			return string.Format("{0}.{1}.{2}.xaml", C1_Theming_Namespace, nsLastName, themeName);
		}

		internal const string prefix = "FennoRa";

		private const string C1_Theming_Namespace = "FennoRa.Theming";
		private const string MS_Theming_Namespace = "Theme";

		static string MSResName(string themeName)
		{
			return string.Format("{1}.{0}.{2}.xaml", themeName, C1_Theming_Namespace, MS_Theming_Namespace);
		}

		#region MergedC1Assemblies.xaml

		static List<string> _assemblyNames;
		static XDocument _c1GenericsMergedDoc;
		static List<string> _c1MergeErrors;

		static C1Theme()
		{
			_assemblyNames = new List<string>
			{
				#if !CLOUD
				prefix,
				"FennoRa.DataGrid",
				"FennoRa.DateTimeEditors",
				"FennoRa.Docking",
				"FennoRa.Extended",
				"FennoRa.Gauge",
				"FennoRa.Maps",
				"FennoRa.MediaPlayer",
				"FennoRa.OutlookBar",
				"FennoRa.PdfViewer",
				"FennoRa.ReportViewer",
				"FennoRa.RichTextBox",
				"FennoRa.RichTextBox.Toolbar",
				"FennoRa.Schedule",
				"FennoRa.TileView",
				"FennoRa.Toolbar",
				#endif
				"FennoRa.Chart",
				"FennoRa.FlexGrid.4",
			};
			_inheritedTypes = new Collection<Type>();

			var session = new ThemingSession();
			foreach (var assemblyName in _assemblyNames)
			{
				var doc = GetDocumentFromApplication(assemblyName, DefaultGenericLocation);
				if (doc != null)
					session.Add(doc, assemblyName, assemblyName);
			}

			_c1GenericsMergedDoc = session.MergedDocument;
			_c1MergeErrors = session.Errors;
		}
		#endregion

		#region combine/overlay

		/// <summary>Gets an input stream containing a XAML resource dictionary
		/// that merges the theme at the specified URI with the generic resources
		/// of the control assemblies.
		/// </summary>
		static Stream Merge(string assemblyName, Uri themeUri, Assembly resAssembly3, string name3)
		{
			Stream resStream = MiscUtils.GetApplicationResourceStream(themeUri);
			StreamReader resReader = new StreamReader(resStream);
			XDocument customOverrides = XDocument.Load(resReader);
			var session = new ThemingSession();
			session.Add(customOverrides, "MergedDictionary", assemblyName);
			if (resAssembly3 != null)
				AddParts(session, new List<C1ThemePart> { new C1ThemePart { Assembly = resAssembly3, UriSource = name3 } });
			var s = Merge(session);
			string all = session.MergedDocument.ToString();
			return s;
		}


		static Stream Merge(Assembly resAssembly1, string name1, Assembly resAssembly2,
		string name2, Assembly resAssembly3, string name3)
		{
			var cp = new C1ThemeParts { After = new List<C1ThemePart>(), Before = new List<C1ThemePart>() };
			if (resAssembly1 != null)
				cp.After.Add(new C1ThemePart { Assembly = resAssembly1, UriSource = name1 });

			if (resAssembly2 != null)
				cp.Before.Add(new C1ThemePart { Assembly = resAssembly2, UriSource = name2 });
			if (resAssembly3 != null)
				cp.After.Add(new C1ThemePart { Assembly = resAssembly3, UriSource = name3 });


			return Merge(cp);
		}
		static Stream Merge(C1ThemeParts parts)
		{
			ThemingSession session = new ThemingSession();

			AddParts(session, parts.Before);


			
			session.Add(_c1GenericsMergedDoc, string.Format("{0}.{1}", typeof(C1Theme).Name, "MergedC1Assemblies"), string.Empty);

			AddParts(session, parts.After);

			return Merge(session);
		}
		#endregion combine/overlay
        /// <summary>
        /// Merge the specified session.
        /// </summary>
        /// <param name="session">The merge session.</param>
        /// <returns>The merged stream.</returns>
		static Stream Merge(MergeSession session)
		{
			XDocument md = session.MergedDocument;
			MemoryStream s = md.ToMemoryStream();
			var errs = new List<string>(_c1MergeErrors);
			errs.AddRange(session.Errors);
			OnLoadingError(errs,null);
			foreach (string err in errs)
				Debug.WriteLine(err);

			return s;
		}


        /// <summary>
        /// Add the specified parts.
        /// </summary>
        /// <param name="session">The merge session.</param>
        /// <param name="list">The list of parts.</param>
		static void AddParts(MergeSession session, List<C1ThemePart> list)
		{
			foreach (var part in list)
			{
				XDocument doc = GetDocument(part.Assembly, part.UriSource);
				if (doc != null)
					session.Add(doc, part.Assembly.FullName, part.Assembly.FullName.Split(',')[0]);
			}
		}
        /// <summary>
        /// Get the document from the application.
        /// </summary>
        /// <param name="assemblyName">Assembly name of the document.</param>
        /// <param name="resource">URI of the document.</param>
		static XDocument GetDocumentFromApplication(string assemblyName, string resource)
		{
			Stream resStream = MiscUtils.GetApplicationResourceStream(new Uri(assemblyName + resource, UriKind.Relative));
			return resStream == null ? null : resStream.Load();
		}

        /// <summary>
        /// Gets the document.
        /// </summary>
        /// <param name="assembly">Assembly containing the document.</param>
        /// <param name="resourceName">URI of the document.</param>
		static XDocument GetDocument(Assembly assembly, string resourceName)
		{
			using (var ms = assembly.GetManifestResourceStream(resourceName))
			{
				if (ms == null)
				{
					throw new C1ResourceNotFoundException(
						string.Format(CultureInfo.CurrentCulture, "Resource not found at {0}", resourceName),
						new Uri(resourceName, UriKind.Relative));
				}
				return ms.Load();
			}
		}


		#endregion


		#region Application:  Apply theme per Element

		/// <summary>
		/// Gets the first theme resources that are currently applied to a specified element.
		/// </summary>
		/// <param name="element">The element whose theme resources are being evaluated.</param>
		/// <returns>The first theme resources that are currently applied to the element.</returns>
		public static ResourceDictionary GetCurrentThemeResources(FrameworkElement element)
		{
			var rd = element.Resources.MergedDictionaries.FirstOrDefault();
			var copy = new ResourceDictionary();
			foreach (var key in rd.Keys)
				copy.Add(key, rd[key]);
			return copy;
		}

		/// <summary>
		/// Applies a theme to a specified element by replacing the existing ResourceDictionary with a new one.
		/// </summary>
		/// <param name="element">The element to assign the theme.</param>
		/// <param name="value">The <see cref="ResourceDictionary"/> containing the resources.</param>
		public static void ApplyTheme(FrameworkElement element, ResourceDictionary value)
		{
			element.Resources.MergedDictionaries.Clear();
			element.Resources.MergedDictionaries.Add(value);
		}

		/// <summary>
		/// Applies a theme to a specified element by replacing the existing ResourceDictionary with a new one.
		/// </summary>
		/// <param name="element">The element to assign the theme.</param>
		/// <param name="theme">The theme object containing the resources.</param>
		public static void ApplyTheme(FrameworkElement element, Theme theme)
		{
			ApplyTheme(element, GetCurrentThemeResources(theme));
		}

		/// <summary>
		/// Applies a theme to a specified element by replacing the existing ResourceDictionary with a new one.
		/// </summary>
		/// <param name="element">The element to assign the theme.</param>
		public void Apply(FrameworkElement element)
		{
			ApplyTheme(element, this);
		}
		#endregion Application:  Apply theme per Element




				#region error recovery
		internal static void OnLoadingError(IList<string> errors, C1Theme source)
		{
			if (LoadingError != null)
				LoadingError(source, new C1ThemeLoadingErrorEventArgs { Errors = errors, Theme = null });
		}
		/// <summary>
        /// Occurs when theme loading error occurs.
        /// </summary>
		public static event EventHandler<C1ThemeLoadingErrorEventArgs> LoadingError;


        static Collection<Type> _inheritedTypes;
		/// <summary>
        /// Gets a collection that contains the types whose styles can be inherited. 
        /// </summary>
		public static Collection<Type> InheritedTypes { get { return _inheritedTypes; } }

		#endregion error recovery
	}
	/// <summary>
    /// Provides data for the <see cref="C1Theme.LoadingError"/> event.
    /// </summary>
	public class C1ThemeLoadingErrorEventArgs : EventArgs
	{
        /// <summary>
        /// Gets an IList of error message strings that occurred during the event.
        /// </summary>
		[SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Don't know how to define a serializable public field that is a type of list."), SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "It should be possible to set a list of errors.")]
		public IList<string> Errors { get; internal set; }

        /// <summary>
        /// Gets the theme the event is associated with.
        /// </summary>
		public C1Theme Theme { get; internal set; }
	}
	internal struct C1ThemeParts
	{
		public List<C1ThemePart> After { get; set; }

		public List<C1ThemePart> Before { get; set; }
	}
	/// <summary>
    /// Represents a single Theme Part to be merged when creating a custom theme.
    /// Stores the UriSource of the Theme Part and the assembly where it is located.
    /// </summary>
	public struct C1ThemePart
	{
        /// <summary>
        /// Gets or sets the assembly where the theme part is located.
        /// </summary>
		public Assembly Assembly { get; set; }

        /// <summary>
        /// Gets or sets the URI of the theme path.
        /// </summary>
		public String UriSource { get; set; }
	}
}

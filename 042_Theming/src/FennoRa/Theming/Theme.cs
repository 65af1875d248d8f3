using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Resources;
using FennoRa.Theming.Properties;


namespace FennoRa.Theming
{
	/// <summary>
	/// Provides a base class for themes. Themes are <see cref="ResourceDictionary" />
	/// objects that define the look of a control.
	/// </summary>
	public abstract class Theme : ContentControl
	{
		string _xamlCopy;


		Theme()
		{
		}

		/// <summary>
		/// Initializes a new instance of a theme by specifying a resource stream from the
		/// current application.
		/// </summary>
		/// <param name="themeAssembly">
		/// The assembly in which the theme resource is located.
		/// </param>
		/// <param name="themeResourceName">
		/// The name of the theme resource as defined in themeAssembly.
		/// </param>
		protected Theme(Assembly themeAssembly, string themeResourceName)
			: this()
		{
			// Checked up front: a null assembly is reported as an argument error, not a null
			// reference inside the resource lookup.
			if (themeAssembly == null)
				throw new ArgumentNullException("themeAssembly");

			using (Stream resourceStream = themeAssembly.GetManifestResourceStream(themeResourceName))
			{
				// GetManifestResourceStream returns null for an unknown name, so a missing theme
				// is reported here as a resource-not-found error.
				if (resourceStream == null)
				{
					throw new C1ResourceNotFoundException(
						string.Format(
							System.Globalization.CultureInfo.CurrentCulture,
							FennoRa.Theming.Properties.Resources.Theme_ResourceNotFound,
							themeResourceName),
						new Uri(themeResourceName, UriKind.Relative));
				}

				LoadTheme(resourceStream);
			}
		}

		/// <summary>
		/// Initializes a new instance of a theme by providing the theme as a stream.
		/// </summary>
		/// <param name="themeResourceStream">
		/// Theme resource represented as a stream.
		/// </param>
		protected Theme(Stream themeResourceStream)
			: this()
		{
			// A null stream is reported as an argument error here, before LoadTheme would fail on
			// it.
			if (themeResourceStream == null)
				throw new ArgumentNullException("themeResourceStream");

			LoadTheme(themeResourceStream);
		}

		void LoadTheme(Stream themeResourceStream)
		{
			// LoadTheme takes ownership of the stream: it is disposed here, so callers must not
			// read it afterwards.
			using (var stream = themeResourceStream)
			{
				// The parsed XAML text is kept so GetNewResourceDictionary can rebuild independent
				// copies later.
				_xamlCopy = ResourceParser.ParseXaml(stream, true);

				// and load the stuff...
				var rd = System.Windows.Markup.XamlReader.Parse(_xamlCopy) as ResourceDictionary;
				Resources.MergedDictionaries.Add(rd);
			}
		}



		/// <summary>
		/// The prefix used for the theming xml namespace.
		/// </summary>
		static readonly string vsPrefix = "c1thpr";

		/// <summary>
		/// Regular Expression to match a visual state or visual transition tag.
		/// </summary>
		static readonly Regex vsRegex = new Regex(@"(?<tagAndStart>\<\/?\s*)(?<tagAndRest>(VisualState|VisualTransition).*?\/?\>)");


		/// <summary>
		/// Regular Expression Replacement String.
		/// </summary>
		static readonly string vsRegexRepl = @"${tagAndStart}" + vsPrefix + @":${tagAndRest}";

		/// <summary>
		/// Returns a new copy of the theme. Used when clients want to modify themes without
		/// destroying the main copy
		/// </summary>
		public ResourceDictionary GetNewResourceDictionary()
		{
			// With no stored XAML text, an empty dictionary is returned instead of null.
			if (string.IsNullOrEmpty(_xamlCopy))
				return new ResourceDictionary();
			// Each call parses the stored text again, so changes to the result never reach this
			// theme's own resources.
			return System.Windows.Markup.XamlReader.Parse(_xamlCopy) as ResourceDictionary;
		}
	}




}

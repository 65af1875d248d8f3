using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using FennoRa.Theming;
using Xunit;

namespace FennoRaTheming.Tests
{
	// C1Theme (part 042) as an application meets it: its static constructor reads each listed control
	// assembly's themes/generic.xaml as text and merges them, and each theme merges its own dictionaries
	// around that. The built assemblies stand beside the tests; PresentationFramework/ answers the WPF
	// resource and type lookups (see its Types.cs).
	public class ThemeMergeTests
	{
		private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
		private static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
		private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static;

		private static T Field<T>(string name)
		{
			return (T)typeof(C1Theme).GetField(name, Private).GetValue(null);
		}

		// the type a style targets, with the namespace that its prefix stands for
		private static XName Target(XElement style)
		{
			string[] parts = style.Attribute("TargetType").Value.Split(':');
			return parts.Length == 2 ? style.GetNamespaceOfPrefix(parts[0]) + parts[1] : Presentation + parts[0];
		}

		private static IEnumerable<XElement> ImplicitStyles(XDocument doc)
		{
			return doc.Root.Elements(Presentation + "Style").Where(s => s.Attribute(X + "Key") == null);
		}

		// what a style sets: its base style and setters
		private static IEnumerable<string> Setters(XElement style)
		{
			return new[] { (string)style.Attribute("BasedOn") }
				.Concat(style.Elements().Select(s => (string)s.Attribute("Property") + "=" + (string)s.Attribute("Value")));
		}

		[Fact]
		public void EveryListedAssemblysGenericXamlIsMerged()
		{
			List<string> listed = Field<List<string>>("_assemblyNames");
			XDocument merged = Field<XDocument>("_c1GenericsMergedDoc");

			Assert.Empty(Field<List<string>>("_c1MergeErrors"));
			var styled = new HashSet<string>(merged.Root.Elements().Where(e => e.Attribute("TargetType") != null)
				.Select(e => Target(e).NamespaceName.Split(new[] { ";assembly=" }, StringSplitOptions.None).Last()));
			// no part holds FennoRa.Maps, and the report viewer is built into FennoRa.PdfViewer
			Assert.Equal(new[] { "FennoRa.Maps", "FennoRa.ReportViewer" }, listed.Where(n => !styled.Contains(n)));
		}

		[Fact]
		public void ThemesStyleTheControlsInTheirOwnColours()
		{
			MethodInfo merge = typeof(C1Theme).GetMethod("Merge", Private, null,
				new[] { typeof(Assembly), typeof(string), typeof(Assembly), typeof(string), typeof(Assembly), typeof(string) }, null);
			var errors = new List<string>();
			C1Theme.LoadingError += (sender, e) => errors.AddRange(e.Errors);
			// the resources that each theme class hands to C1Theme: its styles and palette, and the
			// colour variant of the Office themes
			var themes = new[]
			{
				new[] { "Office2007", "Office2007Base", "Office2007Silver" }, new[] { "Office2010", "Office2010Base", "Office2010Black" },
				new[] { "RainierOrange", "RainierOrange" }, new[] { "ExpressionLight", "ExpressionLight" },
				new[] { "CosmopolitanDark", "CosmopolitanDark" }, new[] { "WhistlerBlue", "WhistlerBlue" },
				new[] { "Cosmopolitan", "Cosmopolitan" }, new[] { "BureauBlack", "BureauBlack" },
				new[] { "ExpressionDark", "ExpressionDark" }, new[] { "ShinyBlue", "ShinyBlue" },
			};
			foreach (string[] theme in themes)
			{
				Assembly assembly = Assembly.Load("FennoRa.Theming." + theme[0]);
				Func<string, string> name = n => "FennoRa.Theming." + theme[0] + "." + n + ".xaml";
				Func<string, XDocument> load = n => XDocument.Load(assembly.GetManifestResourceStream(name(n)));
				string palette = theme.Last();

				XDocument merged;
				using (var stream = (Stream)merge.Invoke(null, new object[] { assembly, name(theme[1]), assembly, name("Theme"),
					theme.Length > 2 ? assembly : null, theme.Length > 2 ? name(palette) : string.Empty }))
					merged = XDocument.Load(stream);

				Assert.Empty(errors);
				// Theme.xaml's styles come out as written, not replaced by the controls' own
				foreach (XElement style in ImplicitStyles(load("Theme")))
				{
					XElement result = ImplicitStyles(merged).Single(s => Target(s) == Target(style));
					Assert.Equal(Setters(style), Setters(result));
				}
				foreach (XElement brush in load(palette).Root.Elements(Presentation + "SolidColorBrush"))
					Assert.Equal(brush.Attribute("Color").Value, merged.Root.Elements().Single(e => (string)e.Attribute(X + "Key") == (string)brush.Attribute(X + "Key")).Attribute("Color").Value);
			}
		}
	}
}

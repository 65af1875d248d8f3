/*
 * Tests for MergeSession, run through a subclass that adds no nested dictionaries. Dictionary
 * wraps XAML text in a ResourceDictionary root, and Keys reads back the x:Key of each top-level
 * element of the result. Each test calls Add once per dictionary, in the order the merge should
 * see them. It then reads MergedDocument and inspects that result or the Errors list.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using FennoRa.Theming.Primitives;
using Xunit;

namespace FennoRaTheming.Tests
{
	// The XML merge of theme dictionaries (part 042): later keys win, resources come out after
	// what they refer to, and faults are reported.
	public class MergeSessionTests
	{
		/// <summary>
		/// The default namespace of every built dictionary, so unprefixed elements such as Style
		/// and SolidColorBrush land in it.
		/// </summary>
		private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
		private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

		// the merge itself, without the nested dictionaries that only a running application loads
		private class Session : MergeSession
		{
			/// <summary>
			/// The empty body means the session works on the documents passed to Add and nothing
			/// else.
			/// </summary>
			protected override void AddMergedDictionaries(XElement elem)
			{
			}
		}

		/// <summary>
		/// The extraNamespaces text is pasted verbatim into the root tag, so it must be well-formed
		/// attribute text such as "xmlns:local='clr-namespace:Shop.Themes'".
		/// </summary>
		private static XDocument Dictionary(string body, string extraNamespaces = "")
		{
			return XDocument.Parse("<ResourceDictionary xmlns='" + Presentation + "' xmlns:x='" + X.NamespaceName + "' " + extraNamespaces + ">" + body + "</ResourceDictionary>");
		}

		private static string[] Keys(XDocument merged)
		{
			// Keys come out in document order, which is how the ordering asserts compare
			// positions; an element without x:Key yields null through the string cast.
			return merged.Root.Elements().Select(e => (string)e.Attribute(X + "Key")).ToArray();
		}

		[Fact]
		public void LaterDictionaryOverridesAndDefinitionsComeFirst()
		{
			var session = new Session();
			// The two strings after the document are a dictionary name and an assembly name: the
			// first shows up in error texts such as "in Override", and the second becomes the
			// assembly= part of clr-namespaces.
			session.Add(Dictionary(
				"<Style x:Key='Title' TargetType='TextBlock'><Setter Property='Foreground' Value='{StaticResource Accent}' /></Style>" +
				"<SolidColorBrush x:Key='Back' Color='White' />"), "Base", "Base");
			session.Add(Dictionary(
				"<SolidColorBrush x:Key='Accent' Color='Orange' /><SolidColorBrush x:Key='Back' Color='Black' />"), "Palette", "Palette");

			XDocument merged = session.MergedDocument;

			Assert.Empty(session.Errors);
			string[] keys = Keys(merged);
			// Title, Back and Accent make three keys, because Back is defined twice and kept once.
			Assert.Equal(3, keys.Length);
			// Accent is added after Title, yet it must come out first, because Title's setter
			// refers to it.
			Assert.True(Array.IndexOf(keys, "Accent") < Array.IndexOf(keys, "Title"));
			Assert.Equal("Black", merged.Root.Elements().Single(e => (string)e.Attribute(X + "Key") == "Back").Attribute("Color").Value);
		}

		[Fact]
		public void EveryResourceThatAValueRefersToComesFirst()
		{
			var session = new Session();
			// Both references sit inside a Binding markup extension rather than being the whole
			// attribute value, so the merge must find nested StaticResource uses.
			session.Add(Dictionary(
				"<Style x:Key='Title' TargetType='TextBlock'><Setter Property='Text' Value='{Binding Name, Converter={StaticResource Upper}, ConverterParameter={StaticResource Culture}}' /></Style>"), "Base", "Base");
			session.Add(Dictionary("<Converter x:Key='Upper' /><Culture x:Key='Culture' />"), "Helpers", "Helpers");

			string[] keys = Keys(session.MergedDocument);

			Assert.Empty(session.Errors);
			Assert.True(Array.IndexOf(keys, "Upper") < Array.IndexOf(keys, "Title"));
			Assert.True(Array.IndexOf(keys, "Culture") < Array.IndexOf(keys, "Title"));
		}

		[Fact]
		public void FaultsAreReported()
		{
			var session = new Session();
			session.Add(Dictionary(
				"<Style x:Key='Title' TargetType='TextBlock'><Setter Property='Foreground' Value='{StaticResource Missing}' /></Style>"), "Base", "Base");
			session.Add(Dictionary("<Style x:Key='Title' TargetType='Button' />"), "Override", "Override");
			// 'q:Thing' is only attribute text, so XDocument.Parse accepts it; the fault is raised
			// by the merge.
			session.Add(Dictionary("<Style x:Key='Bad' TargetType='q:Thing' />"), "Broken", "Broken");

			XDocument merged = session.MergedDocument;

			// Only one Title survives and Bad is dropped, yet both faults and the missing
			// reference are still reported.
			Assert.Equal(new[] { "Title" }, Keys(merged));
			Assert.Contains(session.Errors, e => e.StartsWith("TargetType of the overriding resource is different from the original one (TextBlock != Button), for resource Title in Override"));
			Assert.Contains(session.Errors, e => e.StartsWith("Invalid element <Style") && e.EndsWith(" in Broken"));
			Assert.Contains("Cannot find Missing referenced by Title in Base.", session.Errors);
		}

		[Fact]
		public void ClrNamespacesGetTheAssemblyOfTheirDictionary()
		{
			var session = new Session();
			session.Add(Dictionary("<local:Palette x:Key='P' />", "xmlns:local='clr-namespace:Shop.Themes'"), "Shop", "Shop.Themes");

			XDocument merged = session.MergedDocument;

			// "Shop.Themes", passed to Add, is appended to the clr-namespace as its assembly.
			Assert.Equal("clr-namespace:Shop.Themes;assembly=Shop.Themes", merged.Root.Elements().Single().Name.NamespaceName);
		}

		[Fact]
		public void CircularReferencesAreRefused()
		{
			var session = new Session();
			session.Add(Dictionary(
				"<Style x:Key='A' TargetType='Button' BasedOn='{StaticResource B}' />" +
				"<Style x:Key='B' TargetType='Button' BasedOn='{StaticResource A}' />"), "Loop", "Loop");

			// Assert.Throws<Exception> matches only the exact type Exception, so the getter must
			// throw that type and not a subclass.
			Assert.Equal("Cycle detected", Assert.Throws<Exception>(() => session.MergedDocument).Message);
		}
	}
}

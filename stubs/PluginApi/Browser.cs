// Stand-in for the browser plug-in's HTML bridge (System.Windows.Browser), which WPF lacks. No
// browser hosts the controls here, so HtmlPage.IsEnabled is false and the page, window and plug-in
// element are not reachable, as in a plug-in whose HTML bridge is off. HttpUtility does its work
// through the framework's WebUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;

namespace System.Windows.Browser
{
	/// <summary>The hosting web page; reachable only while the HTML bridge is enabled.</summary>
	public static class HtmlPage
	{
		/// <summary>Whether a web page hosts the controls with its HTML bridge on: never here.</summary>
		public static bool IsEnabled
		{
			get { return false; }
		}

		public static HtmlDocument Document
		{
			get { throw Disabled(); }
		}

		public static HtmlWindow Window
		{
			get { throw Disabled(); }
		}

		/// <summary>The page element that holds the plug-in.</summary>
		public static HtmlElement Plugin
		{
			get { throw Disabled(); }
		}

		public static BrowserInformation BrowserInformation
		{
			get { throw Disabled(); }
		}

		private static InvalidOperationException Disabled()
		{
			return new InvalidOperationException("The HTML bridge is not enabled: no web page hosts this application.");
		}
	}

	/// <summary>An object of the page's script world, with named (or indexed) properties.</summary>
	public class ScriptObject
	{
		private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

		public virtual object GetProperty(string name)
		{
			object value;
			return _properties.TryGetValue(name, out value) ? value : null;
		}

		public object GetProperty(int index)
		{
			return GetProperty(index.ToString(Globalization.CultureInfo.InvariantCulture));
		}

		public virtual void SetProperty(string name, object value)
		{
			_properties[name] = value;
		}

		/// <summary>Calls the object as a script function; only the page's script engine can.</summary>
		public virtual object InvokeSelf(params object[] args)
		{
			throw new InvalidOperationException("Script functions run only in a web page's script engine.");
		}
	}

	/// <summary>The child nodes of an HTML element.</summary>
	public class ScriptObjectCollection : IEnumerable<ScriptObject>
	{
		private readonly List<ScriptObject> _items = new List<ScriptObject>();

		internal List<ScriptObject> Items
		{
			get { return _items; }
		}

		public int Count
		{
			get { return _items.Count; }
		}

		public ScriptObject this[int index]
		{
			get { return _items[index]; }
		}

		public bool Contains(ScriptObject item)
		{
			return _items.Contains(item);
		}

		public IEnumerator<ScriptObject> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>An element of the page, with its style and children.</summary>
	public class HtmlElement : ScriptObject
	{
		private readonly Dictionary<string, string> _style = new Dictionary<string, string>();
		private readonly ScriptObjectCollection _children = new ScriptObjectCollection();

		internal HtmlElement(string tagName)
		{
			TagName = tagName;
		}

		public string TagName { get; private set; }

		public HtmlElement Parent { get; private set; }

		public ScriptObjectCollection Children
		{
			get { return _children; }
		}

		public override object GetProperty(string name)
		{
			return name == "firstChild" ? (_children.Count > 0 ? _children[0] : null) : base.GetProperty(name);
		}

		public string GetStyleAttribute(string name)
		{
			string value;
			return _style.TryGetValue(name, out value) ? value : null;
		}

		public void SetStyleAttribute(string name, string value)
		{
			_style[name] = value;
		}

		public void AppendChild(HtmlElement element)
		{
			AppendChild(element, null);
		}

		/// <summary>Inserts the element before the reference child; at the end when there is none.</summary>
		public void AppendChild(HtmlElement element, HtmlElement referenceElement)
		{
			if (element.Parent != null)
				element.Parent.RemoveChild(element);
			int index = referenceElement == null ? -1 : _children.Items.IndexOf(referenceElement);
			_children.Items.Insert(index < 0 ? _children.Count : index, element);
			element.Parent = this;
		}

		public void RemoveChild(HtmlElement element)
		{
			if (_children.Items.Remove(element))
				element.Parent = null;
		}
	}

	/// <summary>The page's document.</summary>
	public class HtmlDocument : ScriptObject
	{
		private readonly HtmlElement _body = new HtmlElement("body");

		public HtmlElement Body
		{
			get { return _body; }
		}

		public HtmlElement CreateElement(string tagName)
		{
			return new HtmlElement(tagName);
		}
	}

	/// <summary>The page's window: its global script object.</summary>
	public class HtmlWindow : ScriptObject
	{
		/// <summary>Runs script text; only the page's script engine can.</summary>
		public object Eval(string code)
		{
			throw new InvalidOperationException("Script runs only in a web page's script engine.");
		}
	}

	/// <summary>What the hosting browser tells about itself.</summary>
	public sealed class BrowserInformation
	{
		internal BrowserInformation(string productName)
		{
			ProductName = productName;
		}

		public string ProductName { get; private set; }
	}

	/// <summary>HTML encoding of text.</summary>
	public static class HttpUtility
	{
		public static string HtmlEncode(string html)
		{
			return WebUtility.HtmlEncode(html);
		}

		public static string HtmlDecode(string html)
		{
			return WebUtility.HtmlDecode(html);
		}
	}
}

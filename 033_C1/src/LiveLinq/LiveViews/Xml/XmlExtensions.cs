using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews.Xml;

namespace C1.LiveLinq.LiveViews.Xml
{
	/// <summary>
	/// The set of extension methods for XML live queries. 
	/// </summary>
	public static class XmlExtensions
	{
		/// <summary>
		/// Every public query method funnels through here, so each result view is an XmlSetView
		/// over the source view with the given operator, handed out through its wrapper.
		/// </summary>
		private static View<TResult> CreateView<TSource, TResult>(View<TSource> source, XmlOperator<TSource, TResult> op) where TSource : XContainer where TResult : XObject
		{
			return new XmlSetView<TSource, TResult>(source.MakeUnaryViewArgs(), op).Wrapper;
		}

		/// <summary>
		/// Returns a view of the root elements of a given live XDocument view.
		/// </summary>
		/// <param name="documentView">The source view.</param>
		/// <returns>The live view of the document root.</returns>
		public static View<XElement> Root(this View<XDocument> documentView)
		{
			return CreateView(documentView, new RootOp());
		}

		/// <summary>
		/// Returns a view of the child elements of a given live XContainer view.
		/// </summary>
		/// <typeparam name="T">The type of the elements in the source view.</typeparam>
		/// <param name="view">The source view.</param>
		/// <returns>A view of all the child elements.</returns>
		public static View<XElement> Elements<T>(this View<T> view) where T : XContainer
		{
			return CreateView(view, new ElementsOp<T>());
		}

		/// <summary>
		/// Returns a view of the child elements of a given live XContainer view.
		/// </summary>
		/// <typeparam name="T">The type of the elements in the source view.</typeparam>
		/// <param name="view">The source view.</param>
		/// <param name="name">The element name to filter the elements.</param>
		/// <returns>A view of the child elements with given name.</returns>
		public static View<XElement> Elements<T>(this View<T> view, XName name) where T : XContainer
		{
			return CreateView(view, new ElementsOp<T>(name));
		}

		/// <summary>
		/// Returns a view of the attributes of a given live XElement view.
		/// </summary>
		/// <param name="view">The source view.</param>
		/// <returns>A view of all attributes of elements in the source view.</returns>
		public static View<XAttribute> Attributes(this View<XElement> view)
		{
			return CreateView(view, new AttributeOp());
		}

		/// <summary>
		/// Returns a view of the attributes of a given live XElement view.
		/// </summary>
		/// <param name="view">The source view.</param>
		/// <param name="name">The attribute name to filter the attributes.</param>
		/// <returns>A view of attributes of elements in the source view with given name.</returns>
		public static View<XAttribute> Attributes(this View<XElement> view, XName name)
		{
			return CreateView(view, new AttributeOp(name));
		}

		/// <summary>
		/// Returns a view of all child nodes of elements in a given live XContainer view.
		/// </summary>
		/// <typeparam name="T">The type of the elements in the source view.</typeparam>
		/// <param name="view">The source view.</param>
		/// <returns>A view of all child nodes of elements in the source view.</returns>
		public static View<XNode> Nodes<T>(this View<T> view) where T : XContainer
		{
			return CreateView(view, new NodesOp<T>());
		}

		/// <summary>
		/// Returns a live view of a given live XContainer view that consists all descendant elements of each node of a given view.
		/// </summary>
		/// <typeparam name="T">The type of the elements in the source view.</typeparam>
		/// <param name="view">The source view.</param>
		/// <returns>A view of all descendant elements of nodes in the source view.</returns>
		public static View<XElement> Descendants<T>(this View<T> view) where T : XContainer
		{
			return CreateView(view, new DescendantsOp<T, XElement>(false));
		}

		/// <summary>
		/// Returns a live view of a given live XContainer view that consists all descendant elements of each node of a given view with a given element name.
		/// </summary>
		/// <typeparam name="T">The type of the elements in the source view.</typeparam>
		/// <param name="view">The source view.</param>
		/// <param name="name">The element name to filter the elements.</param>
		/// <returns>A view of all descendant elements of nodes in the source view with a given name.</returns>
		public static View<XElement> Descendants<T>(this View<T> view, XName name) where T : XContainer
		{
			return CreateView(view, new DescendantsOp<T, XElement>(name, false));
		}

		/// <summary>
		/// Returns a live view of a given live XElement view that consists of itself and all descendant elements of each node of a given view.
		/// </summary>
		/// <param name="view">The source view.</param>
		/// <returns>A view consists of itself and all descendant elements of nodes in the source view.</returns>
		public static View<XElement> DescendantsAndSelf(this View<XElement> view)
		{
			return CreateView(view, new DescendantsOp<XElement, XElement>(true));
		}

		/// <summary>
		/// Returns a live view of a given live XElement view that consists of itself and all descendant elements of each node of a given view with a given element name.
		/// </summary>
		/// <param name="view">The source view.</param>
		/// <param name="name">The element name to filter the elements.</param>
		/// <returns>A view consists of itself and all descendant elements of nodes in the source view with a given name.</returns>
		public static View<XElement> DescendantsAndSelf(this View<XElement> view, XName name)
		{
			return CreateView(view, new DescendantsOp<XElement, XElement>(name, true));
		}

		/// <summary>
		/// Returns a live view of a given live XContainer view that consists all descendant nodes of each node of a given view.
		/// </summary>
		/// <typeparam name="T">The type of the elements in the source view.</typeparam>
		/// <param name="view">The source view.</param>
		/// <returns>A view of all descendant nodes of nodes in the source view.</returns>
		public static View<XNode> DescendantNodes<T>(this View<T> view) where T : XContainer
		{
			return CreateView(view, new DescendantsOp<T, XNode>(false));
		}

		/// <summary>
		/// Returns a live view of a given live XElement view that consists of itself and all descendant nodes of each node of a given view.
		/// </summary>
		/// <param name="view">The source view.</param>
		/// <returns>A view consists of itself and all descendant nodes of nodes in the source view.</returns>
		public static View<XNode> DescendantNodesAndSelf(this View<XElement> view)
		{
			return CreateView(view, new DescendantsOp<XElement, XNode>(true));
		}

		/// <summary>
		/// Returns a live XML document wrapper of a given XML document.
		/// </summary>
		/// <param name="document">The XML document to be wrapped.</param>
		/// <returns>A live version of XML document.</returns>
		public static View<XDocument> AsLive(this XDocument document)
		{
			// The factory supplies a blank document when the view must create a new item of its
			// own.
			return document.GetView(() => new XDocument());
		}

		/// <summary>
		/// Returns a live XML element wrapper of a given XML element.
		/// </summary>
		/// <param name="element">The XElement to be wrapped.</param>
		/// <returns>A live version of XML element.</returns>
		public static View<XElement> AsLive(this XElement element)
		{
			// The factory supplies a placeholder element named "element" when the view must create
			// a new item.
			return element.GetView(() => new XElement("element"));
		}

		/// <summary>
		/// Caches the view in the node's annotation, so calling AsLive twice on the same node
		/// returns the same view rather than a second listener set.
		/// </summary>
		private static View<T> GetView<T>(this T node, Func<T> createNew) where T : XContainer
		{
			Argument.NotNull(node, "node");
			Annotation annotation = node.GetAnnotation();
			// The view is built only once per node; later calls reuse it.
			if (annotation.View == null)
			{
				annotation.View = node.CreateView(false, createNew);
			}
			// The cast holds because the view stored here was created with the same T as the node.
			return (View<T>)annotation.View;
		}

		/// <summary>
		/// Attaches an Annotation on first use, so every later lookup on the node finds the same
		/// instance.
		/// </summary>
		internal static Annotation GetAnnotation(this XObject node)
		{
			Annotation annotation = node.Annotation<Annotation>();
			if (annotation == null)
			{
				annotation = new Annotation(node);
				node.AddAnnotation(annotation);
			}
			return annotation;
		}

		internal static View<T> CreateView<T>(this T node, bool isUpdateTarget, Func<T> createNew) where T : XContainer
		{
			return new NodeView<T>(node, createNew, isUpdateTarget).Wrapper;
		}

		/// <summary>
		/// Anything that is not an XNode is assumed to be an XAttribute; any other XObject fails
		/// the cast.
		/// </summary>
		internal static void RemoveNode(this XObject obj)
		{
			XNode node = obj as XNode;
			if (node != null)
			{
				node.Remove();
				return;
			}

			((XAttribute)obj).Remove();
		}

		/// <summary>
		/// A top-level node has no Parent element, so it falls back to its owning document; a
		/// document itself has no parent and yields null.
		/// </summary>
		internal static XContainer GetParent(this XObject obj)
		{
			if (obj.Parent != null)
			{
				return obj.Parent;
			}

			return obj.NodeType != XmlNodeType.Document ? obj.Document : null;
		}

		/// <summary>
		/// An element ancestor is matched by walking up the Parent chain; a document ancestor
		/// matches any node inside it. Any other ancestor type always yields false.
		/// </summary>
		internal static bool IsDescendantOf(this XObject child, XObject ancestor)
		{
			switch (ancestor.NodeType)
			{
				case XmlNodeType.Element:
					for (XElement p = child.Parent; p != null; p = p.Parent)
						if (ancestor == p) return true;
					break;

				case XmlNodeType.Document:
					return child.Document == ancestor;
			}

			return false;
		}

		/// <summary>
		/// Returns null for node types without a name, such as text or comments.
		/// </summary>
		internal static XName GetName(this XObject obj)
		{
			switch (obj.NodeType)
			{
				case XmlNodeType.Element:
					return ((XElement)obj).Name;

				case XmlNodeType.Attribute:
					return ((XAttribute)obj).Name;

				case XmlNodeType.DocumentType:
					return ((XDocumentType)obj).Name;

				case XmlNodeType.ProcessingInstruction:
					return ((XProcessingInstruction)obj).Target;
			}

			return null;
		}

		/// <summary>
		/// Attributes and other nameless types throw, since an attribute's name cannot be changed
		/// in place.
		/// </summary>
		internal static void SetName(this XObject obj, XName name)
		{
			switch (obj.NodeType)
			{
				case XmlNodeType.Element:
					((XElement)obj).Name = name;
					break;

				case XmlNodeType.ProcessingInstruction:
					((XProcessingInstruction)obj).Target = Convert.ToString(name);
					break;

				case XmlNodeType.DocumentType:
					((XDocumentType)obj).Name = Convert.ToString(name);
					break;

				default:
					throw Error.UnexpectedEnumValue<XmlNodeType>(obj.NodeType);
			}
		}

		internal static string ToDebugString(this XObject obj)
		{
			StringBuilder sb = new StringBuilder();
			ToStringWithoutFormatting(obj, sb);
			return sb.ToString();
		}

		/// <summary>
		/// Nodes are written without indentation so the debug text stays on one line; attributes
		/// use their own ToString.
		/// </summary>
		private static void ToStringWithoutFormatting(XObject obj, StringBuilder sb)
		{
			XNode node = obj as XNode;
			if (node == null)
			{
				sb.Append(obj);
			}
			else
			{
				sb.Append(node.ToString(SaveOptions.DisableFormatting));
			}
		}

		internal static string ToStringWithoutFormatting(this XObject obj)
		{
			StringBuilder sb = new StringBuilder();
			ToStringWithoutFormatting(obj, sb);
			return sb.ToString();
		}

		/// <summary>
		/// Any change kind outside these four throws.
		/// </summary>
		internal static NodeChangeType ToNodeChangeType(this XObjectChange changeType)
		{
			switch (changeType)
			{
				case XObjectChange.Add:
					return NodeChangeType.Add;

				case XObjectChange.Remove:
					return NodeChangeType.Remove;

				case XObjectChange.Name:
					return NodeChangeType.Name;

				case XObjectChange.Value:
					return NodeChangeType.Value;

				default:
					throw new ArgumentOutOfRangeException("changeType");
			}
		}

		/// <summary>
		/// This method delays change notification until EndUpdate() is called.
		/// </summary>
		/// <param name="node">The node to be deferred. The method must be called on a view node.</param>
		public static void BeginUpdate(this XContainer node)
		{
			Argument.NotNull(node, "node");
			node.GetAnnotation().BeginUpdate();
		}

		/// <summary>
		/// This method ends deferring change notifications.
		/// </summary>
		/// <param name="node">The node to be deferred. The method must be called on a view node.</param>
		public static void EndUpdate(this XContainer node)
		{
			Argument.NotNull(node, "node");
			node.GetAnnotation().EndUpdate();
		}
	}
}

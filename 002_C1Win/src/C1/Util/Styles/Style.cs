using System;
using System.Drawing;
using System.Collections;
using System.Reflection;

namespace C1.Util.Styles
{
	/// <summary>
	/// Style is a set of attributes that determine the appearance of userdraw controls.
	/// </summary>
	public class Style
	{
		#region fields/properties
		/// <summary>
		/// Every style refers to one context; the public constructor and SetParent keep the parent
		/// in that same context.
		/// </summary>
		internal StyleContext _context;
		internal string _name;
		internal Style _parent;
    	internal Hashtable m_Atts;
		#endregion fields/properties

		#region ctor
		/// <summary>
		/// Constructor used only by Clone. It skips the checks and leaves the name null, so a clone
		/// starts with no attributes and with the source style as its parent.
		/// </summary>
		private Style(StyleContext context, Style parent)
		{
			_context = context;
			_parent = parent;
			m_Atts = new Hashtable();
		}
		/// <summary>
		/// Initializes a new instance of a Style class using a style context, a name, and
		/// an optional parent.
		/// </summary>
		/// <param name="context">Style context of the new style.</param>
		/// <param name="name">Name for the new style.</param>
		/// <param name="parent">Optional parent style.</param>
		public Style(StyleContext context, string name, Style parent)
		{
			// A null context is refused up front, because every later member dereferences _context
			// without a check.
			if (context == null)
			{
				// program error
				throw new ArgumentException("Invalid context");
			}

			// Names must be non-empty and unique within the context, because the context looks
			// styles up by name.
			if (name == null || name.Length == 0 || context.HasStyle(name))
			{
				// program error
				throw new ArgumentException("Invalid name");
			}

			// Mixing contexts would resolve inherited attributes against another context's base
			// style.
			if (parent != null && parent.GetContext() != context)
			{
				// program error
				throw new ArgumentException("Invalid parent style");
			}

			_context = context;
			_parent = parent;
			m_Atts = new Hashtable();
			_name = name;
		}
		#endregion ctor

		#region public members
		/// <summary>
		/// Returns the style name of a style.
		/// </summary>
		/// <returns>A string containing the style name.</returns>
		public string GetName()
		{
			return _name;
		}

		/// <summary>
		/// Sets the style name for a style and updates references in the containing Style Context.
		/// </summary>
		/// <param name="newName">New name for the style.</param>
		/// <returns>A boolean value indicating whether the rename was successful.</returns>
		public bool SetName(string newName)
		{
			// The context does the rename so that its name index stays consistent; a false return
			// leaves the name unchanged.
			return _context.RenameStyle(this, newName);
		}

		/// <summary>
		/// Returns the parent style of a style.
		/// </summary>
		/// <returns>The parent style of a style.</returns>
		public Style GetParent()
		{
			return _parent;
		}

		/// <summary>
		/// Sets the parent style onto a style, increases the usage count of the parent, and
		/// optionally sends a change notification.
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="notify"></param>
		/// <returns></returns>
		public Style SetParent(Style parent, bool notify)
		{
			// An invalid parent is not rejected. ValidateParent turns it into null, so the style
			// silently loses its parent instead of raising an error.
			parent = ValidateParent(parent);

			_parent = parent;

			if (notify)
			{
				_context.NotifyChange(this);
			}

			return this;
		}

		/// <summary>
		/// Sets the parent style onto a style, increases the usage count of the parent, and
		/// sends a change notification.
		/// </summary>
		/// <param name="parent">Parent style.</param>
		/// <returns>The style.</returns>
		public Style SetParent(Style parent)
		{
			return SetParent(parent, true);
		}

		/// <summary>
		/// Returns the style context of a style.
		/// </summary>
		/// <returns>The style context of a style.</returns>
		public StyleContext GetContext()
		{
			return _context;
		}

		/// <summary>
		/// Clones a style.
		/// </summary>
		/// <returns>A cloned style.</returns>
		public Style Clone()
		{
			return new Style(_context, this);
		}

		/// <summary>
		/// Returns null for a parent from another context or one that would form a cycle. Without
		/// the loop below, GetAttribute would recurse forever through a cyclic chain.
		/// </summary>
		private Style ValidateParent(Style parent)
		{
			if (parent == null)
			{
				return null;
			}

			if (parent.GetContext() != GetContext())
			{
				return null;
			}

			// Make sure this style doesn't appear anywhere in parent chain
			for (Style p = parent; p != null; p = p.GetParent())
			{
				// The chain is walked starting from the proposed parent itself, so making a style
				// its own parent is caught here as well.
				if (p == this)
				{
					return null;
				}
			}

			return parent;
		}

		/// <summary>
		/// Sets a named attribute to a value, possibly overriding inherited attribute
		/// values. SetAttribute checks the type of the supplied value against the type
		/// defined in the base style and throws an exception if the types don't match.
		/// </summary>
		/// <param name="name">Name of the attribute.</param>
		/// <param name="attVal">Value for the attribute.</param>
		public void SetAttribute(string name, object attVal)
		{
			// The base style is the only place where a new attribute name can be introduced. Its
			// first value fixes the type that every later value for that name must be assignable
			// to.
			if (_context.GetBaseStyle() == this && !m_Atts.Contains(name))
			{
				// We're setting an an attribute of the base style for the first time.
				// Since the base style defines types for all attributes, we don't have
				// to make a type check here. Just add the attribute.
				m_Atts.Add(name, attVal);

				_context.NotifyChange(this, name, null, attVal);
				return;
			}

			// Make sure this attribute is defined in the base style (to define value type)
			object defaultVal = _context.GetBaseStyle().GetAttribute(name);

			// A null here means the base style has no such attribute, or holds null for it; both
			// cases are refused.
			if (defaultVal == null)
			{
				throw new ArgumentException("Attribute '" + name + "' not defined in base style");
			}

			// A null value passes this check and is stored. GetAttribute then treats it the same
			// as missing, so the value is inherited.
			if (attVal != null && !defaultVal.GetType().IsAssignableFrom(attVal.GetType()))
			{
				throw new ArgumentException("Incompatible attribute value for '" + name + "'");
			}

			object oldVal = m_Atts[name];
			m_Atts[name] = attVal;

			_context.NotifyChange(this, name, oldVal, attVal);
		}

		/// <summary>
		/// Sets an attribute to a value, unless the attribute already has the same value
		/// in the style context, or the attribute is to be set in the base style.
		/// </summary>
		/// <param name="name">Name of the attribute.</param>
		/// <param name="attVal">Value for the attribute.</param>
		public void SetAttributeIfNeeded(string name, object attVal)
		{
			// The base style has no parent to fall back on, so it always stores the value.
			if (_context.GetBaseStyle() == this)
			{
				// Attribute belongs to base style. Must set it explicitly,
				// since there is no defsutl value for it.
				SetAttribute(name, attVal);
				return;
			}

			// The local value is removed first so that GetAttribute below returns the inherited
			// value. Each removal sends a change notification, and so does any later set.
			if (HasAttribute(name))
			{
				RemoveAttribute(name);
			}

			// Make sure this attribute is defined in the base style (to define value type and default value)
			object defaultVal = GetAttribute(name);

			if (defaultVal == null)
			{
				throw new ArgumentException("Attribute '" + name + "' not defined in base style");
			}

			// Do we need to set the attribute locally?
			if (defaultVal.Equals(attVal))
			{
				// Value is same as default. We're done.
				return;
			}

			SetAttribute(name, attVal);
		}

		/// <summary>
		/// Sets an attribute named by the chart's attribute enumeration.
		/// </summary>
		public void SetAttribute(StyleAttributesEnum att, object attVal)
		{
			SetAttribute(att.ToString(), attVal);
		}

		/// <summary>
		/// Returns an attribute named by the chart's attribute enumeration.
		/// </summary>
		public object GetAttribute(StyleAttributesEnum att)
		{
			return GetAttribute(att.ToString());
		}

		/// <summary>
		/// Sends a change notification that names the changed attribute and its old and new values.
		/// </summary>
		public void NotifyChange(string attName, object oldValue, object newValue)
		{
			_context.NotifyChange(this, attName, oldValue, newValue);
		}

		/// <summary>
		/// Returns the value of an attribute, if defined. If the attribute isn't defined
		/// for a style, the value is inherited from the style's parent.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public object GetAttribute(string name)
		{
			// Hashtable returns null for a missing key, so a missing entry and a stored null both
			// count as undefined.
			object attVal = m_Atts[name];

			if (attVal != null)
			{
				return attVal;
			}

			if (_parent != null)
			{
           		// Inherited value from parent
				return _parent.GetAttribute(name);
			}

			// A style with no parent falls back straight to the base style. The base style itself
			// ends here, reading from its own table.
			return _context.GetBaseStyle().m_Atts[name];
		}


		/// <summary>
		/// Determines whether a named attribute is defined on a style.
		/// </summary>
		/// <param name="name">Name of the attribute.</param>
		/// <returns>True if the attribute is defined on the style.</returns>
		public bool HasAttribute(string name)
		{
			return m_Atts.Contains(name);
		}

		/// <summary>
		/// Removes a named attribute from the style. The attribute value
		/// will be inherited from the styles parent instead.
		/// </summary>
		/// <param name="name">Name of the attribute to remove.</param>
		public void RemoveAttribute(string name)
		{
			object oldVal = m_Atts[name];
			m_Atts.Remove(name);
			_context.NotifyChange(this, name, oldVal, null);
		}

		/// <summary>
		/// Clears (removes all attributes from) the style.
		/// </summary>
		public void Clear()
		{
			m_Atts.Clear();
			_context.NotifyChange(this);
		}

		/// <summary>
		/// Determines whether the style contains any attributes.
		/// </summary>
		/// <returns>True if the style contains attributes.</returns>
		public bool IsEmpty()
		{
			// Only local attributes are counted; inherited values do not make a style non-empty.
			return m_Atts.Count == 0;
		}

		/// <summary>
		/// Gets a collection of the attributes of the style.
		/// </summary>
		/// <returns>A collection of the attributes of the style.</returns>
		public ICollection GetAttributes()
		{
			// Returns the live key collection, so it changes when attributes are added or removed
			// later.
			return m_Atts.Keys;
		}

		/// <summary>
		/// Renders the background, border, image, and text of the specified FlexGridBase style.
		/// </summary>
		/// <param name="g">Graphics instance to draw on</param>
		/// <param name="rc">Rendering rectangle</param>
		/// <param name="str">String to render. If text is null, no text is rendered.</param>
		/// <param name="img">Image to render.</param>
		/// <param name="flags">Flags indicating whether to render background, border, or content</param>
		public virtual void Render(Graphics g, Rectangle rc, string str, Image img, RenderFlags flags)
		{
			// Drawing and measuring are delegated to the context, which resolves this style's
			// attributes.
			_context.Render(this, g, rc, str, img, flags);
		}

		/// <summary>
		/// Renders the background, border, image, and text of an FlexGridBase style.
		/// </summary>
		/// <param name="g">Graphics object to render style to.</param>
		/// <param name="rc">Bounding rectangle to render style in.</param>
		/// <param name="str">Text to render.</param>
		/// <param name="img">Image to render.</param>
		public virtual void Render(Graphics g, Rectangle rc, string str, Image img)
		{
			Render(g, rc, str, img, RenderFlags.All);
		}

		/// <summary>
		/// Renders the background, border, image, and text of an FlexGridBase style.
		/// </summary>
		/// <param name="g">Graphics object to render style to.</param>
		/// <param name="rc">Bounding rectangle to render style in.</param>
		/// <param name="str">Text to render.</param>
		public virtual void Render(Graphics g, Rectangle rc, string str)
		{
			Render(g, rc, str, null, RenderFlags.All);
		}

		/// <summary>
		/// Renders the background, border, image, and text of an FlexGridBase style.
		/// </summary>
		/// <param name="g">Graphics object to render style to.</param>
		/// <param name="rc">Bounding rectangle to render style in.</param>
		/// <param name="img">Image to render.</param>
		public virtual void Render(Graphics g, Rectangle rc, Image img)
		{
			Render(g, rc, null, img, RenderFlags.All);
		}

		/// <summary>
		/// Renders the non-background and non-border part of the content of an FlexGridBase style.
		/// </summary>
		/// <param name="g">Graphics object to render FlexGridBase style to.</param>
		/// <param name="rc">Bounding rectangle of content to render.</param>
		/// <param name="str">String to render.</param>
		/// <param name="img">Image to render.</param>
		public virtual void RenderContent(Graphics g, Rectangle rc, string str, Image img)
		{
			_context.RenderContent(this, g, rc, str, img);
		}

		/// <summary>
		/// Gets the width of an FlexGridBase style, in pixels, including borders and margins.
		/// </summary>
		/// <param name="g">Graphics object used to measure content width (and to create a Font object, if the style doesn't have one).</param>
		/// <param name="str">String to measure.</param>
		/// <param name="img">Image to measure.</param>
		/// <returns>The width of the FlexGridBase style, in pixels, including the width of the borders and margins.</returns>
		public virtual int GetWidth(Graphics g, string str, Image img)
		{
			return _context.GetWidth(this, g, str, img);
		}

		/// <summary>
		/// Gets the width of an FlexGridBase style, in pixels, including borders and margins.
		/// </summary>
		/// <param name="g">Graphics object used to measure content width (and to create a Font object, if the style doesn't have one).</param>
		/// <param name="str">String to measure.</param>
		/// <returns>The width of the FlexGridBase style, in pixels, including the width of the borders and margins.</returns>
		public virtual int GetWidth(Graphics g, string str)
		{
			return _context.GetWidth(this, g, str, null);
		}

		/// <summary>
		/// Gets the width of an FlexGridBase style, in pixels, including borders and margins.
		/// </summary>
		/// <param name="g">Graphics object used to measure content width (and to create a Font object, if the style doesn't have one).</param>
		/// <param name="img">Image to measure.</param>
		/// <returns>The width of the FlexGridBase style, in pixels, including the width of the borders and margins.</returns>
		public virtual int GetWidth(Graphics g, Image img)
		{
			return _context.GetWidth(this, g, null, img);
		}

		/// <summary>
		/// Returns the height of an FlexGridBase style, in pixels, including borders and margins.
		/// </summary>
		/// <param name="g">Graphics object used to measure content width (and to create a Font object, if the style doesn't have one).</param>
		/// <param name="wid">Width available for image and text rendering.</param>
		/// <param name="str">String to measure.</param>
		/// <param name="img">Image to measure.</param>
		/// <returns>The height of the FlexGridBase style, in pixels, including the height of the borders and margins.</returns>
		public virtual int GetHeight(Graphics g, int wid, string str, Image img)
		{
			return _context.GetHeight(this, g, wid, str, img);
		}

		/// <summary>
		/// Returns the height of an FlexGridBase style, in pixels, including borders and margins.
		/// </summary>
		/// <param name="g">Graphics object used to measure content width (and to create a Font object, if the style doesn't have one).</param>
		/// <param name="wid">Width available for image and text rendering.</param>
		/// <param name="str">String to measure.</param>
		/// <returns>The height of the FlexGridBase style, in pixels, including the height of the borders and margins.</returns>
		public virtual int GetHeight(Graphics g, int wid, string str)
		{
			return _context.GetHeight(this, g, wid, str, null);
		}

		/// <summary>
		/// Returns the height of an FlexGridBase style, in pixels, including borders and margins.
		/// </summary>
		/// <param name="g">Graphics object used to measure content width (and to create a Font object, if the style doesn't have one).</param>
		/// <param name="wid">Width available for image and text rendering.</param>
		/// <param name="img">Image to measure.</param>
		/// <returns>The height of the FlexGridBase style, in pixels, including the height of the borders and margins.</returns>
		public virtual int GetHeight(Graphics g, int wid, Image img)
		{
			return _context.GetHeight(this, g, wid, null, img);
		}

		/// <summary>
		/// Returns the bounding rectangle, in pixels, available for image and text rendering.
		/// </summary>
		/// <param name="r">A rectangle that represents the boundaries of an entire area of the FlexGridBase style in pixels.</param>
		/// <returns>The Rectangle that represents the bounding rectangle, in pixels, available for image and text rendering.</returns>
		public Rectangle GetContentRectangle(Rectangle r)
		{
			return _context.GetContentRectangle(this, r);
		}

		/// <summary>
		/// Returns the rectangle in which an image associated with an Style can be rendered.
		/// </summary>
		/// <param name="r">A rectangle that represents the boundaries of an Style.</param>
		/// <param name="img">The image to be measured.</param>
		/// <returns>A rectangle that represents the location and size of the image.</returns>
		public Rectangle GetImageRectangle(Rectangle r, Image img)
		{
			return _context.GetImageRectangle(this, r, img);
		}

		/// <summary>
		/// Returns the rectangle in which the text associated with an Style can be rendered.
		/// </summary>
		/// <param name="r">A rectangle that represents the boundaries of an Style.</param>
		/// <param name="img">The text to be measured.</param>
		/// <returns>A rectangle that represents the location and size of the text.</returns>
		public Rectangle GetTextRectangle(Rectangle r, Image img)
		{
			return _context.GetTextRectangle(this, r, img);
		}
		/// <summary>
		/// Returns the style as a string.
		/// </summary>
		/// <returns>The style as a string.</returns>
		public override string ToString()
		{
			// A style built through Clone has a null name, which shows here as "{Style: }".
			return "{Style: " + GetName() + "}";
		}
		#endregion public members
	}
}

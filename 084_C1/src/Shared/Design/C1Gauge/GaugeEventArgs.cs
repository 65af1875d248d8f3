using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Shared.Design.C1Gauge
{
	/// <summary>
	/// Contains event data describing a value range of a gauge element.
	/// </summary>
	public class GaugeValueEventArgs : EventArgs
	{
		private GaugeElement2 m_current;
		private double m_innerRadiusNew, m_outerRadiusNew;
		private string m_tag;

		/// <summary>
		/// The element is kept as given; the range values stay zero and the label null until
		/// SetValues is called.
		/// </summary>
		internal GaugeValueEventArgs(GaugeElement2 current)
		{
			m_current = current;
		}

		/// <summary>
		/// Stores the range as given, with no ordering check, so the start value may exceed the end
		/// value.
		/// </summary>
		internal void SetValues(double startValue, double endValue, string label)
		{
			m_innerRadiusNew = startValue;
			m_outerRadiusNew = endValue;
			m_tag = label;
		}

		/// <summary>
		/// Gets the gauge element that raised the event.
		/// </summary>
		public GaugeElement2 Item
		{
			get { return m_current; }
		}

		/// <summary>
		/// Gets the start value of the range.
		/// </summary>
		public double StartValue
		{
			get { return m_innerRadiusNew; }
		}

		/// <summary>
		/// Gets the end value of the range.
		/// </summary>
		public double EndValue
		{
			get { return m_outerRadiusNew; }
		}

		/// <summary>
		/// Gets or sets the label associated with the range.
		/// </summary>
		public string Label
		{
			get { return m_tag; }
			set
			{
				// A null label is stored as an empty string, so the getter returns null only
				// before any label has been set.
				if (value == null)
				{
					value = string.Empty;
				}
				m_tag = value;
			}
		}
	}

	/// <summary>
	/// Contains event data providing the gauge pointer that was hit.
	/// </summary>
	public class HitElementEventArgs : EventArgs
	{
		private GaugePointer m_hitElement;

		internal HitElementEventArgs(GaugePointer hitElement)
		{
			m_hitElement = hitElement;
		}

		/// <summary>
		/// Gets the gauge pointer that raised the event.
		/// </summary>
		public GaugePointer HitElement
		{
			get { return m_hitElement; }
		}
	}

	/// <summary>
	/// Contains event data for custom rendering of a gauge element.
	/// </summary>
	public class GaugeRenderEventArgs : EventArgs
	{
		private Graphics m_graphics;
		private Rectangle m_clipRect;
		private bool m_inMap;

		internal GaugeRenderEventArgs(Graphics graphics, Rectangle clipRect)
		{
			m_graphics = graphics;
			m_clipRect = clipRect;
		}

		/// <summary>
		/// Get the GDI+ graphics object on which to draw the element.
		/// </summary>
		public Graphics Graphics
		{
			get { return m_graphics; }
		}

		/// <summary>
		/// Get or set the clipping rectangle.
		/// </summary>
		public Rectangle ClipRect
		{
			get { return m_clipRect; }
			set { m_clipRect = value; }
		}

		/// <summary>
		/// Get or set whether the rendering has been handled.
		/// </summary>
		public bool Handled
		{
			// Handled is false until a handler sets it.
			get { return m_inMap; }
			set { m_inMap = value; }
		}
	}

	/// <summary>
	/// Contains event data providing information about the gauge element that was hit.
	/// </summary>
	public class ElementHitEventArgs : EventArgs
	{
		private object m_hitObject;
		private GaugeContainer m_container;

		internal ElementHitEventArgs(object hitObject)
		{
			this.m_hitObject = hitObject;
			// The casts in the constructor and the getters fail at run time unless the hit object
			// implements IGaugeElement, and IsEnabled also needs IGaugeHost.
			m_container = ((IGaugeElement)hitObject).GetContainer();
		}

		/// <summary>
		/// Get the gauge that owns the element that determined the event.
		/// </summary>
		public GaugeBase Gauge 
		{
			get { return ((IGaugeElement)this.m_hitObject).GetOwner(); }
		}

		/// <summary>
		/// Get the command associated with the element that determined the event.
		/// </summary>
		public Enabler Command
		{
			// The command is read fresh on each call, and a missing container yields null rather
			// than an exception.
			get { return m_container == null ? null : (Enabler)m_container.OwnerControl(); }
		}

		/// <summary>
		/// Get information about the raw object that determined the event.
		/// </summary>
		public object HitObject
		{
			get { return this.m_hitObject; }
		}

		/// <summary>
		/// Get information about whether or not the command of the element is enabled.
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				IGaugeHost gr = (IGaugeHost)this.m_hitObject;
				// A command counts as enabled only when hit testing is enabled for the host and the command exists,
				// so every other case reports false.
				if (gr.IsHitTestEnabled())
				{
					Enabler gi = this.Command;
					if (gi != null)
					{
						return gi.Enabled;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Get information about whether or not the element that determined the event is currently active.
		/// </summary>
		public bool IsActive
		{
			get 
			{
				GaugeContainer gci = m_container;
				// Active needs the container's skip flag to be set and the very same object
				// instance as the active element; an equal but distinct object does not count.
				return gci != null && gci.SkipFlagValue() && object.ReferenceEquals(gci.PreviousHost(), this.m_hitObject);
			}
		}

		/// <summary>
		/// Get information about whether or not the element that determined the event is currently hovered.
		/// </summary>
		public bool IsHovered
		{
			get { return this.m_container != null && object.ReferenceEquals(this.m_container.CurrentHost(), this.m_hitObject); }
		}
	}

	/// <summary>
	/// Contains event data providing information about mouse events on gauge elements.
	/// </summary>
	public class ElementMouseEventArgs : ElementHitEventArgs
	{
		private MouseEventArgs m_mouseEventArgs;

		internal ElementMouseEventArgs(object o, MouseEventArgs mouseEventArgs) : base(o)
		{
			m_mouseEventArgs = mouseEventArgs;
		}

		/// <summary>
		/// Get information about which mouse buttons were pressed.
		/// </summary>
		public MouseButtons Button
		{
			// Every mouse property passes straight through to the wrapped arguments, which must
			// not be null.
			get { return this.m_mouseEventArgs.Button; }
		}

		/// <summary>
		/// Get information about the number of times that the mouse button was pressed and released.
		/// </summary>
		public int Clicks
		{
			get { return this.m_mouseEventArgs.Clicks; }
		}

		/// <summary>
		/// Get information about the x,y mouse location at the time of the event.
		/// </summary>
		public Point Location
		{
			get { return this.m_mouseEventArgs.Location; }
		}

		/// <summary>
		/// Get information about the x mouse location at the time of the event.
		/// </summary>
		public int X
		{
			get { return this.m_mouseEventArgs.X; }
		}

		/// <summary>
		/// Get information about the y mouse location at the time of the event.
		/// </summary>
		public int Y
		{
			get { return this.m_mouseEventArgs.Y; }
		}
	}

	/// <summary>
	/// Contains event data providing information about mouse events on gauge pointers.
	/// </summary>
	public class RangeMouseEventArgs : ElementMouseEventArgs
	{
		private double m_areaValue;

		internal RangeMouseEventArgs(GaugePointer gr, MouseEventArgs mouseEventArgs, double areaValue) : base(gr, mouseEventArgs)
		{
			this.m_areaValue = areaValue;
		}

		/// <summary>
		/// Get information about the gauge pointer that determined the event.
		/// </summary>
		public GaugePointer HitElement
		{
			// The cast holds because the constructor only accepts a GaugePointer as the hit
			// object.
			get { return (GaugePointer)this.HitObject; }
		}

		/// <summary>
		/// Get information about the value that determined the event.
		/// </summary>
		public double Value
		{
			get { return this.m_areaValue; }
		}
	}
}

/*
 * Holds a chart symbol's shape, size and color, and reports every real change to an optional
 * iNotifyChanges owner so that the owner can redraw. The owner can be given at construction or
 * later through setNotifyChanges; while none is set, changes are only stored. The Color and Shape
 * setters also record that they were assigned, even when the value does not change.
 */
using System.Drawing;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Drawing.Drawing2D;

namespace C1.Win.C1Chart
{
	//----------------------------------------------------------------
	/// <summary>
	/// Defines the size, shape, and color of symbols.
	/// </summary>
	public class ChartSymbolStyle
	{
		internal SymbolShapeEnum m_shape;
		private int m_size = 5;
		internal Color m_color = Color.Empty;

		/// <summary>
		/// Owner that is told of changes; it may stay null, and then NotifyChanges does nothing.
		/// </summary>
		internal iNotifyChanges m_notify;
		//----------------------------------------------------------------
		internal bool m_colorModified;
		//----------------------------------------------------------------
		internal bool m_shapeModified;

		//----------------------------------------------------------------
		public ChartSymbolStyle()
		{
		}
		//----------------------------------------------------------------
		internal ChartSymbolStyle( iNotifyChanges notify)
		{
			m_notify = notify;
		}

		//----------------------------------------------------------------
		internal void setNotifyChanges( iNotifyChanges notify)
		{
			m_notify = notify;
		}

		//----------------------------------------------------------------
		internal virtual void NotifyChanges()
		{
			if ( m_notify != null)
				m_notify.NotifyChanges();
		}

		//----------------------------------------------------------------
		/// <summary>
		/// Property for the symbol size in points.
		/// </summary>
		[XmlAttribute, DefaultValue(5)]
		public int Size
		{
			get
			{
				return m_size;
			}
			set
			{
				// The comparison uses the raw value, and clamping happens afterwards: setting -3
				// stores 0, and setting 7 when the size is already 7 neither stores nor notifies.
				if ( m_size != value)
				{
					if ( value < 0)
						value = 0;
					m_size = value;
					NotifyChanges();
				}
			}
		}

		//----------------------------------------------------------------
		/// <summary>
		/// Property for the symbol color.
		/// </summary>
		[XmlAttribute]
		public Color Color
		{
			get
			{
				return m_color;
			}
			set 
			{
				// The flag is raised before the comparison, so assigning the current color still
				// marks it as modified without raising a notification.
				m_colorModified = true;
				if ( m_color != value)
				{
					m_color = value;
					NotifyChanges();
				}
			}
		}

		//----------------------------------------------------------------
		/// <summary>
		/// The SymbolShapeEnum to use to draw symbols
		/// </summary>
		[XmlAttribute, DefaultValue(SymbolShapeEnum.None)]
		public SymbolShapeEnum Shape
		{
			get
			{
				return m_shape;
			}
			set
			{
				// As with Color, assigning the current shape still sets the modified flag but
				// skips the notification.
				m_shapeModified = true;
				if ( m_shape != value)
				{
					m_shape = value;
					NotifyChanges();
				}
			}
		}

		//----------------------------------------------------------------
		/// <summary>
		/// A useful string representation
		/// </summary>
		/// <returns>shape, color, size</returns>
		public override string ToString()
		{
			// Joins shape, color and size with commas; a size of 5 ends the string with "5 pixel".
			return( m_shape.ToString()
				+ ", " + m_color.ToString()
				+ ", " + m_size.ToString() + " pixel");
		}

		//----------------------------------------------------------------
	}
    //----------------------------------------------------------------
}

using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing;
using C1.Util;
using C1.Util.Localization;
using C1.Util.Licensing;
using C1.Win.C1ChartBase;
using C1.Util.Styles;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// Defines an axis by its position (X, Y, Y2), style and scale.
	/// </summary>
	public class Axis
	{
		internal ChartAxis	m_axis;
		/// <summary>
		/// True only for axes made by the public constructor. Axes that wrap an existing engine
		/// axis leave it false, so their Compass setter checks orientation and updates alignment.
		/// </summary>
		internal bool m_nocalc;

		/// <summary>
		/// Create a axis.
		/// </summary>
		public Axis()
		{
			m_axis = new ChartAxis();
			m_nocalc = true;
		}
		
		internal Axis (ChartAxis axis)
		{
			m_axis = axis;
		}
		internal ChartAxis _axis
		{
			get { return m_axis; }
		}

		internal static Axis newAxisFromChartAxis (ChartAxis axis)
		{
			if (axis == null)
				return null;
			else
				return new Axis (axis);
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		public System.Drawing.Rectangle GetAxisRect()
		{
            // A circular X axis reports its circular bounds instead of its ordinary rectangle.
            if (m_axis._isAxisX && m_axis._isCircular)
                return m_axis._circularRect;

            return m_axis._rect;
		}
		
		// Appearance Properties

		/// <summary>
		/// The foreground color.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), XmlAttributeAttribute]
		public System.Drawing.Color ForeColor
		{
			get {	return m_axis.Style.ForeColor; }
			set {	m_axis.Style.ForeColor = value; }
		}
		/// <summary>
		/// Indicates whether the ForeColor property should be serialized.
		/// </summary>
		/// <returns>True if the value has changed.</returns>
		public bool ShouldSerializeForeColor()
		{
			return m_axis.Style._ForeColorSpecialized();
		}
		public void ResetForeColor()
		{
			m_axis.Style._ForeColorReset();
		}

		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
		public Font Font
		{
			get {	return m_axis.Style.Font; }
			set {	m_axis.Style.Font = value; }
		}
		/// <summary>
		/// Indicates whether the Font property should be serialized.
		/// </summary>
		/// <returns>True if the value has changed.</returns>
		public bool ShouldSerializeFont()
		{
			return m_axis.Style._FontSpecialized();
		}
		public void ResetFont()
		{
			m_axis.Style._FontReset();
		}
		
		/// <summary>
		/// Determines how the text is located on the coords. system: left border, center.
		/// </summary>
		[DefaultValue(StringAlignment.Center), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), XmlAttributeAttribute]		
		public System.Drawing.StringAlignment Alignment
		{
			get { return m_axis._alignment; }
			set { m_axis._alignment = value; }
		}
		
		/// <summary>
		/// Determines the rotation of the annotations.
		/// </summary>
		[XmlAttributeAttribute, EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		internal RotationEnum Rotation
		{
			get {	return (RotationEnum)m_axis.Style.Rotation; }
			set {	m_axis.Style.Rotation = (C1.Util.Styles.RotationEnum)value; }
		}

		/// <summary>
		/// Sets label (Text) for axis.
		/// </summary>
		[DefaultValue("")]
		public string Text
		{
			get 
			{ 
				return m_axis.Text;	
			}
			set
			{
				m_axis.Text = value;	
			}
		}

		/// <summary>
		/// Allows you to manually set the maximum axis value that allows precise axis scaling.
		/// </summary>
		[XmlAttributeAttribute]  
		public double Max
		{
			get 				{ return m_axis.Max; }
			set
			{
				m_axis.Max = value;
			}
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		public bool ShouldSerializeMax()
		{
			// Max is persisted only while automatic scaling is off. With AutoMax on, the engine
			// recalculates it from the data.
			return !m_axis.AutoMax;
		}

		/// <summary>
		/// Allows you to manually set the minimum axis value that allows precise axis scaling.
		/// </summary>
		[XmlAttributeAttribute]  
		public double Min
		{
			get 				{ return m_axis.Min; }
			set
			{
				m_axis.Min = value;
			}
		}
		public bool ShouldSerializeMin()
		{
			// Same rule as Max, keyed on AutoMin.
			return !m_axis.AutoMin;
		}

		/// <summary>
		/// Name of the axis. Can be: "AxisX", "AxisY", "AxisY2" or the label of the axis.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		  
		public string Name
		{
			get {	return m_axis.Name; }
		}

		public override string ToString()
		{
			// Returns Name so the axis shows by name in lists and designers.
			return m_axis.Name;
		}

		// Annotation
		
		/// <summary>
		/// Determines the rotation of the annotations.
		/// </summary>
		[DefaultValue(0), 
		XmlAttributeAttribute, EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		internal int AnnotationRotation
		{
			get {	return m_axis.AnnotationRotation; }
			set {	m_axis.AnnotationRotation = value; }
		}


		/// <summary>
		/// Determines the format for labels of the major tick marks.
		/// </summary>
		[DefaultValue(FormatEnum.NumericGeneral),  
		XmlAttributeAttribute]
		public virtual FormatEnum AnnoFormat
		{
			get {	return m_axis.AnnoFormat; }
			set {	m_axis.AnnoFormat = value; }
		}

		/// <summary>
		/// Similar to Annofomat.
		/// </summary>
		[DefaultValue("")]
		public virtual string AnnoFormatString
		{
			get {	return m_axis.AnnoFormatString; }
			set {	m_axis.AnnoFormatString = value; }
		}

		/// <summary>
		/// Determines the thickness in pixels of the axis line. Default is 2.
		/// </summary>
		[DefaultValue(2),
		XmlAttributeAttribute]
		  
		public int Thickness
		{
			get {	return m_axis.Thickness; }
			set {	m_axis.Thickness = value; }
		}

		/// <summary>
		/// Determines the direction (increasing or decreasing) in which the values are drawn along the axis. 
		/// When Reversed is True the axis direction is reversed and the values increase 
		/// down or left instead of up or right.
		/// </summary>
		[DefaultValue(false), 
		XmlAttributeAttribute]
		  
		public bool Reversed
		{
			get {	return m_axis.Reversed; }
			set {	m_axis.Reversed = value; }
		}

		// Major Unit

		/// <summary>
		/// Size of the lines (Major Unit between values). 
		/// Allows you to manually set the increment between major divisions on the axis. 
		/// If AutoMajor is set to True, this value will be overwritten internally. 
		/// You can still retreive the value of UnitMajor after setting AutoMajor to True.
		/// </summary>
		[XmlAttributeAttribute]
		public double UnitMajor
		{
			get 				{ return m_axis.UnitMajor; }
			set
			{
				m_axis.UnitMajor = value;
			}
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		public bool ShouldSerializeUnitMajor()
		{
			// UnitMajor is persisted only while AutoMajor is off, because otherwise the engine
			// overwrites it.
			return !m_axis.AutoMajor;
		}

		[XmlAttributeAttribute]
		  
		public double UnitMinor
		{
			get 				{ return m_axis.UnitMinor; }
			set
			{
				m_axis.UnitMinor = value;
			}
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		public bool ShouldSerializeUnitMinor()
		{
			// Same rule as UnitMajor, keyed on AutoMinor.
			return !m_axis.AutoMinor;
		}

		/// <summary>
		/// True determines that the major divisions are set automatically, according to the axis' minimum &amp; maximum values.
		/// </summary>
		[DefaultValue(true), 
		XmlAttributeAttribute]
		public bool AutoMajor
		{
			get 				{ return m_axis.AutoMajor; }
			set				{ m_axis.AutoMajor = value; }
		}

		[DefaultValue(true), 
		XmlAttributeAttribute]
		  
		public bool AutoMinor
		{
			get 				{ return m_axis.AutoMinor; }
			set				{ m_axis.AutoMinor = value; }
		}

		/// <summary>
		/// True determines that Max is set automatically according to the data being displayed in the chart. 
		/// If chart data varies, Max will be recalculated internally.
		/// </summary>
		[DefaultValue(true), 
		XmlAttributeAttribute]
		public bool AutoMax
		{
			get 				{ return m_axis.AutoMax; }
			set				{ m_axis.AutoMax = value; }
		}

		/// <summary>
		/// True determines that Minimum is set automatically according to the data being displayed in the chart. 
		/// If chart data varies, Minimum will be recalculated internally.
		/// </summary>
		[DefaultValue(true), 
		XmlAttributeAttribute]
		public bool AutoMin
		{
			get 				{ return m_axis.AutoMin; }
			set				{ m_axis.AutoMin = value; }
		}
		
		/// <summary>
		/// Defines the placement of the axis major tick marks.
		/// </summary>
		[DefaultValue(TickMarksEnum.Outside), 
		XmlAttributeAttribute]
		public TickMarksEnum TickMajor
		{
			get 				{ return m_axis.TickMajor; }
			set				{ m_axis.TickMajor = value; }
		}

		[DefaultValue(TickMarksEnum.Outside), 
		XmlAttributeAttribute]
		public TickMarksEnum TickMinor
		{
			get	{ return m_axis.TickMinor; }
			set	{ m_axis.TickMinor = value; }
		}

		/// <summary>
		/// Determines which labels are visible.
		/// </summary>
		[DefaultValue(TickLabelsEnum.NextToAxis),
		XmlAttributeAttribute]  
		public TickLabelsEnum TickLabels
		{
			get 
			{ return m_axis.TickLabels; }
			set
			{
				m_axis.TickLabels = value;
			}
		}


		public ChartGridStyle GridMajor
		{
			get 
			{ return m_axis.GridMajor; }
			set
			{
				m_axis.GridMajor = value;
			}
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		public bool ShouldSerializeGridMajor()
		{
			// Persisted only when the grid style differs from its default.
			return false == m_axis.GridMajor.IsDefault();
		}


		public ChartGridStyle GridMinor
		{
			get 
			{ return m_axis.GridMinor; }
			set
			{
				m_axis.GridMinor = value;
			}
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		public bool ShouldSerializeGridMinor()
		{
			return false == m_axis.GridMinor.IsDefault();
		}


		[DefaultValue(AnnotationMethodEnum.Values),
		XmlAttributeAttribute]  
		public AnnotationMethodEnum AnnoMethod
		{
			get 
			{ return m_axis.AnnoMethod; }
			set
			{
				m_axis.AnnoMethod = value;
			}
		}
		
		/// <summary>
		/// The value labels of the axis.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		CollectionElementType(typeof(C1.Win.C1Chart.ValueLabel))]
		public ValueLabelsCollection ValueLabels
		{
			get {	return m_axis.ValueLabels; }
		}


		// ---------------------------------

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(0), XmlAttributeAttribute]
		internal int _onTop
		{
			// Raw backing value for OnTop. 0 is the value that ShouldSerializeOnTop and ResetOnTop
			// treat as the default.
			get {	return m_axis._onTop; }
			set {	m_axis._onTop = value; }
		}

		/// <summary>
		/// True causes the axis to be refreshed each time the chart is redrawed. 
		/// Set it to false to improve performance on the Chart when the axes don't have to be redrawn.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool OnTop
		{
			get {	return m_axis.OnTop; }
			set {	m_axis.OnTop = value; }
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		public bool ShouldSerializeOnTop()
		{
			return m_axis._onTop != 0;
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		public void ResetOnTop()
		{
			// The engine is notified only when the value actually changes, so a repeated reset
			// sends no change notification.
			if (m_axis._onTop != 0)
			{
				m_axis._onTop = 0;
				m_axis.NotifyChanges();
			}
		}

		/// <summary>
		/// Gets / sets the compass position of the axis.
		/// </summary>
		[XmlAttributeAttribute]
		public CompassEnum Compass
		{
			get	{ return m_axis.Compass; }
			set
			{ 
				// Axes from the public constructor store any compass value as given, with no
				// orientation check or alignment change.
				if (m_nocalc)
				{
					m_axis.Compass = value;
					return;
				}
				// A new compass is accepted only if it suits the axis orientation: North or South
				// for horizontal axes, East or West for vertical ones, and any of the four for
				// circular axes. An accepted value also sets the matching label alignment. A
				// rejected value keeps the current compass; for example, a vertical Y axis set to
				// North stays where it is and no alignment changes. Values other than the four
				// cases are likewise ignored.
				bool bVertical = m_axis.isVertical;
				bool bCircular = m_axis._isCircular;
				CompassEnum nRealCompass = m_axis.Compass;
				// Calculate new alignments with new compass.
				switch (value)
				{
					case (CompassEnum.North):
						if (!bVertical || bCircular)
						{
							m_axis.Style.VerticalAlignment = AlignVertEnum.Top;
							nRealCompass = value;
						}
						break;
					case (CompassEnum.South):
						if (!bVertical || bCircular)
						{
							m_axis.Style.VerticalAlignment = AlignVertEnum.Bottom;
							nRealCompass = value;
						}
						break;
					case (CompassEnum.East):
						if (bVertical || bCircular)
						{
							m_axis.Style.HorizontalAlignment = AlignHorzEnum.Far;
							nRealCompass = value;
						}
						break;
					case (CompassEnum.West):
						if (bVertical || bCircular)
						{
							m_axis.Style.HorizontalAlignment = AlignHorzEnum.Near;
							nRealCompass = value;
						}
						break;
				}
				// The engine is written only when the compass actually changes.
				if (m_axis.Compass != nRealCompass) 
					m_axis.Compass = nRealCompass;
			}
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		public bool ShouldSerializeCompass()
		{
			// A circular X axis always persists its compass, whatever the default.
			if (_axis._isCircular && _axis._isAxisX)
				return true;
			// Do not serialize default value
			if (m_axis.m_defCompass)
				return false;
			// Otherwise the compass is persisted only when it differs from the default for the
			// axis's role and orientation.
			return this.Compass != GetDefaultCompass();
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		public void ResetCompass()
		{
			// Goes through the Compass setter, so the same orientation check and alignment update
			// apply.
			Compass = GetDefaultCompass();
		}
		// return pre-defined compass for axis, depend on its role and isVertical property
		private CompassEnum GetDefaultCompass()
		{
			// Vertical axes default to West for X and Y and East for Y2. Horizontal axes default
			// to South for X and Y and North for Y2. An axis with none of the role flags gets
			// West.
			CompassEnum comp = CompassEnum.West;
			bool isvert = m_axis.isVertical;
			if (isvert)
			{
				if (m_axis._isAxisX)
				{
					comp = CompassEnum.West;
				}
				else if (m_axis._isAxisY)
				{
					comp = CompassEnum.West;
				}
				else if (m_axis._isAxisY2)
				{
					comp = CompassEnum.East;
				}
			}
			else
			{
				if (m_axis._isAxisX)
				{
					comp = CompassEnum.South;
				}
				else if (m_axis._isAxisY)
				{
					comp = CompassEnum.South;
				}
				else if (m_axis._isAxisY2)
				{
					comp = CompassEnum.North;
				}
			}
			return comp;
		}

		/// <summary>
		/// Determines whether the axis is visible.
		/// </summary>		
		[DefaultValue(true),
		XmlAttributeAttribute]
		public bool Visible
		{
			get	{	return m_axis.Visible;	}
			set	{	m_axis.Visible = value;}
		}

		// ---------------------------------

		/// <summary>
		/// Determines whether the axis is tend to be logarithmic.
		/// </summary>
		[DefaultValue(false),
		XmlAttributeAttribute]
		public bool IsLogarithmic
		{
			get			{ return m_axis.IsLogarithmic; }
			set			{ m_axis.IsLogarithmic = value; }
		}
	}
}

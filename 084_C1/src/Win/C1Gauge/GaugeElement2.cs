using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;

namespace C1.Win.C1Gauge
{
	/// <summary>
	/// Base for gauge elements: owns its clippings, value colors and shadow, saves and loads itself
	/// as XML, and filters its properties in the property grid.
	/// </summary>
	public abstract class C1GaugeDecorator:ICloneable,IDisposable,ICustomTypeDescriptor,IGaugeHost,IGaugeElement,IGaugeDrawable
	{
		// visible, by default, all decorator is drawn
		bool _visible = true;		
		// hit test detection, enabled by default
		bool _hitTestable = true;
		
		// the gauge that hosts the element
		GaugeBase  _owner = null;
		
		// this is the unique value for the decorator, it will be initialized in its constructor.
		long     _key = 0;

		// relative position inside the gauge, initialized with the default location
		double   _location;

		C1GaugeAlignment _alignment = C1GaugeAlignment.Center;
		int _alignmentOffset = 0;

		string _colorMapName = String.Empty;

		C1GaugeValueColorFalloff _valueColorFalloff = C1GaugeValueColorFalloff.Linear;
		string _name = String.Empty;
		ClippingCollection _clippings;
		ShadowSettings _shadow;
		ValueColorCollection _valueColors;

		/// <summary>
		/// Returns the XML element name used by LoadFromDocument and WriteElement.
		/// </summary>
		internal abstract string GetElementName();
		/// <summary>
		/// Used by Clone to create the new empty instance that CopyFrom then fills.
		/// </summary>
		internal abstract GaugeElement2 CreateInstance();
		/// <summary>
		/// Supplies the default location; it is used as the constructor value, the XML fallback and
		/// the value WriteAttributes omits.
		/// </summary>
		internal abstract double GetDefaultLocation();
		internal abstract void Draw(Graphics g, bool shadow);

		/// <summary>
		/// Collections and shadow are created here with this element as owner, so derived code can
		/// rely on them never being null.
		/// </summary>
		public C1GaugeDecorator()
		{
			this._key = GaugeHelper.NextId();
			// Calls an abstract member from the constructor, so the derived override runs before
			// the derived constructor body.
			this._location = this.GetDefaultLocation();
			this._clippings = new ClippingCollection(this);
			this._valueColors = new ValueColorCollection(this);
			this._shadow = new ShadowSettings((IGaugeElement)this,false);
		}

		#region OnDispose
		internal virtual void OnDispose()
		{
		}
		#endregion OnDispose

		#region IO
		#region Read & Write
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void LoadFromDocument(XmlDocument doc)
		{
			// GetElementName is an XPath from the document root; when nothing matches, the element is
			// left untouched.
			XmlNode node = doc.SelectSingleNode(this.GetElementName());
			if(node != null)
			{
				ReadElement(node);
			}
		}

		internal void ReadElement(XmlNode node)
		{
			ReadAttributes(node);
			this.ReadChildren(node);
		}

		internal virtual void ReadAttributes(XmlNode node)
		{
			SetName(XmlAttributeHelper.ReadStringAttribute(node,"name",String.Empty));
			// Replaces the key from NextId with the stored one, so links such as value color views
			// keep resolving after load.
			this.SetElementId(XmlAttributeHelper.ReadViewTag(node));
			this.SetVisible(XmlAttributeHelper.ReadBoolAttribute(node,"visible",true));
			this.SetHitTestable(XmlAttributeHelper.ReadBoolAttribute(node,"hitTestable",true));
			// The fallback is the derived default, matching WriteAttributes, which omits the
			// location when it equals that default.
			this.SetLocation(XmlAttributeHelper.ReadDoubleAttribute(node,"location",this.GetDefaultLocation()));
			string align = XmlAttributeHelper.ReadStringAttribute(node,"alignment",String.Empty);
			if(align.Length > 0)
			{   
				// Enum.Parse throws on a name it does not know; an empty attribute falls back to
				// Center.
				SetAlignment((C1GaugeAlignment) Enum.Parse(typeof(C1GaugeAlignment),align));
			}
			else
			{
				SetAlignment(C1GaugeAlignment.Center);
			}
			this.SetAlignmentOffset(XmlAttributeHelper.ReadIntAttribute(node,"alignmentOffset",0));
			this.SetColorMapName(XmlAttributeHelper.ReadStringAttribute(node,"colorMapName",String.Empty));
			align = XmlAttributeHelper.ReadStringAttribute(node,"valueColorFalloff",String.Empty);
			if(align.Length > 0)
			{
				SetValueColorFalloff((C1GaugeValueColorFalloff)Enum.Parse(typeof(C1GaugeValueColorFalloff),align));
			}
			else
			{
				SetValueColorFalloff(C1GaugeValueColorFalloff.Linear);
			}
		}

		/// <summary>
		/// Clippings and value colors are cleared before reading, so loading replaces the existing
		/// lists instead of adding to them.
		/// </summary>
		internal virtual void ReadChildren(XmlNode node)
		{
			// SelectNodeOrDummy is used so the shadow is reset even when no shadow node exists.
			this.GetShadow().ReadXml(XmlAttributeHelper.SelectNodeOrDummy(node,"shadow"));
			GetClippings().Clear();
			foreach(XmlNode clippingNode in node.SelectNodes("clippings/clipping"))
			{
				Clipping clipping = new Clipping();
				// Each item is added before it is loaded, so it is already attached to this
				// element when LoadFrom or ReadXml runs.
				this.GetClippings().Add(clipping);
				clipping.LoadFrom(clippingNode);
			}
			GetValueColors().Clear();
			foreach(XmlNode colorNode in node.SelectNodes("valueColors/valueColor"))
			{
				ValueColor color = new ValueColor();
				this.GetValueColors().AddColor(color);
				color.ReadXml(colorNode);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void WriteElement(XmlWriter writer)
		{
			writer.WriteStartElement(GetElementName());
			WriteAttributes(writer);
			WriteChildren(writer);
			writer.WriteEndElement();
		}

		internal virtual void WriteAttributes(XmlWriter writer)
		{
			XmlAttributeHelper.WriteStringAttribute(writer,"name",GetName(),string.Empty);
			XmlAttributeHelper.WriteViewTag(writer,GetElementId());
			XmlAttributeHelper.WriteBoolAttribute(writer,"visible",GetVisible2(),true);
			XmlAttributeHelper.WriteBoolAttribute(writer,"hitTestable",GetHitTestable(),true);
			// The location attribute is omitted when equal to GetDefaultLocation(), which ReadAttributes
			// uses as its fallback.
			XmlAttributeHelper.WriteDoubleAttribute(writer,"location",GetLocation(),GetDefaultLocation());
			// Center and Linear are not written; the readers restore them when the attribute is
			// missing.
			if(this.GetAlignment()!= C1GaugeAlignment.Center )
			{
				writer.WriteAttributeString("alignment",GetAlignment().ToString());
			}
			XmlAttributeHelper.WriteIntAttribute(writer,"alignmentOffset",GetAlignmentOffset(),0);
			XmlAttributeHelper.WriteStringAttribute(writer,"colorMapName",GetColorMapName(),String.Empty);
			if(GetValueColorFalloff() != C1GaugeValueColorFalloff.Linear)
			{
				writer.WriteAttributeString("valueColorFalloff",GetValueColorFalloff().ToString());
			}
		}

		internal virtual void WriteChildren(XmlWriter writer)
		{
			if(HasShadow())
			{
				GetShadow().WriteXml(writer,"shadow");
			}
			if( HasClippings() )
			{
				writer.WriteStartElement("clippings");
				foreach( Clipping clipping in GetClippings())
				{
					clipping.SaveTo(writer);
				}
				writer.WriteEndElement();
			}
			if( HasValueColors() )
			{
				writer.WriteStartElement("valueColors");
				foreach( ValueColor valColor in GetValueColors())
				{
					valColor.WriteXml(writer);
				}
				writer.WriteEndElement();
			}
		}
		#endregion Read & Write

		#region ReadDecoratorView & WriteDecoratorView
		/// <summary>
		/// Reads only the appearance part of a stored view; name and hit testing are not read here.
		/// </summary>
		internal void ReadDecoratorView(XmlNode node)
		{
			ReadDecoratorAttributes(node);
			this.ReadDecoratorChildren(node);
		}

		internal virtual void ReadDecoratorAttributes(XmlNode node)
		{
			this.SetVisible(XmlAttributeHelper.ReadBoolAttribute(node,"visible",true));
			this.SetLocation(XmlAttributeHelper.ReadDoubleAttribute(node,"location",this.GetDefaultLocation()));
			string align = XmlAttributeHelper.ReadStringAttribute(node,"alignment",String.Empty);
			if(align.Length > 0)
			{
				SetAlignment((C1GaugeAlignment) Enum.Parse(typeof(C1GaugeAlignment),align));
			}
			else
			{
				SetAlignment(C1GaugeAlignment.Center);
			}
			this.SetAlignmentOffset(XmlAttributeHelper.ReadIntAttribute(node,"alignmentOffset",0));
			this.SetColorMapName(XmlAttributeHelper.ReadStringAttribute(node,"colorMapName",String.Empty));
			align = XmlAttributeHelper.ReadStringAttribute(node,"valueColorFalloff",String.Empty);
			if(align.Length > 0)
			{
				SetValueColorFalloff((C1GaugeValueColorFalloff) Enum.Parse(typeof(C1GaugeValueColorFalloff),align));
			}
			else
			{
				SetValueColorFalloff(C1GaugeValueColorFalloff.Linear);
			}
		}

		internal virtual void ReadDecoratorChildren(XmlNode node)
		{
			this.GetShadow().ReadXml(XmlAttributeHelper.SelectNodeOrDummy(node,"shadow"));
			GetClippings().Clear();
			foreach(XmlNode clippingNode in node.SelectNodes("clippings/clipping"))
			{
				Clipping clipping = new Clipping();
				this.GetClippings().Add(clipping);
				clipping.LoadFrom(clippingNode);
			}
			// Value color views only update colors already present, matched by view tag; a tag
			// with no match is skipped and none are added or removed.
			long key;
			foreach(XmlNode colorNode in node.SelectNodes("valueColors/valueColorView"))
			{
				key = XmlAttributeHelper.ReadViewTag(colorNode);
				ValueColor color = GetValueColors().FindById(key);
				if(color != null)
				{
					color.ReadAppearance(colorNode);
				}
			}
		}

		internal void WriteDecoratorView(XmlWriter writer)
		{
			writer.WriteStartElement("decoratorView");
			WriteDecoratorAttributes(writer);
			WriteDecoratorChildren(writer);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes the same appearance set that ReadDecoratorAttributes reads, plus the view tag
		/// used to match the element.
		/// </summary>
		internal virtual void WriteDecoratorAttributes(XmlWriter writer)
		{
			XmlAttributeHelper.WriteViewTag(writer,GetElementId());
			XmlAttributeHelper.WriteBoolAttribute(writer,"visible",GetVisible2(),true);
			XmlAttributeHelper.WriteDoubleAttribute(writer,"location",GetLocation(),GetDefaultLocation());
			if(this.GetAlignment()!= C1GaugeAlignment.Center )
			{
				writer.WriteAttributeString("alignment",GetAlignment().ToString());
			}
			XmlAttributeHelper.WriteIntAttribute(writer,"alignmentOffset",GetAlignmentOffset(),0);
			XmlAttributeHelper.WriteStringAttribute(writer,"colorMapName",GetColorMapName(),String.Empty);
			if(GetValueColorFalloff() != C1GaugeValueColorFalloff.Linear)
			{
				writer.WriteAttributeString("valueColorFalloff",GetValueColorFalloff().ToString());
			}
		}

		internal virtual void WriteDecoratorChildren(XmlWriter writer)
		{
			if(HasShadow())
			{
				GetShadow().WriteXml(writer,"shadow");
			}
			if( HasClippings() )
			{
				writer.WriteStartElement("clippings");
				foreach( Clipping clipping in GetClippings())
				{
					clipping.SaveTo(writer);
				}
				writer.WriteEndElement();
			}
			if( HasValueColors() )
			{
				writer.WriteStartElement("valueColors");
				foreach( ValueColor valColor in GetValueColors())
				{
					valColor.WriteAppearance(writer);
				}
				writer.WriteEndElement();
			}
		}

		object System.ICloneable.Clone()
		{
			GaugeElement2 clone = CreateInstance();
			clone.CopyFrom(this);
			return clone;
		}

		/// <summary>
		/// Clippings and value colors are added to existing lists, not replacing them, so the
		/// target is expected to be freshly created as in Clone; each item is cloned so the two
		/// elements share none.
		/// </summary>
		internal virtual void CopyFrom(GaugeElement2 src)
		{
			// Name, key and owner are not copied.
			this._hitTestable = src._hitTestable;
			this._visible = src._visible;
			this._location = src._location;
			this._alignment = src._alignment;
			this._alignmentOffset = src._alignmentOffset;
			this._colorMapName = src._colorMapName;
			this._valueColorFalloff = src._valueColorFalloff;
			this._shadow.CopyFrom(src._shadow);
			foreach(Clipping s in src._clippings)
			{
				this._clippings.Add((Clipping)((ICloneable)s).Clone());
			}
			foreach(ValueColor s in src._valueColors)
			{
				this._valueColors.AddColor((ValueColor)((ICloneable)s).Clone());
			}
		}
		#endregion ReadDecoratorView & WriteDecoratorView

		#endregion IO

		#region Dispose
		void System.IDisposable.Dispose()
		{
			OnDispose();
		}

		#endregion Dispose

		#region ICustomTypeDescriptor Members
		AttributeCollection System.ComponentModel.ICustomTypeDescriptor.GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this, true);
		}
		string System.ComponentModel.ICustomTypeDescriptor.GetClassName()
		{
			return TypeDescriptor.GetClassName(this, true);
		}
		string System.ComponentModel.ICustomTypeDescriptor.GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, true);
		}
		TypeConverter System.ComponentModel.ICustomTypeDescriptor.GetConverter()
		{
			return TypeDescriptor.GetConverter(this, true);
		}
		EventDescriptor System.ComponentModel.ICustomTypeDescriptor.GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}
		PropertyDescriptor System.ComponentModel.ICustomTypeDescriptor.GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this, true);
		}
		object System.ComponentModel.ICustomTypeDescriptor.GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		EventDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetEvents(System.Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}

		EventDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}

		// When browsable properties are requested, the list is filtered by IsPropertyBrowsable.
		PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetProperties(System.Attribute[] attributes)
		{
			// The Browsable filter applies only when a BrowsableAttribute(true) is in the
			// requested attributes; other requests get the full list.
			PropertyDescriptorCollection properties= TypeDescriptor.GetProperties ( this, attributes ,true );
			for(int i=0; i< attributes.Length; i++)
			{
				System.ComponentModel.BrowsableAttribute att = attributes[i] as System.ComponentModel.BrowsableAttribute;
				if(att != null && att.Browsable)
				{
                    properties = GetCustTypeDescriptorProperties(properties);
					break;
				}
			}
			return properties;
		}

		private PropertyDescriptorCollection GetCustTypeDescriptorProperties(PropertyDescriptorCollection props)
		{
			ArrayList arrangedProperties = new ArrayList(props.Count);
			foreach (PropertyDescriptor pd in props)
			{
				if (IsPropertyBrowsable(pd.Name))
				{
					arrangedProperties.Add(pd);
				}
			}
			PropertyDescriptor[] propArray = new PropertyDescriptor[arrangedProperties.Count];
			arrangedProperties.CopyTo(propArray, 0);

			return new PropertyDescriptorCollection(propArray);
		}

        /// <summary>
        /// Determines the standard properties that are to be visible in the property window.
        /// </summary>
		internal virtual bool IsPropertyBrowsable(string propertyName)
		{
             // When a color map name is set, the map supplies colors and falloff, so these two
             // properties are hidden from the grid.
             if (_colorMapName.Length > 0 && (propertyName == "ValueColorFalloff" || propertyName == "ValueColors"))
             {
                 return false;
             }
             return true;
		}

		PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetProperties()
		{
			return TypeDescriptor.GetProperties(this, true);
		}

        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}
		#endregion ICustomTypeDescriptor Members

		#region IGaugeHost, IGaugeElement & IGaugeDrawable Members
		bool IGaugeHost.IsHitTestEnabled()
		{
			// True only with hit testing on and an owner in design mode.
			return this._hitTestable && _owner != null && _owner.HitTestable;
		}

		IGaugeRenderer IGaugeHost.GetRenderer()
		{
			return _owner;
		}

		GaugeBase IGaugeElement.GetOwner()
		{
			return _owner;
		}

		GaugeContainer IGaugeElement.GetContainer()
		{
			if(_owner == null)
			{
				return null;
			}
			return ((IGaugeElement)_owner).GetContainer();
		}

		void IGaugeElement.NotifyChanged(bool value)
		{
			this.NotifyChanged();
		}

		void IGaugeDrawable.Draw(Graphics g, bool shadow)
		{
			// Non-shadow passes always draw; shadow passes draw only when shadow opacity is above
			// zero, otherwise layout is reset.
			if(!shadow || _shadow.ComputedOpacity > 0f)
			{
				this.Draw(g,shadow);
				return;
			}
			this.OnLayoutReset();
		}

		bool IGaugeDrawable.IsShadowVisible()
		{
			return _shadow.ResolveAppearance();
		}

		bool IGaugeHost.GetHitTestable()
		{
			return this.GetHitTestable();
		}

		void IGaugeHost.SetHitTestable(bool value)
		{
			this.SetHitTestable(value);
		}
		#endregion

		#region Properties-Public

		/// <summary>
		/// Gets the gauge that owns the element.
		/// </summary>
		public GaugeBase GetOwnerGauge()
		{
			return _owner;
		}

		/// <summary>
		/// Gets a value indicating whether the element can receive mouse events.
		/// </summary>
		public bool GetHitTestable()
		{
			return this._hitTestable;
		}

		/// <summary>
		/// Sets a value indicating whether the element can receive mouse events.
		/// </summary>
		public void SetHitTestable(bool value)
		{
			// Only a real change updates the container's hit testing, and only when the owner is
			// active and its enabler is enabled.
			if( this._hitTestable != value )
			{
				this._hitTestable = value;
				if(_owner!=null && _owner.HitTestable)
				{
					GaugeContainer container = _owner.GetContainer();
					Enabler enabler = container != null ? (Enabler)container.OwnerControl() : null;
					if(enabler != null && enabler.Enabled)
					{
						container.PostNotification((IGaugeRenderer)_owner,(IGaugeHost)this,false);
					}
				}
			}
		}

		/// <summary>
		/// Gets the name of the element.
		/// </summary>
		public string GetName()
		{
			return this._name;
		}

		/// <summary>
		/// Sets the name of the element; null is stored as an empty string.
		/// </summary>
		public void SetName(string value)
		{
			if( value == null)
			{
				value = String.Empty;
			}
			this._name = value;
		}

		/// <summary>
		/// Gets the unique key of the element.
		/// </summary>
		public long GetElementId()
		{
			return this._key;
		}

		/// <summary>
		/// Sets the unique key of the element.
		/// </summary>
		public void SetElementId(long value)
		{
			this._key = value;
		}

		#region Location
		/// <summary>
		/// Gets the relative position of the element inside the gauge.
		/// </summary>
		public double GetLocation()
		{
			return _location;
		}

		/// <summary>
		/// Sets the relative position of the element inside the gauge; NaN is ignored.
		/// </summary>
		public void SetLocation(double value)
		{
			if( this._location != value && !Double.IsNaN(value))
			{
				this._location = value;
				this.NotifyChanged();
			}
		}

		/// <summary>
		/// Determines whether the location differs from its default value.
		/// </summary>
		protected bool HasCustomLocation()
		{
			return _location != GetDefaultLocation();
		}

		/// <summary>
		/// Restores the default location.
		/// </summary>
		protected void ResetLocation()
		{
			SetLocation(GetDefaultLocation());
		}

		#endregion Location

		#region Alignment
		/// <summary>
		/// Gets one of the values of the <see cref="C1GaugeAlignment"/> enumeration.
		/// </summary>
		public C1GaugeAlignment GetAlignment()
		{
			return this._alignment;
		}

		/// <summary>
		/// Sets one of the values of the <see cref="C1GaugeAlignment"/> enumeration.
		/// </summary>
		public void SetAlignment(C1GaugeAlignment value)
		{
			if(this._alignment != value)
			{
				this._alignment = value;
				this.NotifyChanged();
			}
		}
		#endregion Alignment

		#region AlignmentOffset
		/// <summary>
		/// Gets the offset used together with the alignment.
		/// </summary>
		public int GetAlignmentOffset()
		{
			return this._alignmentOffset;
		}

		/// <summary>
		/// Sets the offset used together with the alignment.
		/// </summary>
		public void SetAlignmentOffset(int value)
		{
			if(this._alignmentOffset != value)
			{
				this._alignmentOffset = value;
				this.NotifyChanged();
			}
		}
		#endregion AlignmentOffset

		#region Clippings
		/// <summary>
		/// Gets the clippings applied to the element.
		/// </summary>
		public ClippingCollection GetClippings()
		{
			return this._clippings;
		}

		/// <summary>
		/// We should call this function to determined whether we should serialize
		/// this property in the InitializeComponent.
		/// </summary>
		protected bool HasClippings()
		{
			return this._clippings.Count>0;
		}
		#endregion Clippings

		#region Shadow
		/// <summary>
		/// Gets the <see cref="ShadowSettings"/> object that represents the 
		/// drop shadow effect applied to the element. 
		/// </summary>
		public ShadowSettings GetShadow()
		{
			return this._shadow;
		}

		/// <summary>
		/// Copies the given shadow settings into the element; null is ignored.
		/// </summary>
		public void SetShadow(ShadowSettings value)
		{
			if(value != null)
			{
				this._shadow.CopyFrom(value);
				this.NotifyChanged();
			}
		}

		/// <summary>
		/// We should call this function to determined whether we should serialize this property  in the InitializeComponent.
		/// </summary>
		protected bool HasShadow()
		{
			return GaugeHelper.ShouldSerializeProperties( this._shadow );
		}

		/// <summary>
		/// Clears the name of the shadow settings.
		/// </summary>
		protected void ClearShadow()
		{
			this._shadow.ShadowName = String.Empty;
		}
		#endregion Shadow

		#region ColorMapName
		/// <summary>
		/// Gets the name of the color map used by the element.
		/// </summary>
		public string GetColorMapName()
		{
			return this._colorMapName;
		}

		/// <summary>
		/// Sets the name of the color map used by the element; null is stored as an empty string.
		/// </summary>
		public void SetColorMapName(string value)
		{
			if (value == null)
			{
				value = String.Empty;
			}
            if (_colorMapName != value)
            {
                _colorMapName = value;
                this.NotifyChanged();
            }
		}

		#endregion ColorMapName

		/// <summary>
		/// Gets the falloff used between value colors.
		/// </summary>
		public C1GaugeValueColorFalloff GetValueColorFalloff()
		{
			return this._valueColorFalloff;
		}

		/// <summary>
		/// Sets the falloff used between value colors.
		/// </summary>
		public void SetValueColorFalloff(C1GaugeValueColorFalloff value)
		{
			if(this._valueColorFalloff != value)
			{
				this._valueColorFalloff = value;
				NotifyChanged();
			}
		}

        /// <summary>
        /// Gets the value colors of the element.
        /// </summary>
		public ValueColorCollection GetValueColors()
		{
			return this._valueColors;
		}

		/// <summary>
		/// Determines whether the element has value colors.
		/// </summary>
		protected bool HasValueColors()
		{
			return this._valueColors.Count>0;
		}

		#region Visible
		/// <summary>
		/// Gets a value indicating whether the element is painted over the gauge control.
		/// </summary>
		public bool GetVisible2()
		{
			return this._visible;
		}

		/// <summary>
		/// Sets a value indicating whether the element is painted over the gauge control.
		/// </summary>
		public void SetVisible(bool value)
		{
			// Visibility changes invalidate the owner directly, because NotifyChanged skips hidden
			// elements and would miss the change to hidden.
			if(this._visible != value)
			{
				this._visible = value;
				if( this._owner != null )
				{
					this._owner.Invalidate(true);
				}
			}
		}
		#endregion Visible

		#endregion Properties-Public

		#region Methods-Public

		/// <summary>
		/// Fills the list with the item names available from the gauge and its container.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FillCommonFontNames(IList names)
		{
			// The list is always cleared first; with no owner it stays empty.
			names.Clear();
			if(_owner != null)
			{
				((CommonItemCollection)_owner.CommonFonts).CopyNamesTo(names);
				GaugeContainer container = _owner.GetContainer();
				if (container != null)
				{
					((CommonItemCollection)container.CommonFontsValue()).CopyNamesTo(names);
				}
			}
		}
		/// <summary>
		/// Gets the color maps available to the element.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FillColorMapNames(IList names)
		{
			names.Clear();
			if(_owner != null)
			{
				((CommonItemCollection)_owner.ColorMaps).CopyNamesTo(names);
			}
		}

		/// <summary>
		/// Gets the image map names available to the element.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FillImageMapNames(IList names)
		{
			names.Clear();
			if(_owner != null)
			{
				((CommonItemCollection)_owner.ImageMaps).CopyNamesTo(names);
			}
		}

		#endregion Methods-Public

		#region Methods-Protected
        internal virtual bool IsColorMapOverridden()
        {
            // Needs an owner, since _owner is read without a null check; a named map wins over the
            // element's own colors, and an unknown name falls back to them.
            ValueColorMap map = _owner.ColorMaps[_colorMapName];
            ValueColorCollection vcc = map != null ? map.ValueColors() : _valueColors;
            return vcc.HasPendingValue();
        }
		#endregion Methods-Protected

		#region Invoke Gauge Methods
		internal virtual  bool IsDecoratorView()
		{
			return false;
		}

		internal virtual  bool IsLocationOverridden()
		{
			return false;
		}

		internal virtual  void OnLayoutReset()
		{	
		}
		#endregion Invoke Gauge Methods

        #region ToString
		public override string ToString()
		{
			string desc = this.GetType().ToString();
			desc = desc.Substring(desc.LastIndexOf('.')+1);
			string name = this.GetName();
			string gaugeName = _owner != null ? _owner.Name : String.Empty;
			if( gaugeName.Length >0)
			{
				// The index is -1 when the owner's Decorators does not contain this element.
				int index = _owner.Decorators.IndexOf(this);
				if(name.Length > 0)
				{
					desc = desc + " [" + name + ", " + gaugeName + ".Decorators(" + index + ")]";
				}
				else
				{
					desc = desc + " [" + gaugeName + ".Decorators(" + index + ")]";
				}
			}
			else
			{
				if(name.Length > 0 )
				{
					desc = desc + " [" + name + "]";
				}
			}
			return desc;
		}
        #endregion ToString

        #region Value colors
      /// <summary>
      /// Adds the distance only when no entry lies within the owner's tolerance. On a logarithmic
      /// scale values are stored as their natural logarithm and zero or negative distances are
      /// rejected; e.g. 10 is stored as about 2.303.
      /// </summary>
      internal bool TryAddValue(List<double> distList, double distance)
      {
         double tolerance = _owner.Tolerance;
         if( _owner.IsLogarithmic)
         {
            if( distance <= 0 )
            {
               return false;
            }
            distance = Math.Log(distance);
         }

         for(int i=0; i<distList.Count; i++)
         {
            // The tolerance is applied to the stored, possibly logarithmic, values, so on a log
            // scale it limits the ratio between values, not their difference.
            if(Math.Abs(distList[i]-distance)<=tolerance)
            {
               return false;
            }
         }
         distList.Add(distance);
         return true;
      }

            /// <summary>
            /// This function will return a ValueColorFalloff and a ValueColorCollection.
            /// </summary>
            internal C1GaugeValueColorFalloff GetEffectiveColorFalloff(out ValueColorCollection vcc)
            {
                // A color map found by name overrides both the collection and falloff of the
                // element; this needs an owner.
                ValueColorMap map = _owner.ColorMaps[GetColorMapName()];
                if ( map != null)
                {
                    vcc = map.ValueColors();
                    return map.ValueColorFalloff();
                }
                vcc = GetValueColors();
                return this.GetValueColorFalloff();
            }

        #endregion Value colors

        #region Internal helper
		internal void SetGauge(GaugeBase owner)
		{
			this._owner = owner;
		}

		internal void NotifyChanged()
		{
			// Hidden or unowned elements do not repaint on property changes.
			if(_owner != null && GetVisible2())
			{
				_owner.Invalidate(true);
			}
        }
        #endregion Internal helper
	}
}

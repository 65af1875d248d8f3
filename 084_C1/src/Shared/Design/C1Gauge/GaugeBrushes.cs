namespace C1.Shared.Design.C1Gauge
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// Represents the gradient settings used in filling an element's background.
    /// </summary>
    public class GaugeGradient
    {
        #region ** fields

        private IGaugeItem _page;
        private double _centerPointX = 0.5;
        private double _centerPointY = 0.5;
        private double _focus = 0.5;
        private double _focusScaleX = 0;
        private double _focusScaleY = 0;
        private double _translateX = 0;
        private double _translateY = 0;
        private double _scaleX = 1;
        private double _scaleY = 1;
        private string _commonGradientName = string.Empty;
        private C1GaugeGradientDirection _direction = C1GaugeGradientDirection.ForwardDiagonal;
        private C1GaugeGradientFalloff _falloff;
        private CommonGradient2 _cachedGradient;

        #endregion

        #region ** ctor

		/// <summary>
		/// Parameterless constructor. Creates an instance without an owner.
		/// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public GaugeGradient()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GaugeGradient"/> class with
        /// specified owner element.
        /// </summary>
        /// <param name="page">
        /// Element that owns this object.
        /// </param>
        internal GaugeGradient(IGaugeItem page)
        {
            _page = page;
        }

        #endregion

        #region ** methods for serialization

		/// <summary>
		/// Loads this object with the specified XmlNode.
		/// </summary>
        internal void ReadFromXml(XmlNode node)
        {
            // Missing attributes load the same defaults that WriteXml leaves out, so a save
            // followed by a load gives back the same values. Enum.Parse throws on an unknown name.
            SetCommonGradientName(XmlAttributeHelper.ReadStringAttribute(node, "commonGradientName", string.Empty));

            var str = XmlAttributeHelper.ReadStringAttribute(node, "direction", string.Empty);

            if (str.Length > 0)
            {
                SetDirection((C1GaugeGradientDirection)Enum.Parse(typeof(C1GaugeGradientDirection), str));
            }
            else
            {
                SetDirection(C1GaugeGradientDirection.ForwardDiagonal);
            }

            str = XmlAttributeHelper.ReadStringAttribute(node, "falloff", string.Empty);

            if (str.Length > 0)
            {
                SetFalloff((C1GaugeGradientFalloff)Enum.Parse(typeof(C1GaugeGradientFalloff), str));
            }
            else
            {
                SetFalloff(C1GaugeGradientFalloff.Plain);
            }

            // The setters silently ignore NaN and out-of-range values, so a bad attribute keeps
            // the value this object already had rather than the default.
            SetCenterPointX(XmlAttributeHelper.ReadDoubleAttribute(node, "centerPointX", 0.5));
            SetCenterPointY(XmlAttributeHelper.ReadDoubleAttribute(node, "centerPointY", 0.5));
            SetFocus(XmlAttributeHelper.ReadDoubleAttribute(node, "focus", 0.5));
            SetFocusScaleX(XmlAttributeHelper.ReadDoubleAttribute(node, "focusScaleX", 0.0));
            SetFocusScaleY(XmlAttributeHelper.ReadDoubleAttribute(node, "focusScaleY", 0.0));
            SetTranslateX(XmlAttributeHelper.ReadDoubleAttribute(node, "translateX", 0.0));
            SetTranslateY(XmlAttributeHelper.ReadDoubleAttribute(node, "translateY", 0.0));
            SetScaleX(XmlAttributeHelper.ReadDoubleAttribute(node, "scaleX", 1));
            SetScaleY(XmlAttributeHelper.ReadDoubleAttribute(node, "scaleY", 1));
        }

		/// <summary>
		/// Writes to the specified XmlWriter in the specified element name.
		/// </summary>
		/// <param name="writer"><see cref="XmlWriter"/>.</param>
		/// <param name="elName">XML element name.</param>
        internal void WriteXml(XmlWriter writer, string elName)
        {
            writer.WriteStartElement(elName);

            // Each attribute is written only when it differs from its default. Those defaults must
            // match the ones ReadFromXml uses, or values will change on reload.
            XmlAttributeHelper.WriteStringAttribute(writer, "commonGradientName", this.GetCommonGradientName(), string.Empty);

            if (this.GetDirection() != C1GaugeGradientDirection.ForwardDiagonal)
                writer.WriteAttributeString("direction", this.GetDirection().ToString());

            // Falloff is left out when it is the enum's zero value.
            if (this.GetFalloff() != 0)
                writer.WriteAttributeString("falloff", this.GetFalloff().ToString());

            XmlAttributeHelper.WriteDoubleAttribute(writer, "centerPointX", this.GetCenterPointX(), 0.5);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "centerPointY", this.GetCenterPointY(), 0.5);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "focus", this.GetFocus(), 0.5);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "focusScaleX", this.GetFocusScaleX(), 0.0);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "focusScaleY", this.GetFocusScaleY(), 0.0);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "translateX", this.GetTranslateX(), 0.0);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "translateY", this.GetTranslateY(), 0.0);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "scaleX", this.GetScaleX(), 1.0);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "scaleY", this.GetScaleY(), 1.0);

            writer.WriteEndElement();
        }

        #endregion

        #region ** property fill methods

		/// <summary>
		/// Copies the data from the specified object into this object.
		/// </summary>
		/// <param name="other">Object to copy from.</param>
        internal void CopyFrom(GaugeGradient other)
        {
            // This copies values only. The owner is not copied and no change notification is
            // raised.
            _commonGradientName = other._commonGradientName;
            _direction = other._direction;
            _falloff = other._falloff;
            _centerPointX = other._centerPointX;
            _centerPointY = other._centerPointY;
            _focus = other._focus;
            _focusScaleX = other._focusScaleX;
            _focusScaleY = other._focusScaleY;
            _translateX = other._translateX;
            _translateY = other._translateY;
            _scaleX = other._scaleX;
            _scaleY = other._scaleY;
        }

        #endregion

        #region ** properties

		/// <summary>
		/// Gets the name of the common gradient whose properties this object uses.
		/// </summary>
        public string GetCommonGradientName()
        {
            return _commonGradientName;
        }

		/// <summary>
		/// Sets the name of the common gradient whose properties this object uses.
		/// </summary>
        public void SetCommonGradientName(string value)
        {
            // Null is stored as an empty string, which means no shared gradient.
            if (value == null)
            {
                value = string.Empty;
            }

            if (_commonGradientName != value)
            {
                _commonGradientName = value;
                OnPropertyChanged();
            }
        }

		/// <summary>
		/// Gets the direction of the gradient color.
		/// </summary>
        public C1GaugeGradientDirection GetDirection()
        {
            // Each getter returns the shared gradient's value only while CreateBrush is running.
            // The setters always write this object's own fields.
            return (_cachedGradient == null) ? _direction : _cachedGradient.GetDirection();
        }

		/// <summary>
		/// Sets the direction of the gradient color.
		/// </summary>
        public void SetDirection(C1GaugeGradientDirection value)
        {
            if (_direction != value)
            {
                _direction = value;
                OnPropertyChanged();
            }
        }

		/// <summary>
		/// Gets the falloff style of the gradient.
		/// </summary>
        public C1GaugeGradientFalloff GetFalloff()
        {
            return (_cachedGradient == null) ? _falloff : _cachedGradient.GetFalloff();
        }

		/// <summary>
		/// Sets the falloff style of the gradient.
		/// </summary>
        public void SetFalloff(C1GaugeGradientFalloff value)
        {
            if (_falloff != value)
            {
                _falloff = value;
                OnPropertyChanged();
            }
        }

		/// <summary>
		/// Gets the x-coordinate of the center point for a radial gradient.
		/// </summary>
        public double GetCenterPointX()
        {
            return (_cachedGradient == null) ? _centerPointX : _cachedGradient.GetCenterPointX();
        }

		/// <summary>
		/// Sets the x-coordinate of the center point for a radial gradient.
		/// </summary>
        public void SetCenterPointX(double value)
        {
            if (_centerPointX != value && !double.IsNaN(value))
            {
                _centerPointX = value;
                OnPropertyChanged();
            }
        }

		/// <summary>
		/// Gets the y-coordinate of the center point for a radial gradient.
		/// </summary>
        public double GetCenterPointY()
        {
            return (_cachedGradient == null) ? _centerPointY : _cachedGradient.GetCenterPointY();
        }

		/// <summary>
		/// Sets the y-coordinate of the center point for a radial gradient.
		/// </summary>
        public void SetCenterPointY(double value)
        {
            if (_centerPointY != value && !double.IsNaN(value))
            {
                _centerPointY = value;
                OnPropertyChanged();
            }
        }

		/// <summary>
		/// Gets the focus of the gradient, used as the peak of the falloff shape.
		/// </summary>
		public double GetFocus()
        {
            return (_cachedGradient == null) ? _focus : _cachedGradient.GetFocus();
        }

		/// <summary>
		/// Sets the focus of the gradient. Values outside 0 to 1 are ignored.
		/// </summary>
		public void SetFocus(double value)
        {
            // Focus and both focus scales accept only values from 0 to 1. Anything else is ignored
            // without an error.
            if (_focus != value && value >= 0 && value <= 1)
            {
                _focus = value;
                OnPropertyChanged();
            }
        }

		/// <summary>
		/// Gets the horizontal scale of the focus.
		/// </summary>
		public double GetFocusScaleX()
        {
            return (_cachedGradient == null) ? _focusScaleX : _cachedGradient.GetFocusScaleX();
        }

		/// <summary>
		/// Sets the horizontal scale of the focus.
		/// </summary>
		public void SetFocusScaleX(double value)
        {
            if (_focusScaleX != value && value >= 0 && value <= 1)
            {
                _focusScaleX = value;
                OnPropertyChanged();
            }
        }

		/// <summary>
		/// Gets the vertical scale of the focus.
		/// </summary>
		public double GetFocusScaleY()
        {
            return (_cachedGradient == null) ? _focusScaleY : _cachedGradient.GetFocusScaleY();
        }

		/// <summary>
		/// Sets the vertical scale of the focus.
		/// </summary>
		public void SetFocusScaleY(double value)
        {
            if (_focusScaleY != value && value >= 0 && value <= 1)
            {
                _focusScaleY = value;
                OnPropertyChanged();
            }
        }

		/// <summary>
		/// Gets the amount to translate in the horizontal direction.
		/// </summary>
		public double GetTranslateX()
        {
            return (_cachedGradient == null) ? _translateX : _cachedGradient.GetTranslateX();
        }

		/// <summary>
		/// Sets the amount to translate in the horizontal direction.
		/// </summary>
		public void SetTranslateX(double value)
        {
            if (_translateX != value && !double.IsNaN(value))
            {
                _translateX = value;
                OnPropertyChanged();
            }
        }

		/// <summary>
		/// Gets the amount to translate in the vertical direction.
		/// </summary>
		public double GetTranslateY()
        {
            return (_cachedGradient == null) ? _translateY : _cachedGradient.GetTranslateY();
        }

		/// <summary>
		/// Sets the amount to translate in the vertical direction.
		/// </summary>
		public void SetTranslateY(double value)
        {
            if (_translateY != value && !double.IsNaN(value))
            {
                _translateY = value;
                OnPropertyChanged();
            }
        }

		/// <summary>
		/// Gets the horizontal scaling factor for the transform.
		/// </summary>
        public double GetScaleX()
        {
            return (_cachedGradient == null) ? _scaleX : _cachedGradient.GetScaleX();
        }

		/// <summary>
		/// Sets the horizontal scaling factor for the transform.
		/// </summary>
        public void SetScaleX(double value)
        {
            if (_scaleX != value && value >= 0)
            {
                _scaleX = value;
                OnPropertyChanged();
            }
        }

		/// <summary>
		/// Gets the vertical scaling factor for the transform.
		/// </summary>
        public double GetScaleY()
        {
            return (_cachedGradient == null) ? _scaleY : _cachedGradient.GetScaleY();
        }

		/// <summary>
		/// Sets the vertical scaling factor for the transform.
		/// </summary>
        public void SetScaleY(double value)
        {
            if (_scaleY != value && value >= 0)
            {
                _scaleY = value;
                OnPropertyChanged();
            }
        }

		#endregion

		#region ** base class

		/// <summary>
		/// Gets an instance of the element that owns this object.
		/// </summary>
		internal IGaugeElement GetOwnerSurface()
        {
            return _page;
        }

		/// <summary>
		/// Marks the owner element as changed.
		/// </summary>
		private void OnPropertyChanged()
        {
            // Objects built without an owner raise no notification.
            if (_page != null)
                ((IGaugeElement)_page).NotifyChanged(true);
        }

        #endregion

        #region ** internal methods

		/// <summary>
		/// Returns a gradient brush for the specified bounds and colors.
		/// </summary>
		/// <param name="rect">Bounds for the brush.</param>
		/// <param name="color1">Start or center color.</param>
		/// <param name="color2">End or surround color.</param>
		/// <returns>System.Drawing.Brush.</returns>
        internal Brush CreateBrush(DoubleRectangle rect, Color color1, Color color2)
        {
            Brush result = null;
            // The shared gradient is looked up once and held only while the brush is built, so
            // every getter below reads its values instead of this object's own. The finally block
            // clears it, so outside this method the getters, WriteXml included, return this
            // object's own fields.
            _cachedGradient = FindGradient();

            try
            {
                // The bounds grow by 1 on each side before the transform is applied.
                RectangleF bounds = rect.Inflate(1);
                // Translation is a fraction of the inflated size, not a pixel offset. For example,
                // an inflated width of 100 with translateX 0.1 moves the brush 10 units right.
                bounds.X += (float)this.GetTranslateX() * bounds.Width;
                bounds.Y += (float)this.GetTranslateY() * bounds.Height;
                // Scaling keeps the left and top edges fixed after translation. The setters allow
                // only scales of 0 or more, and a scale of 0 gives a zero-sized brush area.
                bounds.Width *= (float)this.GetScaleX();
                bounds.Height *= (float)this.GetScaleY();

                C1GaugeGradientDirection direction = this.GetDirection();

                // Only these three directions build a path gradient. Every other direction goes to
                // the linear brush.
                if (direction == C1GaugeGradientDirection.RadialInner
                    || direction == C1GaugeGradientDirection.RadialOuter
                    || direction == C1GaugeGradientDirection.CornerRay)
                {
                    result = CreatePathBrush(bounds, color1, color2, direction);
                }
                else
                {
                    result = CreateLinearBrush(bounds, color1, color2, direction);
                }
            }
            finally
            {
                _cachedGradient = null;
            }

            return result;
        }

        #endregion

        #region ** private methods

        private Brush CreatePathBrush(RectangleF bounds, Color centerColor, Color surroundColor, C1GaugeGradientDirection direction)
        {
            // The center point is taken from the bounds before the RadialOuter enlargement, so
            // enlarging does not move it. For example, bounds at X 0 and width 100 with
            // centerPointX 0.5 give centerX 50.
            float centerX = (float)this.GetCenterPointX() * bounds.Width + bounds.X;
            float centerY = (float)this.GetCenterPointY() * bounds.Height + bounds.Y;

            if (direction == C1GaugeGradientDirection.RadialOuter)
            {
                // For RadialOuter the ellipse is scaled by the square root of 2 about the same
                // middle, so it passes through the corners of the original rectangle. For example,
                // width 100 becomes about 141.42, and X moves left by about 20.71.
                float factor = (float)Math.Sqrt(2);
                float size = bounds.Width * factor;
                bounds.X += (bounds.Width - size) * 0.5f;
                bounds.Width = size;
                size = bounds.Height * factor;
                bounds.Y += (bounds.Height - size) * 0.5f;
                bounds.Height = size;
            }

            PathGradientBrush brush;

            // The path is only needed to shape the brush and is disposed as soon as the brush
            // exists. CornerRay uses the rectangle itself, and the other path directions use an
            // ellipse.
            using (GraphicsPath path = new GraphicsPath())
            {
                if (direction == C1GaugeGradientDirection.CornerRay)
                {
                    path.AddRectangle(bounds);
                }
                else
                {
                    path.AddEllipse(bounds);
                }

                brush = new PathGradientBrush(path);
            }

            brush.CenterColor = centerColor;
            brush.CenterPoint = new PointF(centerX, centerY);
            // A single surround colour is used for every point of the path.
            brush.SurroundColors = new Color[] { surroundColor };

            C1GaugeGradientFalloff falloff = this.GetFalloff();

            // The Plain falloff, and any other value, leaves the brush's default blend unchanged.
            if (falloff == C1GaugeGradientFalloff.Triangular)
            {
                brush.SetBlendTriangularShape((float)this.GetFocus());
            }
            else if (falloff == C1GaugeGradientFalloff.SigmaBell)
            {
                brush.SetSigmaBellShape((float)this.GetFocus());
            }

            // The setters keep both focus scales between 0 and 1.
            brush.FocusScales = new PointF((float)this.GetFocusScaleX(), (float)this.GetFocusScaleY());
            brush.WrapMode = _page.GetFilling().GetWrapMode();

            return brush;
        }

        private Brush CreateLinearBrush(RectangleF bounds, Color startColor, Color endColor, C1GaugeGradientDirection direction)
        {
            // BackwardDiagonal is also the mode for any direction the switch does not list.
            LinearGradientMode mode = LinearGradientMode.BackwardDiagonal;

            switch (direction)
            {
                case C1GaugeGradientDirection.ForwardDiagonal:
                    mode = LinearGradientMode.ForwardDiagonal;
                    break;
                case C1GaugeGradientDirection.Horizontal:
                    mode = LinearGradientMode.Horizontal;
                    break;
                case C1GaugeGradientDirection.Vertical:
                    mode = LinearGradientMode.Vertical;
                    break;
            }

            LinearGradientBrush brush = new LinearGradientBrush(bounds, startColor, endColor, mode);
            C1GaugeGradientFalloff falloff = this.GetFalloff();

            if (falloff == C1GaugeGradientFalloff.Triangular)
            {
                brush.SetBlendTriangularShape((float)this.GetFocus());
            }
            else if (falloff == C1GaugeGradientFalloff.SigmaBell)
            {
                brush.SetSigmaBellShape((float)this.GetFocus());
            }

            brush.WrapMode = _page.GetFilling().GetWrapMode();

            return brush;
        }

        /// <summary>
        /// Gets the gradient by name.
        /// </summary>
		private CommonGradient2 FindGradient()
        {
            // Lookup order: the owner's common gradients first, then the behaviour's. An empty
            // name or an unknown name yields null, so this object's own settings apply.
            CommonGradient2 result = null;
            string commonGradientName = GetCommonGradientName();

            if (commonGradientName.Length > 0)
            {
                GaugeBase owner = _page.GetOwner();

                if (owner != null)
                {
                    result = owner.CommonGradients[commonGradientName];
                }

                if (result == null)
                {
                    result = _page.GetContainer().CommonGradientsValue()[commonGradientName];
                }
            }

            return result;
        }

        #endregion
    }

    /// <summary>
    /// Represents the hatch settings of an element.
    /// </summary>
    public class GaugeHatch
    {
        #region ** fields

        private GaugeContainer _page;
        /// <summary>
        /// These defaults are repeated in the read, write, reset and Has methods, and all of them
        /// must be kept in step.
        /// </summary>
        private Color _foreColor = GaugeDefaults.DefaultYellow;
        private Color _backColor = GaugeDefaults.DefaultFuchsia;
        private C1GaugeHatchStyle _hatchStyle = C1GaugeHatchStyle.Percent50;
        private double _opacity = 0.6;
        #endregion

        internal GaugeHatch(GaugeContainer page)
		{
			this._page = page;
		}

		#region ** methods for serialization

		internal void ReadFromXml(XmlNode node)
        {
            // Missing colour or style attributes fall back to the field defaults. ParseColor
            // handles the colour text, and Enum.Parse throws on an unknown style name.
            string fcname = XmlAttributeHelper.ReadStringAttribute(node, "color1", string.Empty);

            if (fcname.Length > 0)
            {
                SetColor1(GaugeHelper.ParseColor(fcname));
            }
            else
            {
                SetColor1(GaugeDefaults.DefaultYellow);
            }

            fcname = XmlAttributeHelper.ReadStringAttribute(node, "color2", string.Empty);

            if (fcname.Length > 0)
            {
                SetColor2(GaugeHelper.ParseColor(fcname));
            }
            else
            {
                SetColor2(GaugeDefaults.DefaultFuchsia);
            }

            fcname = XmlAttributeHelper.ReadStringAttribute(node, "hatchStyle", string.Empty);

            if (fcname.Length > 0)
            {
                SetHatchStyle((C1GaugeHatchStyle)Enum.Parse(typeof(C1GaugeHatchStyle), fcname));
            }
            else
            {
                SetHatchStyle(C1GaugeHatchStyle.Percent50);
            }

            SetOpacity(XmlAttributeHelper.ReadDoubleAttribute(node, "opacity", 0.6));
        }

        internal void WriteXml(XmlWriter writer, string elName)
        {
            writer.WriteStartElement(elName);

            // Colours equal to their defaults are not written, so the defaults apply again on
            // load.
            if (GetColor1() != GaugeDefaults.DefaultYellow)
            {
                writer.WriteAttributeString("color1", GaugeHelper.ColorToString(GetColor1()));
            }

            if (GetColor2() != GaugeDefaults.DefaultFuchsia)
            {
                writer.WriteAttributeString("color2", GaugeHelper.ColorToString(GetColor2()));
            }

            if (GetHatchStyle() != C1GaugeHatchStyle.Percent50)
                writer.WriteAttributeString("hatchStyle", GetHatchStyle().ToString());

            XmlAttributeHelper.WriteDoubleAttribute(writer, "opacity", GetOpacity(), 0.6);

            writer.WriteEndElement();
        }

        #endregion

        #region ** properties

        public Color GetColor1()
        {
            return _foreColor;
        }

        public void SetColor1(Color value)
        {
            // An empty colour is stored as the default yellow, so this colour is never empty.
            if (value.IsEmpty)
            {
                value = GaugeDefaults.DefaultYellow;
            }

            if (_foreColor != value)
            {
                _foreColor = value;
                OnPropertyChanged();
            }
        }

        protected bool HasColor1()
        {
            return this.GetColor1() != GaugeDefaults.DefaultYellow;
        }

        protected void ResetColor1()
        {
            SetColor1(GaugeDefaults.DefaultYellow);
        }

        public Color GetColor2()
        {
            return _backColor;
        }

        public void SetColor2(Color value)
        {
            // An empty colour is stored as the default fuchsia.
            if (value.IsEmpty)
            {
                value = GaugeDefaults.DefaultFuchsia;
            }

            if (_backColor != value)
            {
                _backColor = value;
                OnPropertyChanged();
            }
        }

        protected bool HasColor2()
        {
            return this.GetColor2() != GaugeDefaults.DefaultFuchsia;
        }

        protected void ResetColor2()
        {
            SetColor2(GaugeDefaults.DefaultFuchsia);
        }

        public C1GaugeHatchStyle GetHatchStyle()
        {
            return _hatchStyle;
        }

        public void SetHatchStyle(C1GaugeHatchStyle value)
        {
            if (_hatchStyle != value)
            {
                _hatchStyle = value;
                OnPropertyChanged();
            }
        }

        public double GetOpacity()
        {
            return _opacity;
        }

        public void SetOpacity(double value)
        {
            // Opacity outside 0 to 1 is ignored, and the previous value stays.
            if (_opacity != value && value >= 0 && value <= 1)
            {
                _opacity = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region ** change notification

        private void OnPropertyChanged()
        {
            // The owner control is repainted only when a clip value exists and the owner control
            // is a Windows Forms control. This assumes _page is not null.
            if (_page.ClipValue() != null)
            {
                Control control = _page.OwnerControl() as Control;

                if (control != null)
                {
                    control.Invalidate();
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Represents a brush used in filling an element's background.
    /// </summary>
    public class GaugeBrush
    {
        #region ** fields

        private IGaugeItem _page;
        /// <summary>
        /// An empty colour means the page's back colour is used when the brush is built.
        /// </summary>
        private double _brushOpacity = 1.0;
        private Color _color = Color.Empty;
        private double _color2Opacity = 1.0;
        private Color _color2 = Color.Empty;
        private C1GaugeBrushType _type = C1GaugeBrushType.SolidColor;
        private C1GaugeHatchStyle _hatchStyle = C1GaugeHatchStyle.BackwardDiagonal;
        private Image _image = null;
        private WrapMode _wrapMode = WrapMode.Tile;
        private bool _swapColors = false;
        private CommonFilling2 _cachedGradient;
        private string _commonFillingName = string.Empty;

        #endregion

        /// <summary>
        /// Parameterless constructor. Creates an instance without an owner.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public GaugeBrush()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GaugeBrush"/> class with
        /// specified owner element.
        /// </summary>
        /// <param name="page">
        /// Element that owns this object.
        /// </param>
        internal GaugeBrush(IGaugeItem page)
        {
            _page = page;
        }

        #region ** methods for serialization

        /// <summary>
        /// Loads this object with the specified XmlNode.
        /// </summary>
        /// <param name="node">Node to load object's status from.</param>
        internal void ReadFromXml(XmlNode node)
        {
            // The common filling name is read first, but that does not change the order in which
            // the other attributes load. Missing attributes go back to the defaults WriteXml
            // leaves out.
            SetCommonFillingName(XmlAttributeHelper.ReadStringAttribute(node, "commonFillingName", string.Empty));

            string str = XmlAttributeHelper.ReadStringAttribute(node, "brushType", string.Empty);

            if (str.Length > 0)
            {
                SetBrushType((C1GaugeBrushType)Enum.Parse(typeof(C1GaugeBrushType), str));
            }
            else
            {
                SetBrushType(C1GaugeBrushType.SolidColor);
            }

            str = XmlAttributeHelper.ReadStringAttribute(node, "color", string.Empty);

            if (str.Length > 0)
            {
                SetColor1(GaugeHelper.ParseColor(str));
            }
            else
            {
                // A missing colour attribute resets the colour to empty, so the fallback to the
                // back colour applies.
                ResetColor1();
            }

            SetOpacity1(XmlAttributeHelper.ReadDoubleAttribute(node, "opacity", 1));
            str = XmlAttributeHelper.ReadStringAttribute(node, "color2", string.Empty);

            if (str.Length > 0)
            {
                SetColor2(GaugeHelper.ParseColor(str));
            }
            else
            {
                ResetColor2();
            }

            SetOpacity2(XmlAttributeHelper.ReadDoubleAttribute(node, "opacity2", 1));
            SetSwapColors(XmlAttributeHelper.ReadBoolAttribute(node, "swapColors", false));
            str = XmlAttributeHelper.ReadStringAttribute(node, "hatchStyle", string.Empty);

            if (str.Length > 0)
            {
                SetHatchStyle((C1GaugeHatchStyle)Enum.Parse(typeof(C1GaugeHatchStyle), str));
            }
            else
            {
                SetHatchStyle(C1GaugeHatchStyle.BackwardDiagonal);
            }

            str = XmlAttributeHelper.ReadStringAttribute(node, "wrapMode", string.Empty);

            if (str.Length > 0)
            {
                SetWrapMode((WrapMode)Enum.Parse(typeof(WrapMode), str));
            }
            else
            {
                SetWrapMode(WrapMode.Tile);
            }

            // The texture image is always replaced, possibly with null when the attribute is
            // absent.
            SetTextureImage(XmlAttributeHelper.ReadImageAttribute(node, "textureImage"));
        }

        /// <summary>
        /// Writes to the specified XmlWriter in the specified element name.
        /// </summary>
        /// <param name="writer">XmlWriter instance.</param>
        /// <param name="elName">The current element name.</param>
        internal void WriteXml(XmlWriter writer, string elName)
        {
            writer.WriteStartElement(elName);

            XmlAttributeHelper.WriteStringAttribute(writer, "commonFillingName", this.GetCommonFillingName(), string.Empty);

            if (GetBrushType() != C1GaugeBrushType.SolidColor)
                writer.WriteAttributeString("brushType", this.GetBrushType().ToString());

            // Empty colours are not written, so they read back as empty.
            if (HasColor1())
            {
                writer.WriteAttributeString("color", GaugeHelper.ColorToString(this.GetColor1()));
            }

            XmlAttributeHelper.WriteDoubleAttribute(writer, "opacity", this.GetOpacity1(), 1.0);

            if (HasColor2())
            {
                writer.WriteAttributeString("color2", GaugeHelper.ColorToString(this.GetColor2()));
            }

            XmlAttributeHelper.WriteDoubleAttribute(writer, "opacity2", this.GetOpacity2(), 1.0);
            XmlAttributeHelper.WriteBoolAttribute(writer, "swapColors", this.GetSwapColors(), false);

            if (GetHatchStyle() != C1GaugeHatchStyle.BackwardDiagonal)
                writer.WriteAttributeString("hatchStyle", GetHatchStyle().ToString());

            if (GetWrapMode() != WrapMode.Tile)
                writer.WriteAttributeString("wrapMode", GetWrapMode().ToString());

            XmlAttributeHelper.WriteImageAttribute(writer, "textureImage", GetTextureImage());

            writer.WriteEndElement();
        }

        #endregion

        #region ** copy from method

        /// <summary>
        /// Copies the data from the specified object into this object.
        /// </summary>
        /// <param name="other">Object to copy from.</param>
        internal void CopyFrom(GaugeBrush other)
        {
            // This copies values only, and the image reference is shared rather than duplicated.
            // No change notification is raised.
            _commonFillingName = other._commonFillingName;
            _type = other._type;
            _color = other._color;
            _brushOpacity = other._brushOpacity;
            _color2 = other._color2;
            _color2Opacity = other._color2Opacity;
            _swapColors = other._swapColors;
            _hatchStyle = other._hatchStyle;
            _wrapMode = other._wrapMode;
            _image = other._image;
        }

        #endregion

        #region ** properties

        /// <summary>
        /// Gets the name of the common filling whose properties this brush uses.
        /// </summary>
        public string GetCommonFillingName()
        {
            return _commonFillingName;
        }

        /// <summary>
        /// Sets the name of the common filling whose properties this brush uses.
        /// </summary>
        public void SetCommonFillingName(string value)
        {
            if (value == null)
            {
                value = string.Empty;
            }

            if (_commonFillingName != value)
            {
                _commonFillingName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the type of brush used to fill the background.
        /// </summary>
        public C1GaugeBrushType GetBrushType()
        {
            return (_cachedGradient == null) ? _type : _cachedGradient.GetBrushType();
        }

        /// <summary>
        /// Sets the type of brush used to fill the background.
        /// </summary>
        public void SetBrushType(C1GaugeBrushType value)
        {
            if (_type != value)
            {
                _type = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the color to use for the background fill.
        /// </summary>
        public Color GetColor1()
        {
            // Each getter returns the shared filling's value only while a brush is being built.
            // The setters always write this object's own fields.
            return (_cachedGradient == null) ? _color : _cachedGradient.GetColor();
        }

        /// <summary>
        /// Sets the color to use for the background fill.
        /// </summary>
        public void SetColor1(Color value)
        {
            if (_color != value)
            {
                _color = value;
                OnPropertyChanged();
            }
        }

        protected bool HasColor1()
        {
            return this.GetColor1() != Color.Empty;
        }

        protected void ResetColor1()
        {
            SetColor1(Color.Empty);
        }

        /// <summary>
        /// Gets the opacity applied to the brush fill.
        /// </summary>
        public double GetOpacity1()
        {
            return (_cachedGradient == null) ? _brushOpacity : _cachedGradient.GetOpacity();
        }

        /// <summary>
        /// Sets the opacity applied to the brush fill.
        /// </summary>
        public void SetOpacity1(double value)
        {
            // Opacity outside 0 to 1 is ignored without an error.
            if (_brushOpacity != value && value >= 0 && value <= 1)
            {
                _brushOpacity = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the second color used in the background fill.
        /// </summary>
        public Color GetColor2()
        {
            return (_cachedGradient == null) ? _color2 : _cachedGradient.GetColor2();
        }

        /// <summary>
        /// Sets the second color used in the background fill.
        /// </summary>
        public void SetColor2(Color value)
        {
            if (_color2 != value)
            {
                _color2 = value;
                OnPropertyChanged();
            }
        }

        protected bool HasColor2()
        {
            return this.GetColor2() != Color.Empty;
        }

        protected void ResetColor2()
        {
            SetColor2(Color.Empty);
        }

        /// <summary>
        /// Gets the opacity applied to the second color of the brush fill.
        /// </summary>
        public double GetOpacity2()
        {
            return (_cachedGradient == null) ? _color2Opacity : _cachedGradient.GetOpacity2();
        }

        /// <summary>
        /// Sets the opacity applied to the second color of the brush fill.
        /// </summary>
        public void SetOpacity2(double value)
        {
            if (_color2Opacity != value && value >= 0 && value <= 1)
            {
                _color2Opacity = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the first and second colors should be
        /// swapped.
        /// </summary>
        public bool GetSwapColors()
        {
            return (_cachedGradient == null) ? _swapColors : _cachedGradient.GetSwapColors();
        }

        /// <summary>
        /// Sets a value indicating whether the first and second colors should be
        /// swapped.
        /// </summary>
        public void SetSwapColors(bool value)
        {
            if (_swapColors != value)
            {
                _swapColors = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the pattern of the hatch brush.
        /// </summary>
        public C1GaugeHatchStyle GetHatchStyle()
        {
            return (_cachedGradient == null) ? _hatchStyle : _cachedGradient.GetHatchStyle();
        }

        /// <summary>
        /// Sets the pattern of the hatch brush.
        /// </summary>
        public void SetHatchStyle(C1GaugeHatchStyle value)
        {
            if (_hatchStyle != value)
            {
                _hatchStyle = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the Image used in the Texture brush.
        /// </summary>
        public Image GetTextureImage()
        {
            return (_cachedGradient == null) ? _image : _cachedGradient.GetTextureImage();
        }

        /// <summary>
        /// Sets the Image used in the Texture brush.
        /// </summary>
        public void SetTextureImage(Image value)
        {
            // Image changes are detected by reference, so setting another instance with the same
            // pixels still counts as a change.
            if (object.ReferenceEquals(_image, value) == false)
            {
                _image = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the WrapMode that indicates how a texture fills an area.
        /// </summary>
        public WrapMode GetWrapMode()
        {
            return (_cachedGradient == null) ? _wrapMode : _cachedGradient.GetWrapMode();
        }

        /// <summary>
        /// Sets the WrapMode that indicates how a texture fills an area.
        /// </summary>
        public void SetWrapMode(WrapMode value)
        {
            if (_wrapMode != value)
            {
                _wrapMode = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region ** IGaugeObject Members

		/// <summary>
		/// Gets an instance of the element that owns this object.
		/// </summary>
		internal IGaugeElement GetOwnerSurface()
        {
            return _page;
        }

		#endregion

		#region ** internal methods

		/// <summary>
		/// Returns System.Drawing.Brush based on the specified settings.
		/// </summary>
		/// <param name="rect">Bounds for the brush.</param>
		/// <returns>Returns System.Drawing.Brush based on the specified settings.</returns>
		internal Brush CreateBrush(DoubleRectangle rect)
        {
            Brush result = null;
            // As with gradients, the shared filling is held only while the brush is built, so
            // every getter reads its values. It is cleared in the finally block even if brush
            // creation throws.
            _cachedGradient = FindGradient();

            try
            {
                switch (this.GetBrushType())
                {
                    case C1GaugeBrushType.SolidColor:
                        // The brush uses the first colour after the swap, the back-colour fallback
                        // and opacity are applied.
                        result = new SolidBrush(this.GetColor());
                        break;

                    case C1GaugeBrushType.Gradient:
                        // A missing rectangle, or one 1 unit or narrower in either dimension, gets
                        // a solid brush of the first colour instead of a gradient.
                        if (rect != null && rect.Width > 1 && rect.Height > 1)
                        {
                            result = _page.GetGradient().CreateBrush(rect, this.GetColor(), this.GetSecondColor());
                        }
                        else
                        {
                            result = new SolidBrush(this.GetColor());
                        }
                        break;

                    case C1GaugeBrushType.Hatch:
                        // The hatch style value is cast directly to the System.Drawing hatch
                        // style.
                        result = new HatchBrush((HatchStyle)this.GetHatchStyle(), this.GetColor(), this.GetSecondColor());
                        break;

                    case C1GaugeBrushType.Texture:
                        // With no texture image the result stays null, so callers must handle a
                        // null brush.
                        if (this.GetTextureImage() != null)
                        {
                            result = new TextureBrush(this.GetTextureImage(), this.GetWrapMode());
                        }
                        break;
                }
            }
            finally
            {
                _cachedGradient = null;
            }

            return result;
        }

		/// <summary>
		/// Returns System.Drawing.Brush based on the specified settings.
		/// </summary>
		/// <param name="rect">Bounds for the brush.</param>
		/// <param name="color1">Color1 override.</param>
		/// <returns>System.Drawing.Brush.</returns>
		internal Brush CreateBrushForArgb(DoubleRectangle rect, int color1)
        {
            // This switch has no Texture case, so a Texture brush type returns null here.
            Brush result = null;
            _cachedGradient = FindGradient();

            try
            {
                switch (this.GetBrushType())
                {
                    case C1GaugeBrushType.SolidColor:
                        result = new SolidBrush(this.GetColor(color1));
                        break;
                    case C1GaugeBrushType.Gradient:
                        if (rect != null && rect.Width > 1 && rect.Height > 1)
                        {
                            result = _page.GetGradient().CreateBrush(rect, this.GetColor(color1), this.GetSecondColor(color1));
                        }
                        else
                        {
                            result = new SolidBrush(this.GetColor(color1));
                        }
                        break;
                    case C1GaugeBrushType.Hatch:
                        result = new HatchBrush((HatchStyle)this.GetHatchStyle(), this.GetColor(color1), this.GetSecondColor(color1));
                        break;
                }
            }
            finally
            {
                _cachedGradient = null;
            }

            return result;
        }

        #endregion

        #region ** helper methods

        private Color GetColor()
        {
            // Swapping exchanges which stored colour, with its own opacity, comes first.
            if (!this.GetSwapColors())
            {
                return this.GetBrushColor();
            }
            else
            {
                return this.GetBrushColor2();
            }
        }

        /// <summary>
        /// The override replaces only the stored first colour. With swapColors set, the stored
        /// second colour comes first, and the override becomes the second colour. The override is
        /// used as given: no opacity is applied and no empty-colour fallback happens.
        /// </summary>
        private Color GetColor(int color1)
        {
            if (!this.GetSwapColors())
            {
                return Color.FromArgb(color1);
            }
            else
            {
                return this.GetBrushColor2();
            }
        }

        private Color GetSecondColor()
        {
            if (!this.GetSwapColors())
            {
                return this.GetBrushColor2();
            }
            else
            {
                return this.GetBrushColor();
            }
        }

        private Color GetSecondColor(int color1)
        {
            if (!this.GetSwapColors())
            {
                return this.GetBrushColor2();
            }
            else
            {
                return Color.FromArgb(color1);
            }
        }

        private Color GetBrushColor()
        {
            Color color = this.GetColor1();

            // An empty colour falls back to the back colour from the page's behaviour.
            if (color.IsEmpty)
            {
                color = _page.GetContainer().BackColorValue();
            }

            // Opacity replaces the colour's alpha only when it is below 1, so at 1 the colour's
            // own alpha is kept. For example, 0.6 gives 0.6 × 255 + 0.5 = 153.5, which truncates
            // to alpha 153.
            if (this.GetOpacity1() < 1)
            {
                color = Color.FromArgb((int)(this.GetOpacity1() * 255 + 0.5), color);
            }

            return color;
        }

        private Color GetBrushColor2()
        {
            Color color = this.GetColor2();

            if (color.IsEmpty)
            {
                color = _page.GetContainer().BackColorValue();
            }

            if (this.GetOpacity2() < 1)
            {
                color = Color.FromArgb((int)(this.GetOpacity2() * 255 + 0.5), color);
            }

            return color;
        }

		/// <summary>
		/// Gets the common filling by name.
		/// </summary>
		private CommonFilling2 FindGradient()
        {
            // Lookup order: the owner's common fillings first, then the behaviour's. An empty name
            // skips the lookup, and an unknown name yields null, so the brush uses its own
            // settings.
            CommonFilling2 result = null;
            var commonFillingName = this.GetCommonFillingName();

            if (commonFillingName.Length > 0)
            {
                var owner = _page.GetOwner();
                if (owner != null)
                {
                    result = owner.CommonFillings[commonFillingName];
                }

                if (result == null)
                {
                    result = _page.GetContainer().CommonFillingsValue()[commonFillingName];
                }
            }

            return result;
        }

        #endregion

        #region ** change notification

        private void OnPropertyChanged()
        {
            // Objects built without an owner raise no notification.
            if (_page != null)
                ((IGaugeElement)_page).NotifyChanged(true);
        }

        #endregion
    }
}

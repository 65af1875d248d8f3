using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace C1.Phone.FlexGrid
{
    /// <summary>
    /// Represents a row or column in a <see cref="C1FlexGrid"/> control.
    /// </summary>
	public abstract class RowCol
	{
        //--------------------------------------------------------------------------
        #region ** fields

        double _size = -1;              // derived classes interpret big/small values specially
        /// <summary>
        /// -1 means no position has been assigned yet.
        /// </summary>
        double _position = -1;          // position of this row or column
        int _index = -1;                // item index in row/column list
        /// <summary>
        /// -1 when this item has no known place in the bound list.
        /// </summary>
        int _dataIndex = -1;            // index in bound IList (-1 if we don't know about it)
        RowColFlags _flags = RowColFlags.RowDefault;    // visible, readOnly, merging
        IList _list;                    // owner list
        object _tag;                    // user-defined tag
        CellStyle _style;               // cell style
        CellStyle _styleHdr;            // header cell style
        #endregion

		//--------------------------------------------------------------------------
		#region ** ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="RowCol"/> class.
		/// </summary>
		protected RowCol()
		{
		}
		#endregion

		//--------------------------------------------------------------------------
		#region ** object model

		/// <summary>
		/// Gets or sets a value that indicates whether this row or column is visible.
		/// </summary>
		[DefaultValue(true)]
		public bool Visible
		{
			get { return GetFlag(RowColFlags.Visible); }
			set { SetFlag(RowColFlags.Visible, value); }
		}

		/// <summary>
		/// Gets a value indicating whether this row or column is actually visible.
		/// </summary>
		/// <remarks>
		/// In the case of an element of the <see cref="C1FlexGrid.Rows"/> collection, visibility may
		/// be affected by the <see cref="Row.Visible"/> property and, if the row
		/// is part of the <see cref="GroupRow"/> hierarchy, by parents' <see cref="GroupRow.IsCollapsed"/>
		/// properties. In the case of an element of the <see cref="C1FlexGrid.Columns"/>
		/// collection, visibility is affected by the <see cref="Column.Visible"/> property only.
		/// </remarks>
		public bool IsVisible
		{
			// A row counts as shown only when it is visible and no parent group is collapsed;
			// Visible alone ignores the collapse.
			get { return GetFlag(RowColFlags.Visible) && !GetFlag(RowColFlags.ParentCollapsed); }
		}

        /// <summary>
		/// Gets or sets a value that determines whether this row or column is merged with adjacent cells with the same contents.
		/// </summary>
        public bool AllowMerging
        {
            get { return GetFlag(RowColFlags.AllowMerging); }
            set { SetFlag(RowColFlags.AllowMerging, value); }
        }

        /// <summary>
		/// Gets or sets a value indicating whether this row or column is selected.
		/// </summary>
		public virtual bool Selected
		{
            get { return GetFlag(RowColFlags.Selected); }
            set { SetFlag(RowColFlags.Selected, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this row or column is read-only.
        /// </summary>
        /// <remarks>
        /// This property is used to enable or disable editing individual cells.
        /// </remarks>
        public bool IsReadOnly
        {
            get { return GetFlag(RowColFlags.ReadOnly); }
            set { SetFlag(RowColFlags.ReadOnly, value); }
        }

        /// <summary>
        /// The style instance of a current <see cref="Row"/> or a <see cref="Column"/>
        /// which is used to prepare cell containers.
        /// </summary>
        /// <remarks>
        /// This property allows to customize the look of visual elements of
        /// a particular <see cref="Row"/> or a <see cref="Column"/> in the <see cref="C1FlexGrid"/>
        /// control.
        /// </remarks>
        /// <seealso cref="HeaderCellStyle"/>
        public CellStyle CellStyle
        {
            get
            {
                return _style;
            }
            set
            {
                // The handler moves from the old style to the new one so that changes to a style
                // no longer in use do not redraw the grid, and the style never holds two handlers
                // from this item.
                if(_style != value)
                {
                    if (_style != null)
                        _style.PropertyChanged -= StylePropertyChanged;

                    _style = value;

                    if (_style != null)
                        _style.PropertyChanged += StylePropertyChanged;

                    // Grid can be null while the row or column is not yet in a grid; the style is
                    // kept and no redraw happens.
                    if (Grid != null)
                        Grid.Invalidate();
                }
            }
        }

        /// <summary>
        /// The style instance of headers of a current <see cref="Row"/> and a <see cref="Column"/>
        /// which is used to prepare cell containers.
        /// </summary>
        /// <remarks>
        /// This property allows to customize the look of visual elements of
        /// headers of a particular <see cref="Row"/> or a <see cref="Column"/> in the <see cref="C1FlexGrid"/>
        /// control.
        /// </remarks>
        /// <seealso cref="CellStyle"/>
        public CellStyle HeaderCellStyle
        {
            get
            {
                return _styleHdr;
            }
            set
            {
                if (_styleHdr != value)
                {
                    if (_styleHdr != null)
                        _styleHdr.PropertyChanged -= StylePropertyChanged;

                    _styleHdr = value;

                    if (_styleHdr != null)
                        _styleHdr.PropertyChanged += StylePropertyChanged;

                    if (Grid != null)
                        Grid.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="FontFamily"/> value to the current <see cref="CellStyle"/> instance of
        /// this <see cref="Row"/> or <see cref="Column"/>.
        /// </summary>
        /// <remarks>
        /// This is a convenient property for setting the <see cref="CellStyle.FontFamily"/> property of this row or column.
        /// </remarks>
        [DefaultValue(null)]
        public FontFamily FontFamily
        {
            get { return (CellStyle != null) ? CellStyle.FontFamily : null; }
            // The setter creates a CellStyle when none exists, so setting even null leaves a style
            // attached; the getter never creates one.
            set { GetStyle(false).FontFamily = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="FontWeight"/> value to the current <see cref="CellStyle"/> instance of
        /// this <see cref="Row"/> or <see cref="Column"/>.
        /// </summary>
        /// <remarks>
        /// This is a convenient property for setting the <see cref="CellStyle.FontWeight"/> property of this row or column.
        /// </remarks>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<FontWeight>))]
        public FontWeight? FontWeight
        {
            get { return (CellStyle != null) ? CellStyle.FontWeight : null; }
            set { GetStyle(false).FontWeight = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="FontStyle"/> value to the current <see cref="CellStyle"/> instance of
        /// this <see cref="Row"/> or <see cref="Column"/>.
        /// </summary>
        /// <remarks>
        /// This is a convenient property for setting the <see cref="CellStyle.FontStyle"/> property of this row or column.
        /// </remarks>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<FontStyle>))]
        public FontStyle? FontStyle
        {
            get { return (CellStyle != null) ? CellStyle.FontStyle : null; }
            set { GetStyle(false).FontStyle = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="FontSize"/> value to the current <see cref="CellStyle"/> instance of
        /// this <see cref="Row"/> or <see cref="Column"/>.
        /// </summary>
        /// <remarks>
        /// This is a convenient property for setting the <see cref="CellStyle.FontSize"/> property of this row or column.
        /// </remarks>
        [DefaultValue(typeof(double?), null), TypeConverter(typeof(NullableObjectConverter<double>))]
        public double? FontSize
        {
            get { return (CellStyle != null) ? CellStyle.FontSize : null; }
            set { GetStyle(false).FontSize = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="TextWrapping"/> value to the current <see cref="CellStyle"/> instance of
        /// this <see cref="Row"/> or <see cref="Column"/>.
        /// </summary>
        /// <remarks>
        /// This is a convenient property for setting the <see cref="CellStyle.TextWrapping"/> property of this row or column.
        /// </remarks>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<bool>))]
        public bool? TextWrapping
        {
            get { return (CellStyle != null) ? CellStyle.TextWrapping : null; }
            set { GetStyle(false).TextWrapping = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="TextTrimming"/> value to the current <see cref="CellStyle"/> instance of
        /// this <see cref="Row"/> or <see cref="Column"/>.
        /// </summary>
        /// <remarks>
        /// This is a convenient property for setting the <see cref="CellStyle.TextTrimming"/> property of this row or column.
        /// </remarks>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<TextTrimming>))]
        public TextTrimming? TextTrimming
        {
            get { return (CellStyle != null) ? CellStyle.TextTrimming : null; }
            set { GetStyle(false).TextTrimming = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="Background"/> value to the current <see cref="CellStyle"/> instance of
        /// this <see cref="Row"/> or <see cref="Column"/>.
        /// </summary>
        /// <remarks>
        /// This is a convenient property for setting the <see cref="CellStyle.Background"/> property of this row or column.
        /// </remarks>
        [DefaultValue(null)]
        public Brush Background
        {
            get { return (CellStyle != null) ? CellStyle.Background : null; }
            set { GetStyle(false).Background = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="Foreground"/> value to the current <see cref="CellStyle"/> instance of
        /// this <see cref="Row"/> or <see cref="Column"/>.
        /// </summary>
        /// <remarks>
        /// This is a convenient property for setting the <see cref="CellStyle.Foreground"/> property of this row or column.
        /// </remarks>
        [DefaultValue(null)]
        public Brush Foreground
        {
            get { return (CellStyle != null) ? CellStyle.Foreground : null; }
            set { GetStyle(false).Foreground = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="HorizontalAlignment"/> value to the current <see cref="CellStyle"/> instance of
        /// this <see cref="Row"/> or <see cref="Column"/>.
        /// </summary>
        /// <remarks>
        /// This is a convenient property for setting the <see cref="CellStyle.HorizontalAlignment"/> property of this row or column.
        /// </remarks>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<HorizontalAlignment>))]
        public HorizontalAlignment? HorizontalAlignment
        {
            get { return (CellStyle != null) ? CellStyle.HorizontalAlignment : null; }
            set { GetStyle(false).HorizontalAlignment = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="VerticalAlignment"/> value to the current <see cref="CellStyle"/> instance of
        /// this <see cref="Row"/> or <see cref="Column"/>.
        /// </summary>
        /// <remarks>
        /// This is a convenient property for setting the <see cref="CellStyle.VerticalAlignment"/> property of this row or column.
        /// </remarks>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<VerticalAlignment>))]
        public VerticalAlignment? VerticalAlignment
        {
            get { return (CellStyle != null) ? CellStyle.VerticalAlignment : null; }
            set { GetStyle(false).VerticalAlignment = value; }
        }

        // --------------------- HeaderCellStyle

        /// <summary>
        /// Gets or sets the <see cref="FontFamily"/> value to the current <see cref="HeaderCellStyle"/> instance of
        /// this <see cref="Row"/> or <see cref="Column"/>.
        /// </summary>
        /// <remarks>
        /// This is a convenient property for setting the <see cref="CellStyle.FontFamily"/> property of this row or column.
        /// </remarks>
        [DefaultValue(null)]
        public FontFamily HeaderFontFamily
        {
            get { return (HeaderCellStyle != null) ? HeaderCellStyle.FontFamily : null; }
            // Header setters work the same way on HeaderCellStyle, creating it on first use.
            set { GetStyle(true).FontFamily = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="FontWeight"/> value to the current <see cref="HeaderCellStyle"/> instance of
        /// this <see cref="Row"/> or <see cref="Column"/>.
        /// </summary>
        /// <remarks>
        /// This is a convenient property for setting the <see cref="FontWeight"/> property of this row or column.
        /// </remarks>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<FontWeight>))]
        public FontWeight? HeaderFontWeight
        {
            get { return (HeaderCellStyle != null) ? HeaderCellStyle.FontWeight : null; }
            set { GetStyle(true).FontWeight = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="FontStyle"/> value to the current <see cref="HeaderCellStyle"/> instance of
        /// this <see cref="Row"/> or <see cref="Column"/>.
        /// </summary>
        /// <remarks>
        /// This is a convenient property for setting the <see cref="FontStyle"/> property of this row or column.
        /// </remarks>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<FontStyle>))]
        public FontStyle? HeaderFontStyle
        {
            get { return (HeaderCellStyle != null) ? HeaderCellStyle.FontStyle : null; }
            set { GetStyle(true).FontStyle = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="FontSize"/> value to the current <see cref="HeaderCellStyle"/> instance of
        /// this <see cref="Row"/> or <see cref="Column"/>.
        /// </summary>
        /// <remarks>
        /// This is a convenient property for setting the <see cref="FontSize"/> property of this row or column.
        /// </remarks>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<double>))]
        public double? HeaderFontSize
        {
            get { return (HeaderCellStyle != null) ? HeaderCellStyle.FontSize : null; }
            set { GetStyle(true).FontSize = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="TextWrapping"/> value to the current <see cref="HeaderCellStyle"/> instance of
        /// this <see cref="Row"/> or <see cref="Column"/>.
        /// </summary>
        /// <remarks>
        /// This is a convenient property for setting the <see cref="TextWrapping"/> property of this row or column.
        /// </remarks>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<bool>))]
        public bool? HeaderTextWrapping
        {
            get { return (HeaderCellStyle != null) ? HeaderCellStyle.TextWrapping : null; }
            set { GetStyle(true).TextWrapping = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="TextTrimming"/> value to the current <see cref="HeaderCellStyle"/> instance of
        /// this <see cref="Row"/> or <see cref="Column"/>.
        /// </summary>
        /// <remarks>
        /// This is a convenient property for setting the <see cref="TextTrimming"/> property of this row or column.
        /// </remarks>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<TextTrimming>))]
        public TextTrimming? HeaderTextTrimming
        {
            get { return (HeaderCellStyle != null) ? HeaderCellStyle.TextTrimming : null; }
            set { GetStyle(true).TextTrimming = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="Background"/> value to the current <see cref="HeaderCellStyle"/> instance of
        /// this <see cref="Row"/> or <see cref="Column"/>.
        /// </summary>
        /// <remarks>
        /// This is a convenient property for setting the <see cref="Background"/> property of this row or column.
        /// </remarks>
        [DefaultValue(null)]
        public Brush HeaderBackground
        {
            get { return (HeaderCellStyle != null) ? HeaderCellStyle.Background : null; }
            set { GetStyle(true).Background = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="Foreground"/> value to the current <see cref="HeaderCellStyle"/> instance of
        /// this <see cref="Row"/> or <see cref="Column"/>.
        /// </summary>
        /// <remarks>
        /// This is a convenient property for setting the <see cref="Foreground"/> property of this row or column.
        /// </remarks>
        [DefaultValue(null)]
        public Brush HeaderForeground
        {
            get { return (HeaderCellStyle != null) ? HeaderCellStyle.Foreground : null; }
            set { GetStyle(true).Foreground = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="HorizontalAlignment"/> value to the current <see cref="HeaderCellStyle"/> instance of
        /// this <see cref="Row"/> or <see cref="Column"/>.
        /// </summary>
        /// <remarks>
        /// This is a convenient property for setting the <see cref="HorizontalAlignment"/> property of this row or column.
        /// </remarks>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<HorizontalAlignment>))]
        public HorizontalAlignment? HeaderHorizontalAlignment
        {
            get { return (HeaderCellStyle != null) ? HeaderCellStyle.HorizontalAlignment : null; }
            set { GetStyle(true).HorizontalAlignment = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="VerticalAlignment"/> value to the current <see cref="HeaderCellStyle"/> instance of
        /// this <see cref="Row"/> or <see cref="Column"/>.
        /// </summary>
        /// <remarks>
        /// This is a convenient property for setting the <see cref="VerticalAlignment"/> property of this row or column.
        /// </remarks>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<VerticalAlignment>))]
        public VerticalAlignment? HeaderVerticalAlignment
        {
            get { return (HeaderCellStyle != null) ? HeaderCellStyle.VerticalAlignment : null; }
            set { GetStyle(true).VerticalAlignment = value; }
        }
        #endregion

        //--------------------------------------------------------------------------
		#region ** implementation

        protected abstract void OnPropertyChanged(string name);

        /// <summary>
        /// Any change inside an attached style redraws the whole grid.
        /// </summary>
        protected void StylePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Grid != null)
                Grid.Invalidate();
        }

        internal abstract void UpdateBrushes();

        CellStyle GetStyle(bool header) 
        {
            if (header)
            {
                if (HeaderCellStyle == null)
                {
                    // Going through the property setter rather than the field hooks the new
                    // style's change events and invalidates the grid.
                    HeaderCellStyle = new CellStyle();
                }
                return HeaderCellStyle;
            }
            
            if (CellStyle == null)
            {
                CellStyle = new CellStyle();
            }
            return CellStyle;
        }
        #endregion

        //--------------------------------------------------------------------------
        #region ** internals

        // layout

        /// <summary>
        /// Gets or sets the physical size of this row or column.
        /// </summary>
        internal double Size { 
            get { return _size; }
            set  { 
                // Size changes are reported only when the value differs, so setting the same size
                // raises nothing.
                if (value != _size) 
                { 
                    _size = value; 
                    OnPropertyChanged("Size"); 
                } 
            }
        }
        /// <summary>
        /// Gets or sets the top or left coordinate of this row or column.
        /// </summary>
        internal double Position { 
            get { return _position; } 
            set { _position = value; }
        }

        // public/internal

        /// <summary>
        /// Gets or sets the index of this item in the containing collection.
        /// </summary>
        internal int ItemIndex
        {
            get { return _index; }
            set { _index = value; }
        }
        /// <summary>
        /// Gets or sets the index of this row or column in the data source.
        /// </summary>
        internal int DataIndex
        {
            get { return _dataIndex; }
            set { _dataIndex = value; }
        }

        //---------------------------- internals

        internal bool GetFlag(RowColFlags flag)
        {
            // True when any bit of flag is set; for a combined flag that means at least one of its
            // bits, not all.
            return ((_flags & flag) != 0);
        }
        internal void SetFlag(RowColFlags flag, bool value)
        {
            // Events fire only on a real change, named after the flag, for example "AllowMerging".
            if (value != GetFlag(flag))
            {
                _flags = value 
                    ? _flags | flag 
                    : _flags & ~flag;
                OnPropertyChanged(flag.ToString());
            }
        }
        /// <summary>
        /// Sets the size with no change event, unlike the Size setter.
        /// </summary>
        internal void SetSize(double size)
        {
            _size = size;
        }

        // internals

        internal RowColFlags Flags
        {
            // Sets all bits at once with no change events.
            get { return _flags; }
            set { _flags = value; }
        }
        internal IList List
        {
            get { return _list; }
            set { _list = value; }
        }

        #endregion

        //--------------------------------------------------------------------------
        #region ** public

        /// <summary>
        /// Gets the <see cref="C1FlexGrid"/> control that owns this row or column.
        /// </summary>
        public abstract C1FlexGrid Grid { get; }

        /// <summary>
        /// Gets the <see cref="GridPanel"/> object that owns this row or column.
        /// </summary>
        public abstract GridPanel GridPanel { get; }

        #endregion

        #region ** Tag
        /// <summary>
        /// Gets or sets arbitrary information about the row or column.
        /// </summary>
        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }
        #endregion
    }
}

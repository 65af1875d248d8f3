using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace FennoRa.FlexGrid
{
    /// <summary>
    /// Represents a row or column in a <see cref="C1FlexGrid"/>.
    /// </summary>
    /// <remarks>
    /// The row and column data is layed out in an internal structure and then the elements are created as necessary to present the information.  
    /// </remarks>
    public abstract class RowCol
    {
        #region ** fields

        /// <summary>
        /// -1 is the starting value of the layout and index fields below, before anything assigns
        /// them.
        /// </summary>
        double _size = -1;                // size during layout
        double _position = -1;            // position during layout
        int _index = -1;                  // row/col index in Rows/Columns collection
        int _dataIndex = -1;              // row/col index in DataSource collection
        int _visIndex = -1;               // row/col index in all non-empty rows/cols
        /// <summary>
        /// Visible, Selected, AllowResizing and the other boolean states are packed into this one
        /// field. They start from RowColFlags.RowDefault.
        /// </summary>
        RowColFlags _flags = RowColFlags.RowDefault;    // stores Visible, Selected, AllowResizing, AllowDragging, ReadOnly, etc.
        object _tag;
        IList _list;
        CellStyle _style;
        CellStyle _styleHdr;
        #endregion

        #region ** abstract members

        /// <summary>
        /// Raises the property changed notification for the given property.
        /// </summary>
        protected abstract void OnPropertyChanged(string name);
        /// <summary>
        /// Updates the brushes used to render the row or column.
        /// </summary>
        internal abstract void UpdateBrushes();
        /// <summary>
        /// Gets the <see cref="C1FlexGrid"/> that owns the row or column.
        /// </summary>
        public abstract C1FlexGrid Grid { get; }
        /// <summary>
        /// Gets the <see cref="GridPanel"/> that owns the row or column.
        /// </summary>
        public abstract GridPanel GridPanel { get; }

        #endregion ** abstract members

        #region ** properties

        /// <summary>
        /// Gets or sets a value indicating whether the row or column is visible.
        /// </summary>
        [DefaultValue(true)]
        public bool Visible
        {
            get { return GetFlag(RowColFlags.Visible); }
            set { SetFlag(RowColFlags.Visible, value); }
        }
        /// <summary>
        /// Gets a value indicating whether the row or column is visible.
        /// </summary>
        /// <remarks>
        /// Unlike the <see cref="Visible"/> property, this returns False when the row 
        /// has a parent row that is collapsed.
        /// </remarks>
        public bool IsVisible
        {
            // ParentCollapsed is set by GroupRow.SetCollapsed on rows inside a collapsed group. A
            // row can therefore have Visible true and still report IsVisible false.
            get { return GetFlag(RowColFlags.Visible) && !GetFlag(RowColFlags.ParentCollapsed); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the row or column can be resized by the user.
        /// </summary>
        [DefaultValue(true)]
        public bool AllowResizing
        {
            get { return GetFlag(RowColFlags.AllowResizing); }
            set { SetFlag(RowColFlags.AllowResizing, value); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the row or column can be dragged by the user.
        /// </summary>
        [DefaultValue(true)]
        public bool AllowDragging
        {
            get { return GetFlag(RowColFlags.AllowDragging); }
            set { SetFlag(RowColFlags.AllowDragging, value); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the row or column can be merged.
        /// </summary>
        /// <remarks>
        /// This property is used by the <see cref="C1FlexGrid.AllowMerging"/> property to determine
        /// which rows and columns should be merged and which ones shouldn't.
        /// </remarks>
        public bool AllowMerging
        {
            get { return GetFlag(RowColFlags.AllowMerging); }
            set { SetFlag(RowColFlags.AllowMerging, value); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the row or column is currently selected.
        /// </summary>
        public virtual bool Selected
        {
            get { return GetFlag(RowColFlags.Selected); }
            set { SetFlag(RowColFlags.Selected, value); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the row or column is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get { return GetFlag(RowColFlags.ReadOnly); }
            set { SetFlag(RowColFlags.ReadOnly, value); }
        }
        /// <summary>
        /// Gets or sets the cell style used to format the row or column.
        /// </summary>
        public CellStyle CellStyle
        {
            get { return _style; }
            set
            {
                // The handler is detached from the old style before the new style is attached.
                // Otherwise a replaced style would keep repainting this grid, and setting the same
                // style twice would subscribe twice.
                if (_style != value)
                {
                    if (_style != null)
                        _style.PropertyChanged -= new PropertyChangedEventHandler(StylePropertyChanged);
                    _style = value;
                    if (_style != null)
                        _style.PropertyChanged += new PropertyChangedEventHandler(StylePropertyChanged);
                    // A row or column that has no grid yet only stores the style and does not
                    // repaint.
                    if (Grid != null)
                        Grid.Invalidate();
                }
            }
        }
        /// <summary>
        /// Gets or sets the cell style used to format the header cells. 
        /// </summary>
        public CellStyle HeaderCellStyle
        {
            get { return _styleHdr; }
            set
            {
                // Same detach, attach and invalidate order as CellStyle, applied to the header
                // style.
                if (_styleHdr != value)
                {
                    if (_styleHdr != null)
                        _styleHdr.PropertyChanged -= new PropertyChangedEventHandler(StylePropertyChanged);
                    _styleHdr = value;
                    if (_styleHdr != null)
                        _styleHdr.PropertyChanged += new PropertyChangedEventHandler(StylePropertyChanged);
                    if (Grid != null)
                        Grid.Invalidate();
                }
            }
        }

        #endregion ** properties

        #region ** dynamic properties - style

        /// <summary>
        /// Gets or sets the font family for the row or column.
        /// </summary>
        [DefaultValue(null)]
        public FontFamily FontFamily
        {
            get
            {
                // Style getters return null when no style exists and never create one. The setters
                // go through GetStyle, which creates a style on demand, so even assigning null
                // allocates a CellStyle.
                return (CellStyle != null) ? CellStyle.FontFamily : null;
            }
            set
            {
                GetStyle(false).FontFamily = value;
            }
        }
        /// <summary>
        /// Gets or sets the font weight for the row or column. 
        /// </summary>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<FontWeight>))]
        public FontWeight? FontWeight
        {
            get { return (CellStyle != null) ? CellStyle.FontWeight : null; }
            set { GetStyle(false).FontWeight = value; }
        }
        /// <summary>
        /// Gets or sets the font style for the row or column.
        /// </summary>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<FontStyle>))]
        public FontStyle? FontStyle
        {
            get { return (CellStyle != null) ? CellStyle.FontStyle : null; }
            set { GetStyle(false).FontStyle = value; }
        }
        /// <summary>
        /// Gets or sets the font size for the row or column.
        /// </summary>
        [DefaultValue(typeof(double?), null), TypeConverter(typeof(NullableObjectConverter<double>))]
        public double? FontSize
        {
            get { return (CellStyle != null) ? CellStyle.FontSize : null; }
            set { GetStyle(false).FontSize = value; }
        }
        /// <summary>
        /// Gets or sets how the row or column handles long text that does not fit in a cell.
        /// </summary>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<bool>))]
        public bool? TextWrapping
        {
            get { return (CellStyle != null) ? CellStyle.TextWrapping : null; }
            set { GetStyle(false).TextWrapping = value; }
        }
        /// <summary>
        /// Gets or sets how the trimming for long texts that are clipped.
        /// </summary>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<TextTrimming>))]
        public TextTrimming? TextTrimming
        {
            get { return (CellStyle != null) ? CellStyle.TextTrimming : null; }
            set { GetStyle(false).TextTrimming = value; }
        }
        /// <summary>
        /// Gets or sets the background color for the row or column.
        /// </summary>
        [DefaultValue(null)]
        public System.Windows.Media.Brush Background
        {
            get
            {
                return (CellStyle != null) ? CellStyle.Background : null;
            }
            set
            {
                GetStyle(false).Background = value;
            }
        }
        /// <summary>
        /// Gets or sets the foreground color for the row or column.
        /// </summary>
        [DefaultValue(null)]
        public System.Windows.Media.Brush Foreground
        {
            get
            {
                return (CellStyle != null) ? CellStyle.Foreground : null;
            }
            set
            {
                GetStyle(false).Foreground = value;
            }
        }
        /// <summary>
        /// Gets or sets the cell content horizontal alignment for cells in the row or column.
        /// </summary>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<HorizontalAlignment>))]
        public HorizontalAlignment? HorizontalAlignment
        {
            get { return (CellStyle != null) ? CellStyle.HorizontalAlignment : null; }
            set { GetStyle(false).HorizontalAlignment = value; }
        }
        /// <summary>
        /// Gets or sets the cell content vertical alignment for cells in the row or column.
        /// </summary>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<VerticalAlignment>))]
        public VerticalAlignment? VerticalAlignment
        {
            get { return (CellStyle != null) ? CellStyle.VerticalAlignment : null; }
            set { GetStyle(false).VerticalAlignment = value; }
        }
        /// <summary>
        /// Gets or sets the header text's font family for the row or column.
        /// </summary>
        [DefaultValue(null)]
        public FontFamily HeaderFontFamily
        {
            get
            {
                // Header properties read and write HeaderCellStyle, kept apart from CellStyle so
                // header cells can be formatted independently of data cells.
                return (HeaderCellStyle != null) ? HeaderCellStyle.FontFamily : null;
            }
            set
            {
                GetStyle(true).FontFamily = value;
            }
        }
        /// <summary>
        /// Gets or sets the header text's font weight for the row or column.
        /// </summary>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<FontWeight>))]
        public FontWeight? HeaderFontWeight
        {
            get { return (HeaderCellStyle != null) ? HeaderCellStyle.FontWeight : null; }
            set { GetStyle(true).FontWeight = value; }
        }
        /// <summary>
        /// Gets or sets the header text's font style for the row or column.
        /// </summary>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<FontStyle>))]
        public FontStyle? HeaderFontStyle
        {
            get { return (HeaderCellStyle != null) ? HeaderCellStyle.FontStyle : null; }
            set { GetStyle(true).FontStyle = value; }
        }
        /// <summary>
        /// Gets or sets the header text's font size for the row or column.
        /// </summary>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<double>))]
        public double? HeaderFontSize
        {
            get { return (HeaderCellStyle != null) ? HeaderCellStyle.FontSize : null; }
            set { GetStyle(true).FontSize = value; }
        }
        /// <summary>
        /// Gets or sets the header text's how the row or column handles long text that does not fit in a cell.
        /// </summary>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<bool>))]
        public bool? HeaderTextWrapping
        {
            get { return (HeaderCellStyle != null) ? HeaderCellStyle.TextWrapping : null; }
            set { GetStyle(true).TextWrapping = value; }
        }
        /// <summary>
        /// Gets or sets how the header's text trimming for long texts that are clipped.
        /// </summary>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<TextTrimming>))]
        public TextTrimming? HeaderTextTrimming
        {
            get { return (HeaderCellStyle != null) ? HeaderCellStyle.TextTrimming : null; }
            set { GetStyle(true).TextTrimming = value; }
        }
        /// <summary>
        /// Gets or sets the header cells' background color for the row or column.
        /// </summary>
        [DefaultValue(null)]
        public System.Windows.Media.Brush HeaderBackground
        {
            get
            {
                return (HeaderCellStyle != null) ? HeaderCellStyle.Background : null;
            }
            set
            {
                GetStyle(true).Background = value;
            }
        }
        /// <summary>
        /// Gets or sets the header cells' foreground color for the row or column.
        /// </summary>
        [DefaultValue(null)]
        public System.Windows.Media.Brush HeaderForeground
        {
            get
            {
                return (HeaderCellStyle != null) ? HeaderCellStyle.Foreground : null;
            }
            set
            {
                GetStyle(true).Foreground = value;
            }
        }
        /// <summary>
        /// Gets or sets the header cells' cell content horizontal alignment for cells in the row or column.
        /// </summary>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<HorizontalAlignment>))]
        public HorizontalAlignment? HeaderHorizontalAlignment
        {
            get { return (HeaderCellStyle != null) ? HeaderCellStyle.HorizontalAlignment : null; }
            set { GetStyle(true).HorizontalAlignment = value; }
        }
        /// <summary>
        /// Gets or sets the header cells' cell content vertical alignment for cells in the row or column.
        /// </summary>
        [DefaultValue(null), TypeConverter(typeof(NullableObjectConverter<VerticalAlignment>))]
        public VerticalAlignment? HeaderVerticalAlignment
        {
            get { return (HeaderCellStyle != null) ? HeaderCellStyle.VerticalAlignment : null; }
            set { GetStyle(true).VerticalAlignment = value; }
        }

        #endregion

        #region ** misc - event handlers

        /// <summary>
        /// Occurs when a style property changes
        /// </summary>
        protected void StylePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on either style repaints the whole grid, not only this row or
            // column.
            if (Grid != null)
                Grid.Invalidate();
        }
        #endregion ** misc - event handlers

        #region ** misc - helper functions

        /// <summary>
        /// Helper to get style or headercell style
        /// </summary>
        /// <param name="header">indicating HeaderCellstyle or CellStyle</param>
        /// <returns></returns>
        CellStyle GetStyle(bool header)
        {
            // New styles are assigned through the public properties rather than the fields, so the
            // change handler is attached and the grid is invalidated.
            if (header)
            {
                if (HeaderCellStyle == null)
                    HeaderCellStyle = new CellStyle();
                return HeaderCellStyle;
            }
            else
            {
                if (CellStyle == null)
                    CellStyle = new CellStyle();
                return CellStyle;
            }
        }

        #endregion ** misc - helper functions

        #region ** internal variables and functions

        /// <summary>
        /// Gets a value indicating the size of the row or column during layout operations.
        /// Do not use this property, it is for internal purposes only.
        /// </summary>
        internal double Size
        {
            get { return _size; }
            set
            {
                // Notification is raised only when the value actually changes. SetSize writes the
                // same field with no notification.
                if (value != _size)
                {
                    _size = value;
                    OnPropertyChanged("Size");
                }
            }
        }
        /// <summary>
        /// Gets a value indicating the position of the row or column during layout operations.
        /// Do not use this property, it is for internal purposes only.
        /// </summary>
        internal double Position
        {
            get { return _position; }
            // Position is written with no change notification.
            set { _position = value; }
        }
        /// <summary>
        /// Gets or sets the index of the row or column.
        /// </summary>
        internal int ItemIndex
        {
            get { return _index; }
            set { _index = value; }
        }
        /// <summary>
        /// Gets or sets the index of the row or column in the data source.
        /// </summary>
        internal int DataIndex
        {
            get { return _dataIndex; }
            set { _dataIndex = value; }
        }
        /// <summary>
        /// Gets or sets the index of the row or column in the view (visible items).
        /// </summary>
        internal int VisibleIndex
        {
            get { return _visIndex; }
            set { _visIndex = value; }
        }
        /// <summary>
        /// Gets a value indicating whether a flag attribute is true or false.
        /// </summary>
        internal bool GetFlag(RowColFlags flag)
        {
            // For a combined flag value this is true when any one of its bits is set, not only
            // when all of them are.
            return ((_flags & flag) != 0);
        }
        /// <summary>
        /// Sets the value of a flag attribute.
        /// </summary>
        internal void SetFlag(RowColFlags flag, bool value)
        {
            // Nothing is raised when the bit already has the requested value. The notified
            // property name is flag.ToString(), so for example RowColFlags.Visible raises
            // "Visible", matching the property name.
            if (value != GetFlag(flag))
            {
                // Setting sets the bit with OR and clearing removes it with AND NOT. For example,
                // clearing Selected leaves Visible and ReadOnly as they were.
                _flags = (value) ? (_flags | flag) : (_flags & ~flag);
                OnPropertyChanged(flag.ToString());
            }
        }
        /// <summary>
        /// Sets the size without raising change notifications.
        /// Do not use this method, it is for internal purposes only.
        /// </summary>
        internal void SetSize(double size)
        {
            _size = size;
        }
        /// <summary>
        /// Gets or sets the value of the flag
        /// </summary>
        internal RowColFlags Flags
        {
            get { return _flags; }
            // Replaces every flag at once and raises no notifications, unlike SetFlag.
            set { _flags = value; }
        }

        internal IList List
        {
            get { return _list; }
            set { _list = value; }
        }
        #endregion

        #region ** tag

        /// <summary>
		/// Gets or sets a user-defined value associated with the element. 
        /// </summary>
        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }
        #endregion ** tag
    }
}

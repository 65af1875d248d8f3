using System;

#if PHONE
namespace C1.Phone.Excel
#else
namespace FennoRa.Excel
#endif
{
    #region ** Enums
    public enum FileFormat
    {
        OpenXml,
        OpenXmlTemplate,
        Csv,
        // the names the reader (XLSX, XLTX) and the grid's exporter (Xlsx) use
        XLSX = OpenXml,
        XLTX = OpenXmlTemplate,
        Xlsx = OpenXml
    }
    /// <summary>
    /// The low two bits are left unused; All combines the six attribute groups, 0xFC.
    /// </summary>
    [Flags]
    internal enum AttributeFlags : byte
    {
        Format = 0x04,
        Font = 0x08,
        Align = 0x10,
        Border = 0x20,
        Background = 0x40,
        Protection = 0x80,
        None = 0x00,
        All = Format | Font | Align | Border | Background | Protection
    }
    public enum CalculationMode
    {
        Manual,
        Auto,
        AutoNoTable
    }
    public enum CompatibilityMode
    {
        Excel2003,
        Excel2007,
        NoLimits
    }
    public enum ConsolidationFunction
    {
        Sum,
        Count,
        Average,
        Max,
        Min,
        Product,
        CountNums,
        StdDev,
        StdDevp,
        Var,
        Varp
    }
    /// <summary>
    /// Bit flags kept on a formula; the bit values are not contiguous, so none of them may be
    /// reordered.
    /// </summary>
    [Flags]
    enum FormulaFlags
    {
        RecalcAlways = 0x0001,
        CalcOnOpen = 0x0002,
        PartShared = 0x0008,
        Shared = PartShared,
        Array = 0x0020,
        ArrayShared = 0x2000,
        DTR = 0x40000,
        DT2D = 0x80000,
        RowDeleted = 0x100000,
        ColumnDeleted = 0x200000
    }
    enum FormulaType
    {
        Cell,
        Shared,
        Array,
        ReArray,
        Table,
        NamedRange,
        DataValidation
    }
    [Flags]
    enum NamedRangeFlags : short
    {
        Default = 0x00,
        HiddenName = 0x0001,
        FunctionName = 0x0002,
        CommandName = 0x0004,
        Macro = 0x0008,
        Complex = 0x0010,
        BuiltIn = 0x0020,
        BinaryData = 0x1000,
        // the names the reader and XLNamedRange use; nothing sets Animated, a bit of its own
        Hidden = HiddenName,
        BuiltInName = BuiltIn,
        Animated = 0x0040
    }
    /// <summary>
    /// Stream type values stored in the BOF record.
    /// </summary>
    enum StreamType : int
    {
        GLOBALS = 0x05,
        VBMODULE = 0x06,
        SHEET = 0x10,
        CHART = 0x20,
        MACRO = 0x40,
        WORKSPACE = 0x100
    }
    /// <summary>
    /// Undefined, -1, stands for an alignment that has not been set; the values from 0 upward are
    /// the stored codes.
    /// </summary>
    public enum XLAlignHorzEnum
    {
        Undefined = -1,
        General = +0,
        Left = +1,
        Center = +2,
        Right = +3,
        Fill = +4,
        Justify = +5,
        Selection = +6,
        Distributed = +7
    }
    public enum XLAlignVertEnum
    {
        Undefined = -1,
        Top = +0,
        Center = +1,
        Bottom = +2,
        Justify = +3
    }
    [Flags]
    public enum XLDiagonalFlags : byte
    {
        None = 0x00,
        Forward = 0x01,
        Backward = 0x02
    }
    [Flags]
    enum XLFontFlags : byte
    {
        Bold = 0x01,
        Italic = 0x02,
        Strikeout = 0x04
    }
    public enum XLFontScript : byte
    {
        None,
        Normal = None,
        Superscript,
        Subscript
    }
    public enum XLLineStyleEnum : byte
    {
        None,
        Thin,
        Medium,
        Dashed,
        Dotted,
        Thick,
        Double,
        Hair,
        MediumDashed,
        ThinDashDotted,
        MediumDashDotted,
        ThinDashDotDotted,
        MediumDashDotDotted,
        SlantedMediumDashDotted
    }
    public enum XLPatternEnum : short
    {
        None,
        Solid,
        Gray50,
        Gray75,
        Gray25,
        HorizontalStripe,
        VerticalStripe,
        ReverseDiagonalStripe,
        DiagonalStripe,
        DiagonalCrosshatch,
        ThickDiagonalCrosshatch,
        ThinHorizontalStripe,
        ThinVerticalStripe,
        ThinReverseDiagonalStripe,
        ThinDiagonalStripe,
        ThinHorizontalCrosshatch,
        ThinDiagonalCrosshatch,
        Gray12,
        Gray06
    }
    /// <summary>
    /// Values are the stored codes: Double is 3, SingleAccounting follows on as 4, and
    /// DoubleAccounting is 8.
    /// </summary>
    public enum XLUnderlineStyle : byte
    {
        None,
        Single,
        Double = 0x03,
        SingleAccounting,
        DoubleAccounting  = 0x08
    }
    #endregion

    /// <summary>
    /// Declared here because the platform library does not provide ICloneable.
    /// </summary>
    public interface ICloneable
    {
        object Clone();
    }
}

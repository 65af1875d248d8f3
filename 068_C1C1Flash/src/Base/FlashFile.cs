/*
 * Defines numeric codes for SWF output as enums: shape record and edge kinds, bitmap bit depths,
 * fill style codes, button state-transition conditions and action opcodes. None of the types holds
 * state or logic. Each member is a fixed number, so renumbering one changes every value cast from
 * it.
 */
using System.Diagnostics;
using C1.C1Zip;
using C1.C1Flash;
using C1.C1Flash.Base;

namespace C1.C1Flash.Base
{
    internal enum ShapeRecType
    {
        NoneEdge =  0,
        Edge =  1
    }

    /// <summary>
    /// Members take implicit values 0 to 5 in declaration order, so inserting one in the middle
    /// shifts every later value.
    /// </summary>
    internal enum BMPFormat
    {
        bmp1Bit,
        bmp2Bit,
        bmp4Bit,
        bmp8Bit,
        bmp16Bit,
        bmp32Bit,
    }

    internal enum EdgeType
    {
        Curved = 0,
        Straight = 1
    }

    internal enum FillType
    {
        Solid								= 0x0000,
        Gradient							= 0x0010,
        /// <summary>
        /// LinearGradient has the same value as Gradient, 0x10, so the two compare equal and either
        /// name may be printed for that value.
        /// </summary>
        LinearGradient						= 0x0010,
        RadialGradient						= 0x0012,
        MaxGradientColors					= 0x0008,
        TiledBits							= 0x0040,
        ClippedBits							= 0x0041,
        NSTileBits							= 0x0042,
        NSClippedBits						= 0x0043
    }

    internal enum FCondition
    {
        /// <summary>
        /// Values run 1 to 9 and match FButtonEvent by number, so a cast between the two keeps the
        /// code; for example, IdleToOverDown and MENU_DRAG_OVER are both 2.
        /// </summary>
        OverDownToIdle					= 0x01,
        IdleToOverDown					= 0x02,
        OutDownToIdle					= 0x03,
        OutDownToOverDown				= 0x04,
        OverDownToOutDown				= 0x05,
        OverDownToOverUp				= 0x06,
        OverUpToOverDown				= 0x07,
        OverUpToIdle					= 0x08,
        IdleToOverUp					= 0x09
    }

    internal enum FActions
    {
        /// <summary>
        /// HasLength is the 0x80 bit. It is set in GotoFrame 0x81, Push 0x96 and If 0x9D, and clear
        /// in codes such as Play 0x06 and Stop 0x07.
        /// </summary>
        HasLength                   =0x80,
        None						=0x00,
        GotoFrame					=0x81,
        GetURL						=0x83,
        NextFrame					=0x04,
        PrevFrame					=0x05,
        Play						=0x06,
        Stop						=0x07,
        ToggleQuality				=0x08,
        StopSounds					=0x09,
        WaitForFrame				=0x8A,
        SetTarget					=0x8B,
        GotoLabel					=0x8C,
        Add							=0x0A,
        Subtract					=0x0B,
        Multiply					=0x0C,
        Divide						=0x0D,
        Equals						=0x0E,
        Less						=0x0F,
        And							=0x10,
        Or							=0x11,
        Not							=0x12,
        StringEquals				=0x13,
        StringLength				=0x14,
        StringAdd					=0x21,
        StringExtract				=0x15,
        Push						=0x96,
        Pop							=0x17,
        ToInteger					=0x18,
        Jump						=0x99,
        If							=0x9D,
        Call						=0x9E,
        GetVariable					=0x1C,
        SetVariable					=0x1D,
        GetURL2						=0x9A,
        GotoFrame2					=0x9F,
        SetTarget2					=0x20,
        GetProperty					=0x22,
        SetProperty					=0x23,
        CloneSprite					=0x24,
        RemoveSprite				=0x25,
        Trace						=0x26,
        StartDrag					=0x27,
        EndDrag						=0x28,
        StringLess					=0x29,
        WaitForFrame2				=0x8D,
        RandomNumber				=0x30,
        MBStringLength				=0x31,
        CharToAscii					=0x32,
        AsciiToChar					=0x33,
        GetTime						=0x34,
        MBStringExtract				=0x35,
        MBCharToAscii				=0x36,
        MBAsciiToChar				=0x37,
        QuickTime	                =0xAA
    }
}

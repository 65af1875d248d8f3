/*
 * Declares the public option enums callers choose from: slide mode, text alignment, image fill and
 * button events. It also declares internal helper types: button and bitmap kinds, a bitmap
 * descriptor struct, a delegate called with a page, a metafile, an EMF+ record type, flags and a
 * reader, and enums for fill kinds and path point flags. These are declarations only, and nothing
 * here runs.
 */
using System;
using System.IO;
using System.Drawing.Imaging;
using C1.C1Flash.Base;

namespace C1.C1Flash
{
    public enum SlideMode
    {
        Automatic = 0,
        Manual,
    }

    public enum FAlignment
    {
        Left = 0,
        Right,
        Center,
        Justify,
    }

    public enum FImageFillType
    {
        Tile,
        Fill,
    }

    public enum FButtonEvent
    {
        MENU_DRAG_OUT = 1,
        MENU_DRAG_OVER = 2,
        PUSH_RELEASE_OUTSIDE = 3,
        PUSH_DRAG_OVER = 4,
        PUSH_DRAG_OUT = 5,
        RELEASE = 6,
        PRESS = 7,
        ROLL_OUT = 8,
        ROLL_OVER = 9,
    }

    internal enum ButtonType
    {
        Back,
        Next,
        First,
        Last
    };

    internal enum FBitmapType
    {
        JPEG = 0,
        LOSSLESS
    }

    internal struct BmpData
    {
        public FBitmapType type;
        public int bitmap_X;
        public int bitmap_Y;
        public int JPEG_size;
        public bool tile;
        public DefTag fdt;
    }

    internal delegate bool MetafileCallback(FPage graphics, FMetafile meta, EmfPlusRecordType recordType, int flags, BinaryReader br);

    internal enum FFillType
    {
        NO_FILL = 0x00,
        SOLID_FILL = 0x01,
        LINEAR_GRADIENT_FILL = 0x02,
        RADIAL_GRADIENT_FILL = 0x03,
        BITMAP_FILL = 0x04
    }

    // Flags of the  contours
    [Flags]
    internal enum PathType
    {
        /// <summary>
        /// NewSection is zero, so a point with none of the other bits set reads as NewSection. The
        /// other members are single bits that combine; for example, CurvePoint|EndSection is 130.
        /// </summary>
        NewSection = 0,
        MiddlePoint = 1,
        CurvePoint = 2,
        MarkerPoint = 32,
        EndSection = 128
    }
}

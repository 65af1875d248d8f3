using System.Drawing.Imaging;
using C1.C1Flash.Base;
using C1.C1Zip;
using C1.C1Flash.Util;

namespace C1.C1Flash.Base
{
    internal interface IFSerialize
    {
        /// <summary>
        /// Each implementer writes its own encoded bytes into the movie stream.
        /// </summary>
        void WriteToSWFStream(FSWFStream stream);
    }

    internal enum EncodeType
    {
        ShiftJIS = 1,
        Unicode = 2,
        /// <summary>
        /// The numbers are the encoding codes stored with text, not code pages.
        /// </summary>
        ANSI = 3, // Windows-1252 (default)
    }

    /// <summary>
    /// These values are the tag codes written into the movie file, so they must not be renumbered.
    /// The list is not in numeric order.
    /// </summary>
    internal enum SWFTags
    {
        End = 0,
        ShowFrame = 0x1,
        DefineShape = 0x2,
        FreeCharacter = 0x3,
        PlaceObject = 0x4,
        RemoveObject = 0x05,
        DefineBits = 0x6,
        DefineButton = 0x7,
        JPEGTables = 0x8,
        SetBackgroundColor = 0x9,
        DefineFont = 0xa,
        DefineText = 0xb,
        DoAction = 0xc,
        DefineFontInfo = 0xd,
        DefineSound = 0xe,  //# Event sound tags.
        StartSound = 0xf,
        DefineButtonSound = 0x11,
        SoundStreamHead = 0x12,
        SoundStreamBlock = 0x13,
        DefineBitsLossless = 0x14,  //# A bitmap using lossless zlib compression.
        DefineBitsJPEG2 = 0x15,
        DefineShape2 = 0x16,
        DefineButtonCxform = 0x17,
        Protect = 0x18, //# This file should not be importable for editing.
        PathsArePostScript = 25,
        PlaceObject2 = 0x1a,
        RemoveObject2 = 0x1c,
        SyncFrame = 0x1d,
        FreeAll = 0x1f,
        DefineShape3 = 0x20,
        DefineText2 = 0x21,
        DefineButton2 = 0x22,
        DefineBitsJPEG3 = 0x23,
        DefineBitsLossless2 = 0x24,
        DefineSprite = 0x27,  //# Define a sequence of tags that describe the behavior of a sprite.
        NameCharacter = 0x28, //# Name a character definition, character id and a string, (used for buttons, bitmaps, sprites and sounds).
        SerialNumber = 0x29,
        DefineTextFormat = 42,
        FrameLabel = 0x2b,  //# A string label for the current frame.
        SoundStreamHead2 = 0x2d,
        DefineMorphShape = 46,
        FrameTag = 47,    //# Defines the end of an explicitly numbered frame
        DefineFont2 = 48,
        GenCommand = 49,
        DefineCommandObj = 50,
        CharacterSet = 51,
        FontRef = 52,
        DefineEditText = 37,
        DefineVideo = 38,
        ///# Major tags. These format numbers are reserved; they will break the plugin.
        DefineBitsPtr = 1023,
    }

    internal enum SNDFormat
    {
        NoComp = 0x0,
        ADPCM = 0x1,
        MP3 = 0x2
    }

    internal enum SNDRate
    {
        Snd5k = 0x0,
        Snd11k = 0x1,
        Snd22k = 0x2,
        Snd44k = 0x3
    }

    internal enum SNDSize
    {
        Snd8Bit = 0x0,
        Snd16Bit = 0x1
    }

    internal enum SNDType
    {
        Mono = 0x0,
        Stereo = 0x1
    }

    /// <summary>
    /// Only compression levels 2 to 5 are defined.
    /// </summary>
    internal enum SDNCompLevel
    {
        Comp2 = 2,
        Comp3 = 3,
        Comp4 = 4,
        Comp5 = 5,
    }
}

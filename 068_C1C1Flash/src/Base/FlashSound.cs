using System;

namespace C1.C1Flash.Base
{
    internal struct WaveFormat
    {
        /// <summary>
        /// Field order follows the standard wave format header, but the format tag here is this
        /// file's own sound format enum.
        /// </summary>
        public SNDFormat wFormatTag;		/* format type */
        public ushort nChannels;			/* number of channels (i.e. mono, stereo...) */
        public uint nSamplesPerSec;		/* sample rate */
        public uint nAvgBytesPerSec;		/* for buffer estimation */
        public ushort nBlockAlign;			/* block size of data */
        public ushort wBitsPerSample;		/* number of bits per sample of mono data */
        public ushort cbSize;				/* the count in bytes of the size of
										    extra information (after cbSize) */
    }

    internal struct SoundData
    {
        public SNDFormat Format;
        public SNDRate Rate;
        public SNDSize Size;
        public SNDType Type;
        public int SampleCount;
        public int DataSize;
        /// <summary>
        /// DataSize gives the number of valid bytes, which may be fewer than the array holds.
        /// </summary>
        public byte[] Data;
    }
}

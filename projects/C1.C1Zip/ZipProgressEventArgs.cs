using System;

namespace C1.C1Zip
{
    /// <summary>
    /// Arguments of <see cref="ZipProgressEventHandler"/>.
    /// </summary>
    public class ZipProgressEventArgs : EventArgs
    {
    }
}

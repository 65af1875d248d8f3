using System;

#nullable disable

namespace LorvoVik {
    // Summary:
    //     A delegate with the signature method to handle the DownloadComplete(Byte())
    public delegate void DownloadCompleteHandler(byte[] dataDownloaded);
}

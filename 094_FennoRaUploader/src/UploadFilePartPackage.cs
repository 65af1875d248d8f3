using System.Collections.Generic;

namespace FennoRa.Uploader
{
    /// <summary>
    /// Set of <see cref="UploadFilePartInfo"/>
    /// </summary>
    public class UploadFilePartPackage : List<UploadFilePartInfo>
    {
        /// <summary>
        /// This defaults to true, so the part-count and part-number fields are written unless a
        /// packager clears it.
        /// </summary>
        private bool _hasOnlyOneFile = true;

        /// <summary>
        /// Sets or gets a value to indicates the server if the send package
        /// has only one file or more.
        /// </summary>
        public bool ServerWaitForOneFile
        {
            get { return _hasOnlyOneFile; }
            set { _hasOnlyOneFile = value; }
        }

        /// <summary>
        /// Gets the package size, counting files.
        /// </summary>
        /// <returns></returns>
        public long GetSize()
        {
            long size = 0;
            
            foreach (var part in this)
            {
                // This counts raw data bytes only. Multipart headers and Base64 growth are not
                // included.
                size += part.GetSize();
            }
            return size;
        }
    }
}

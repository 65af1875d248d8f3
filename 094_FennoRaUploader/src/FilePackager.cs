using System.Collections.Generic;

namespace FennoRa.Uploader
{
    /// <summary>
    /// Base class to create algorithms to split the files.
    /// </summary>
    public abstract class FilePackager
    {

        #region Fields

        List<UploadFileInfo> _files;
        /// <summary>
        /// A value of -1 means no limit was set. Derived packagers decide what that means for them.
        /// </summary>
        long _maximumUploadSize = -1;

        #endregion


        #region Constructor

        /// <summary>
        /// Creates a FilePackagerAlgorithm object
        /// </summary>
        public FilePackager()
        {

        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the files to upload
        /// </summary>
        public List<UploadFileInfo> Files
        {
            get
            {
                return _files;
            }
            set
            {
                _files = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum upload size of a part
        /// </summary>
        public long MaximumUploadSize
        {
            get
            {
                return _maximumUploadSize;
            }
            set
            {
                _maximumUploadSize = value;
            }
        }

        #endregion

        /// <summary>
        /// Splits the file and return the packages to be uploaded.
        /// </summary>
        /// <returns>The packages to upload.</returns>
        public abstract IEnumerable<UploadFilePartPackage> GetPackages();

        /// <summary>
        /// Get the max file size included in a request.
        /// </summary>
        /// <returns></returns>
        public abstract long GetMaxSizePerUpload();

        /// <summary>
        /// Get the whole files size.
        /// </summary>
        /// <returns></returns>
        public long GetTotalSize()
        {
            long sum = 0;

            // This throws if Files has not been assigned. C1Uploader assigns it in PrepareFiles
            // before calling this.
            foreach (var file in _files)
            {
                // Files that are not prepared count as 0 here.
                sum += file.GetSize();
            }
            return sum;
        }

    }
}

using System;

namespace FennoRa.Uploader
{
    /// <summary>
    /// Class settings of the file upload manager
    /// </summary>
    public abstract class UploadManagerSettings
    {
        Uri _address;

        /// <summary>
        /// Constructs settings with the given address
        /// </summary>
        /// <param name="address"></param>
        public UploadManagerSettings(Uri address)
        {
            // The address may be null. WebRequest.Create then fails when the upload starts.
            _address = address;
        }

        /// <summary>
        /// gets or sets the URI of the uploading service
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(Uri))]
        public Uri Address
        {
            get
            {
                return _address;
            }
            set
            {
                _address = value;
            }
        }
    }

    /// <summary>
    /// Settings for <see cref="UploadManagerPost"/> class
    /// </summary>
    public class UploadManagerSettingsPost : UploadManagerSettings
    {
        #region Fields
        MultipartPostEncoding _transferEncoding;
        /// <summary>
        /// When this is null, UploadManagerPost makes a random boundary for each request.
        /// </summary>
        string _boundary;
        #endregion
        #region Constructors
        /// <summary>
        /// Sets the uri and queries the the remove server to know max upload size.
        /// </summary>
        /// <param name="address"></param>
        public UploadManagerSettingsPost(Uri address)
            : base(address)
        {
        }

        /// <summary>
        /// Default constructor;
        /// </summary>
        public UploadManagerSettingsPost()
            : this(null)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets <see cref="MultipartPostEncoding"/> transfer encoding used by <see cref="UploadManagerPost"/> class
        /// </summary>
        public MultipartPostEncoding TransferEncoding
        {
            get
            {
                return _transferEncoding;
            }
            set
            {
                _transferEncoding = value;
            }
        }

        /// <summary>
        /// Gets or sets boundary posted.
        /// </summary>
        public string Boundary
        {
            get
            {
                return _boundary;
            }
            set
            {
                _boundary = value;
            }
        }
        #endregion
    }
}

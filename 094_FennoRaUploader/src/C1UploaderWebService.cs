using System;

namespace FennoRa.Uploader
{
    /// <summary>
    /// Silverlight upload control that delegates the request creation to the actual 
    /// upload control implementation (e.g., web service or async handler).
    /// </summary>
    public class C1UploaderWebService : C1Uploader
    {
        /// <summary>
        /// With only an address, files are sent one per request.
        /// </summary>
        public C1UploaderWebService(Uri address)
            : this(new UploadManagerSettingsWebService(address))
        {
        }

        /// <summary>
        /// The address is left null here, so it has to be set on Settings before a request is
        /// created.
        /// </summary>
        public C1UploaderWebService(FilesPerRequest splitter)
            : this(new UploadManagerSettingsWebService(), FilePackagerFactory.Create(splitter))
        {
        }

        public C1UploaderWebService(UploadManagerSettingsWebService settings)
            : this(settings, new FilePackagerSingleFile())
        {
        }

        public C1UploaderWebService(UploadManagerSettingsWebService settings, FilePackager algorithm)
            : base(settings, algorithm, new UploadManagerWebService())
        {
        }

        public new UploadManagerSettingsWebService Settings
        {
            // Settings of another type make this return null rather than throw.
            get { return base.Settings as UploadManagerSettingsWebService; }
        }
    }
}

using System;
using System.IO;
using System.Windows;

namespace FennoRa.Uploader
{
    /// <summary>
    /// Class to upload files using HTTP POST.
    /// </summary>
    public class C1UploaderPost : C1Uploader
    {
        #region "MIMETypeRequested"

        /// <summary>
        /// Represents the method that will handle the <see cref="E:MIMETypeRequested"/> event.
        /// </summary>
        public delegate string MIMETypeRequestedEventHandler(object sender, MIMETypeRequestedEventArgs e);

        /// <summary>
        /// Raises when Uploader needs to know the MIME Type to get a file.
        /// </summary>
        public event MIMETypeRequestedEventHandler MIMETypeRequested;

        /// <summary>
        /// This runs on the thread that completes the request stream, not on the user-interface
        /// thread.
        /// </summary>
        internal string OnMIMETypeRequested(string fileExtension)
        {
            if (MIMETypeRequested != null)
            {
                return MIMETypeRequested(this, new MIMETypeRequestedEventArgs(fileExtension));
            }
            else
            {
                // An empty result makes the binary path leave out the part's Content-Type line.
                return "";
            }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Constructs a <see cref="C1UploaderPost"/>  a given <c>address</c> and a default <see cref="UploadManagerSettingsPost"/> 
        /// </summary>
        /// <param name="address">Server uri that handles the uploads</param>
        public C1UploaderPost(Uri address)
            : this(new UploadManagerSettingsPost(address))
        {
        }

        /// <summary>
        /// Constructs an <see cref="C1UploaderPost"/> instance with the setted <c>filePackagerAlgorithm</c>
        /// and the default <see cref="UploadManagerSettingsPost"/>  
        /// </summary>
        /// <param name="filePackager">Algorithm to use to split the files</param>
        public C1UploaderPost(FilesPerRequest filePackager)
            : this(new UploadManagerSettingsPost(), FilePackagerFactory.Create(filePackager))
        {
        }

        /// <summary>
        /// Constructs an <see cref="C1UploaderPost"/> instance with the setted upload manager settings
        /// and a default <see cref="FilePackagerSingleFile"/> instance
        /// </summary>
        /// <param name="settings">Upload settings</param>
        public C1UploaderPost(UploadManagerSettingsPost settings)
            : this(settings, new FilePackagerSingleFile())
        { }

        /// <summary>
        /// Constructs an <see cref="C1UploaderPost"/> instance with the setted upload manager
        /// settings and the setted <c>filePackagerAlgorithm</c>  
        /// </summary>
        /// <param name="settings">Upload settings</param>
        /// <param name="filePackager">Algorithm to use to split the files</param>
        public C1UploaderPost(UploadManagerSettingsPost settings, FilePackager filePackager)
            : base(settings, filePackager, new UploadManagerPost())
        {
            (_manager as UploadManagerPost).Uploader = this;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Upload manager settings
        /// </summary>
        public UploadManagerSettingsPost Settings
        {
            get
            {
                // This is null if the base was built with settings that are not
                // UploadManagerSettingsPost.
                return base.Settings as UploadManagerSettingsPost;
            }
        }
        #endregion
    }

    /// <summary>
    /// Arguments for the MIMETypeRequested event.
    /// </summary>
    public class MIMETypeRequestedEventArgs : EventArgs
    {
        internal MIMETypeRequestedEventArgs(string fileExtension)
        {
            FileExtension = fileExtension;
        }

        /// <summary>
        /// Gets the file extension (with .)
        /// </summary>
        public string FileExtension { get; private set; }
    }
}

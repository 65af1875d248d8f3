using System.IO;
using System.Windows;
using System.Net;
using System.Collections.Generic;
using System;
using System.Threading;

namespace FennoRa.Uploader
{
    /// <summary>
    /// Uploader base class.
    /// </summary>
    public abstract class C1Uploader
    {

        #region Fields

        List<UploadFileInfo> _files;
        List<UploadFileInfo> _filesToUpload;
        bool _isBusy;
        object _userState;
        long _maximumUploadSize;
        long _totalBytesToUpload;
        long _bytesSent;

        UploadManagerSettings _settings;

        IEnumerator<UploadFilePartPackage> _pendingPartPackages;
        List<string> _responses;
        FilePackager _splitterAlgorithm;
        Dictionary<string, string> _parameters = new Dictionary<string, string>();
        Dictionary<HttpRequestHeader, string> _headers = new Dictionary<HttpRequestHeader, string>();

        SynchronizationContext _context;

        internal IUploadManager _manager;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructs an <see cref="C1Uploader"/> 
        /// </summary>
        /// <param name="settings">Upload parameters.</param>
        /// <param name="filePackager">Algorithm to split the files.</param>
        /// <param name="uploadManager">Algorithm to upload the files.</param>
        public C1Uploader(UploadManagerSettings settings, FilePackager filePackager, IUploadManager uploadManager)
        {
            // Captured on the constructing thread so that every event can be posted back to it
            // later. Without one there, a default context posts events to the thread pool.
            _context = SynchronizationContext.Current ?? new SynchronizationContext();
            if (uploadManager == null)
                throw new ArgumentNullException("uploadAlgorithm");

            // The settings are stored as given and may be null. Only the upload manager is checked
            // here.
            _settings = settings;
            _files = new List<UploadFileInfo>();
            // A value of -1 means no limit has been set, and BeginUploadFiles then skips the size
            // check.
            _maximumUploadSize = -1;
            _splitterAlgorithm = filePackager;
            _manager = uploadManager;
            // The uploader subscribes to its manager once, for its whole lifetime, and never
            // unsubscribes.
            _manager.UploadProgressChanged += new EventHandler<UploadProgressChangedEventArgs>(_algorithm_UploadProgressChanged);
            _manager.UploadCompleted += new EventHandler<UploadCompletedEventArgs>(_algorithm_UploadCompleted);
        }

        #endregion

        #region events

        /// <summary>
        /// Raised when the upload progress changes.
        /// </summary>
        public event EventHandler<UploadProgressChangedEventArgs> UploadProgressChanged;

        /// <summary>
        /// Raised when all files are uploaded or when there was an error.
        /// </summary>
        public event EventHandler<UploadCompletedEventArgs> UploadCompleted;

        #endregion

        #region Properties

        /// <summary>
        /// Get or sets maximum upload size bytes. <para/>
        /// If nothing is setted, the uploader will set the right size
        /// depending on content transfer encoding selected.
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
                // The value is passed on to the packager, so that it can size its parts from the
                // same limit.
                _splitterAlgorithm.MaximumUploadSize = value;
            }
        }

        /// <summary>
        /// Gets the status of the uploader object, true if the uploader is uploading files else false.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
        }

        /// <summary>
        /// Gets a list with all the files setted to be uploaded.
        /// </summary>
        public List<UploadFileInfo> Files
        {
            get
            {
                return _files;
            }
        }

        /// <summary>
        /// Gets a dictionary with all the parameters to be sent at the header of the request.
        /// </summary>
        public Dictionary<string, string> Parameters
        {
            get
            {
                return _parameters;
            }
        }

        /// <summary>
        /// Gets a dictionary with all headers
        /// </summary>
        public Dictionary<HttpRequestHeader, string> Headers
        {
            get
            {
                return _headers;
            }
        }

        /// <summary>
        /// Upload manager settings
        /// </summary>
        public virtual UploadManagerSettings Settings
        {
            get
            {
                return _settings;
            }
        }

        /// <summary>
        /// Gets or sets an object state sended as parameter on events.
        /// </summary>
        public object UserState
        {
            get
            {
                return _userState;
            }
            set
            {
                _userState = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds an <c>System.IO.FileInfo</c> to upload.
        /// </summary>
        /// <param name="file">Adds an <c>System.IO.FileInfo</c>.</param>
        public void AddFile(FileInfo file)
        {
            AddFile(new UploadFileInfo(file));
        }

        /// <summary>
        /// Adds an <c>System.IO.FileInfo</c> to upload.
        /// </summary>
        /// <param name="fileName"></param>
        public void AddFile(string fileName)
        {
            AddFile(new UploadFileInfo(fileName));
        }

        /// <summary>
        /// Adds an stream to upload
        /// </summary>
        /// <param name="name">File name</param>
        /// <param name="file">Stream</param>
        public void AddFile(string name, Stream file)
        {
            AddFile(new UploadFileInfo(name, file));
        }

        internal void AddFile(UploadFileInfo file)
        {
            _files.Add(file);
        }

        /// <summary>
        /// Adds a set of <c>System.IO.FileInfo</c> to upload.
        /// </summary>
        /// <param name="files">A set of <c>System.IO.FileInfo</c>.</param>
        public void AddFiles(IEnumerable<FileInfo> files)
        {
            // convert fileinfo to uploadinfo and add to collection
            foreach (var file in files)
            {
                AddFile(file);
            }
        }

        /// <summary>
        /// Starts the upload <c>C1Uploader </c> method.
        /// </summary>
        /// <returns></returns>
        public bool BeginUploadFiles()
        {
            // A second call while an upload is running returns false without doing anything. So
            // does a call with an empty file list.
            if (!_isBusy && _files.Count > 0)
            {
                // C1Uploader is busy
                _isBusy = true;

                // prepare files
                try
                {
                    // Opening the files must come before any size is computed, because an unopened
                    // file reports a size of 0.
                    PrepareFiles();
                }
                catch (Exception e)
                {
                    // Any file opened before the failure is closed here. The busy flag is cleared
                    // before the rethrow.
                    CloseFiles();
                    _isBusy = false;
                    throw new Exception("There was an error trying to open the files", e);
                }

                // test the maximum size
                if (_maximumUploadSize == -1 || _maximumUploadSize >= _splitterAlgorithm.GetMaxSizePerUpload())
                {
                    // upload
                    UploadPackagesOneByOne(_splitterAlgorithm.GetPackages());
                }
                else
                {
                    // The opened files are closed and the busy flag is cleared before this is
                    // thrown.
                    CloseFiles();
                    _isBusy = false;
                    throw new MaximumUploadSizeExceededException();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Cancel the upload process.
        /// </summary>
        /// <returns></returns>
        public bool Cancel()
        {
            // Aborting the manager sets its own abort flag, so its pending callbacks raise no
            // completion for this upload.
            if (_isBusy)
            {
                _manager.Cancel();
                ReleaseResources();
                _isBusy = false;
                return true;
            }
            return false;
        }

        #endregion

        #region Non-Public Methods

        /// <summary>
        /// Uploads file packages one by one
        /// </summary>
        /// <param name="_partPackages">Part packages</param>
        private void UploadPackagesOneByOne(IEnumerable<UploadFilePartPackage> _partPackages)
        {
            // keep a set of the package parts
            _pendingPartPackages = _partPackages.GetEnumerator();

            // get total size
            _totalBytesToUpload = _splitterAlgorithm.GetTotalSize();

            // reset bytes send
            _bytesSent = 0;

            // keeps pending response
            _responses = new List<string>();

            // start
            UploadNextFile();
        }

        /// <summary>
        /// Begin upload a file
        /// </summary>
        /// <returns>True if upload started correctly, false otherwise.</returns>
        private bool UploadNextFile()
        {
            // update progress && upload
            if (_pendingPartPackages.MoveNext())
            {
                // start upload
                _manager.BeginUpload(Settings, _pendingPartPackages.Current, _headers, _parameters);

                // Only one package is in flight at a time. The next one starts from the completion
                // handler of the previous one.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called when upload progress changes
        /// </summary>
        /// <param name="sender">Upload algorithm.</param>
        /// <param name="e">EventArgs</param>
        void _algorithm_UploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
        {
            // raise upload progress event
            OnUploadProgressChanged(_bytesSent + e.BytesUploaded, _totalBytesToUpload);
        }

        /// <summary>
        /// Called when the algorithm raises the uploadcalled event
        /// </summary>
        /// <param name="sender">Upload algorithm</param>
        /// <param name="e">EventArgs</param>
        void _algorithm_UploadCompleted(object sender, UploadCompletedEventArgs e)
        {
            // After a cancel or a completion the list has been cleared but not nulled, so this
            // check does not filter late events.
            if (_filesToUpload != null)
            {
                if (e.Success)
                {
                    // Responses are collected in package order. The completion event receives all
                    // of them as one array.
                    _responses.Add(e.Response as string);

                    // update bytes sent
                    _bytesSent += _pendingPartPackages.Current.GetSize();

                    // raise progress
                    OnUploadProgressChanged(_bytesSent, _totalBytesToUpload);

                    // if success try to upload next files
                    if (!UploadNextFile())
                    {
                        // there is not more files to upload, so raise uploadcomplete
                        OnUploadCompleted(e.Success, e.Cancelled, e.Error, _responses.ToArray());
                    }
                }
                else
                {
                    // raise uploadCompleted with error
                    OnUploadCompleted(e.Success, e.Cancelled, e.Error, _responses.ToArray());
                }
            }
        }

        /// <summary>
        /// Calls prepare on each file to be uploaded
        /// </summary>
        private void PrepareFiles()
        {
            // preparing files
            _filesToUpload = new List<UploadFileInfo>();
            foreach (UploadFileInfo file in _files)
            {
                _filesToUpload.Add(file);
                // The file is added to the list before it is opened. If the open fails, CloseFiles
                // still sees it; Close does nothing for files that were never prepared.
                file.Prepare();
            }

            // The packager reads the opened streams from this list when it builds packages and
            // computes sizes.
            _splitterAlgorithm.Files = _filesToUpload;
        }

        /// <summary>
        /// Closes all files in the internal collection
        /// </summary>
        private void CloseFiles()
        {
            foreach (var file in _filesToUpload)
            {
                file.Close();
            }
        }

        /// <summary>
        /// Raises the <see cref="E:UploadProgressChanged"/> event. 
        /// </summary>
        /// <param name="filesUploaded">A count of how many files have been uploaded.</param>
        /// <param name="totalFilesToUpload">A count of total files to upload.</param>
        private void OnUploadProgressChanged(long filesUploaded, long totalFilesToUpload)
        {
            if (UploadProgressChanged != null)
            {
                // The handler runs asynchronously on the captured context. The byte counts are
                // passed in the filesUploaded and totalFilesToUpload parameters despite their
                // names.
                _context.Post((object sender) => { UploadProgressChanged(this, new UploadProgressChangedEventArgs(filesUploaded, totalFilesToUpload, _userState)); }, null);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:UploadCompleted"/> event.
        /// </summary>
        /// <param name="success">True if the upload completed successfully, false otherwise.</param>
        /// <param name="cancelled"> True if the operation was cancelled.</param>
        /// <param name="exc">If an error occurred, an exception containing details of the error; otherwise null.</param>
        /// <param name="response">Async response from server.</param>
        private void OnUploadCompleted(bool success, bool cancelled, Exception exc, object response)
        {
            if (UploadCompleted != null)
            {
                // List the file names of the files which have been successfully uploaded
                List<string> files = new List<string>();
                // The event lists every queued file, whether or not it was actually sent.
                foreach (var file in _filesToUpload)
                {
                    files.Add(file.Name);
                }
                // The names are copied now, because ReleaseResources clears the list before the
                // posted callback runs.
                _context.Post((object sender) => { UploadCompleted(this, new UploadCompletedEventArgs(success, cancelled, exc, files.ToArray(), response, _userState)); }, null);
            }
            ReleaseResources();
            // The busy flag is cleared only after resources are released, so a new
            // BeginUploadFiles call starts from a clean state.
            _isBusy = false;
        }

        private void ReleaseResources()
        {
            CloseFiles();
            // The list is cleared rather than replaced, so PrepareFiles makes a fresh one on the
            // next run.
            _filesToUpload.Clear();
            _pendingPartPackages = null;
            _responses = new List<string>();
        }
        #endregion

    }
}

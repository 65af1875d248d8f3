using System.IO;
using System.IO.IsolatedStorage;

namespace FennoRa.Uploader
{
    /// <summary>
    /// Represents a file to upload
    /// </summary>
    public class UploadFileInfo 
    {
        #region Fields

        private enum FileInfoType
        {
            /// <summary>
            /// The full path of a dialog file cannot be read, so only its Name and OpenRead are
            /// used.
            /// </summary>
            FileDialog,     // Opened from open file dialog (FileInfo broken by security)
            IsolatedStorage,// Opened from isolated storage
            Stream          // Opened by user
        }

        FileInfoType _type;
        string _fileName;
        FileInfo _file;        
        Stream _stream;
        string _name;
        bool _isPrepared = false;

        #endregion


        #region Constructors

        /// <summary>
        /// Constructs an UploadFileInfo with the specified <see cref="FileInfo"/>
        /// </summary>
        /// <param name="file">A <see cref="FileInfo"/> object that represents the file to upload</param>
        public UploadFileInfo(FileInfo file)
        {
            _type = FileInfoType.FileDialog;
            _file = file;
        }

        /// <summary>
        /// Constructs an UploadFileInfo with the specified path string
        /// </summary>
        /// <param name="fileName">A path string that represents the file to upload inside isolated storage</param>
        public UploadFileInfo(string fileName)
        {
            _type = FileInfoType.IsolatedStorage;
            _fileName = fileName;
        }

        /// <summary>
        /// Constructs an UploadFileInfo with the specified file name and stream.
        /// </summary>
        /// <param name="name">File name</param>
        /// <param name="file">Stream</param>
        public UploadFileInfo(string name, Stream file)
        {
            _type = FileInfoType.Stream;
            _name = name;
            _stream = file;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        public string Name
        {
            get
            {
                switch (_type)
                {
                    case FileInfoType.FileDialog: 
                        return _file.Name;
                    case FileInfoType.IsolatedStorage:
                        return _fileName;
                    case FileInfoType.Stream:
                    default:
                        return _name;
                }
            }
        }

        /// <summary>
        /// Gets the stream of the file.
        /// </summary>
        public Stream File
        {
            get { return _stream; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Opens the file
        /// </summary>
        public void Prepare()
        {
            if (!_isPrepared)
            {
                switch (_type)
                {
                    case FileInfoType.FileDialog:
                        _name = _file.Name;
                        // Dialog and isolated-storage streams are opened here and owned by this
                        // object, which closes them in Close.
                        _stream = _file.OpenRead();
                        _isPrepared = true;
                        break;
                    case FileInfoType.IsolatedStorage:
                        _name = Path.GetFileName(_fileName);
                        _stream = IsolatedStorageFile.GetUserStoreForApplication().OpenFile(_fileName, FileMode.Open);
                        _isPrepared = true;
                        break;
                    case FileInfoType.Stream:
                        // A caller's stream is rewound so that it can be read again on a
                        // re-upload. A stream that cannot seek is read from where it is.
                        if (_stream.CanSeek)
                        {
                            _stream.Seek(0, SeekOrigin.Begin);
                        }
                        _isPrepared = true;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Gets the size of the file
        /// </summary>
        /// <returns></returns>
        public long GetSize()
        {
            if (_isPrepared)
            {
                // This is the whole stream length, whatever the current read position.
                return _stream.Length;
            }
            return 0;
        }

        /// <summary>
        /// Closes the file if it's opened
        /// </summary>
        public void Close()
        {
            switch (_type)
            {
                case FileInfoType.IsolatedStorage:
                case FileInfoType.FileDialog:
                    if (_isPrepared)
                    {
                        _stream.Close();                        
                        _isPrepared = false;
                    }
                    break;
                case FileInfoType.Stream:
                // A stream supplied by the caller is never closed here; the caller keeps
                // ownership.
                default:
                    break;
            }
        }

        #endregion



    }
}

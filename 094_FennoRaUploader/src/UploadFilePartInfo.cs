namespace FennoRa.Uploader
{
    /// <summary>
    /// Represents a file part to upload
    /// </summary>
    public class UploadFilePartInfo
    {
        #region Fields
        byte[] _data;
        string _name;
        int _partCount;
        int _partNumber;
        #endregion

        #region Constructors

        /// <summary>
        /// Creates an UploadInfoPart instance with a name and the data included
        /// </summary>
        /// <param name="filePartName">File part name</param>
        /// <param name="filePartData">File part data</param>
        /// <param name="partNumber">Part number</param>
        /// <param name="partCount">A count of the parts which have been uploaded</param>
        public UploadFilePartInfo(string filePartName, byte[] filePartData, int partNumber, int partCount)
        {
            _data = filePartData;
            _name = filePartName;
            _partCount = partCount;
            _partNumber = partNumber;
        }

        
        /// <summary>
        /// Constructs an UploadFilePartInfo instance from an <see cref="UploadFileInfo"/>
        /// </summary>
        /// <param name="file">File</param>
        public UploadFilePartInfo(UploadFileInfo file)
        {
            // This reads the whole stream into memory at once. Read is called repeatedly until the
            // buffer is full or the stream ends.
            byte[] data = new byte[file.File.Length];
            int offset = 0;
            int read;
            while (offset < data.Length && (read = file.File.Read(data, offset, data.Length - offset)) > 0)
            {
                offset += read;
            }
            _data = data;
            _name = file.Name;
            _partCount = 1;
            _partNumber = 1;

        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the file part name
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// gets file part data
        /// </summary>
        public byte[] Data
        {
            get
            {
                return _data;
            }
        }

        /// <summary>
        /// Gets the part number
        /// </summary>
        public int PartNumber
        {
            get
            {
                return _partNumber;
            }
        }

        /// <summary>
        /// Gets a count of the parts which have been uploaded
        /// </summary>
        public int PartCount
        {
            get
            {
                return _partCount;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the data size
        /// </summary>
        /// <returns></returns>
        public long GetSize()
        {
            return _data.Length;
        }

        #endregion
    }
}

/*
 * Holds a progress snapshot for an upload: bytes sent, total bytes, a caller's state object and a
 * whole-number percentage worked out once in the constructor.
 */
using System;

namespace FennoRa.Uploader
{
    public class UploadProgressChangedEventArgs : EventArgs
    {
        private long _bytesUploaded;
        private int _progressPercentage;
        private long _totalBytesToUpload;
        private object _userState;

        /// <summary>
        /// The inputs are not range-checked, so 1500 uploaded of 1000 total gives 150, and
        /// bytesUploaded * 100 has to fit in a long before the division.
        /// </summary>
        public UploadProgressChangedEventArgs(long bytesUploaded, long totalBytesToUpload, object userState)
        {
            _bytesUploaded = bytesUploaded;
            _totalBytesToUpload = totalBytesToUpload;
            // Integer division truncates, so 999 of 1000 bytes gives 99; a zero total gives
            // 100, as there is nothing left to upload.
            _progressPercentage = _totalBytesToUpload == 0 ? 100 : System.Convert.ToInt32(((_bytesUploaded * 100) / _totalBytesToUpload));
            _userState = userState;
        }

        public long BytesUploaded
        {
            get
            {
                return _bytesUploaded;
            }
        }

        public int ProgressPercentage
        {
            get
            {
                return _progressPercentage;
            }
        }

        public long TotalBytesToUpload
        {
            get
            {
                return _totalBytesToUpload;
            }
        }

        public object UserState
        {
            get
            {
                return _userState;
            }
        }
    }
}

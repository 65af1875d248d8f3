/*
 * Completion data for an upload: the base class keeps the error, the cancelled flag and the user
 * state, and this class adds a success flag, file names and the server's response, all fixed at
 * construction.
 */
using System;
using System.ComponentModel;

namespace FennoRa.Uploader
{
    public class UploadCompletedEventArgs : AsyncCompletedEventArgs
    {
        string[] _files;
        private bool _success;
        private object _response;

        public UploadCompletedEventArgs(bool success, bool cancelled, Exception error, string[] files, object response, object userState)
            : base(error, cancelled, userState)
        {
            _files = files;
            _success = success;
            _response = response;
        }

        /// <summary>
        /// May be null; UploadManagerWebService always passes null here.
        /// </summary>
        public string[] Files
        {
            get
            {
                return _files;
            }
        }

        public bool Success
        {
            get
            {
                return _success;
            }
        }

        public object Response
        {
            get
            {
                return _response;
            }
        }
    }
}

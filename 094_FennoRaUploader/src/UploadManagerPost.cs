/*
 * Sends each package as one asynchronous multipart/form-data POST. BeginUpload stores the
 * settings, boundary, package and parameters in fields, builds the request and copies the headers,
 * then returns while RequestProceed writes the body on a callback thread and starts the response.
 * ResponseProceed reads the reply as text, and both callbacks report every outcome, success or
 * failure, through UploadCompleted instead of throwing. Cancel sets an abort flag that both
 * callbacks check, so an aborted request ends without raising the event. Because the per-upload
 * state lives in fields, an instance runs one upload at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;

namespace FennoRa.Uploader
{
    /// <summary>
    /// HttpPost upload implementation
    /// </summary>
    public class UploadManagerPost : IUploadManager
    {
        #region Fields

        /// <summary>
        /// These fields carry state from BeginUpload to the callbacks on other threads, and each
        /// new BeginUpload overwrites them.
        /// </summary>
        UploadManagerSettingsPost _settings;
        UploadFilePartPackage _package;
        /// <summary>
        /// The same boundary goes into the Content-Type header and into every part separator, so
        /// both must use this one value.
        /// </summary>
        string _boundary;
        HttpWebRequest _request;

        Dictionary<string, string> _parameters;

        /// <summary>
        /// BeginUpload resets this flag and Cancel sets it, and both callbacks check it before
        /// doing any work.
        /// </summary>
        bool _hasAborted;

        /// <summary>
        /// The C1UploaderPost constructor sets this; it is read only in binary mode, to ask for a
        /// MIME type.
        /// </summary>
        internal C1UploaderPost Uploader { get; set; }

        #endregion

        #region IUploadAlgorithm implementation

        /// <summary>
        /// Begins file upload process
        /// </summary>
        /// <param name="settings">Upload settings</param>
        /// <param name="package">The file package to upload</param>
        /// <param name="headers">Headers</param>
        /// <param name="parameters">Parameters</param>
        /// <returns>True</returns>
        public bool BeginUpload(UploadManagerSettings settings, UploadFilePartPackage package, Dictionary<HttpRequestHeader, string> headers, Dictionary<string, string> parameters)
        {
            // This uses an "as" cast, so settings of another type become null and the next line
            // throws.
            _settings = settings as UploadManagerSettingsPost;
            _boundary = _settings.Boundary == null ? GetBoundary() : _settings.Boundary;
            _package = package;
            _parameters = parameters;

            try
            {
                // A NotSupportedException from creating the request or copying headers is rethrown
                // as InvalidAddressException.
                _request = (HttpWebRequest)WebRequest.Create(_settings.Address);
                _hasAborted = false;

                foreach (var item in headers)
                {
                    _request.Headers[item.Key] = item.Value;
                }
            }
            catch (NotSupportedException e)
            {

                throw new InvalidAddressException(e);
            }

            _request.Method = "POST";
            _request.ContentType = "multipart/form-data; boundary=" + _boundary;

            // This returns at once, before any bytes are sent; the rest of the upload runs in
            // RequestProceed.
            _request.BeginGetRequestStream(new AsyncCallback(RequestProceed), null);
            return true;
        }

        #region Async Request

        private void RequestProceed(IAsyncResult asyncResult)
        {
            if (!_hasAborted)
            {
                BinaryWriter requestWriter;
                try
                {
                    requestWriter = new BinaryWriter(_request.EndGetRequestStream(asyncResult), Encoding.UTF8);
                }
                catch (Exception e)
                {
                    // Errors on callback threads are reported through the event, since no caller
                    // is there to catch them.
                    OnUploadCompleted(false, false, new Exception("There was an error trying to get the request stream", e), string.Empty);
                    return;
                }
                try
                {
                    // add params to the request               
                    foreach (KeyValuePair<string, string> item in _parameters)
                    {
                        // Each parameter becomes its own part made of a separator line, a
                        // disposition naming the key, a blank line and the value.
                        requestWriter.Write(ConvertToByteArray("\r\n--" + _boundary + "\r\n"));
                        requestWriter.Write(ConvertToByteArray("Content-Disposition: form-data; name=\"" + item.Key + "\"\r\n\r\n"));
                        requestWriter.Write(ConvertToByteArray(item.Value));
                    }

                    // iterate each file                    
                    int fileIndex = 0;
                    foreach (UploadFilePartInfo fileInfo in _package)
                    {
                        // Each file part is preceded by its part count and number, so a file split
                        // in three sends partCount "3" and partNumber "2" for its second part.
                        if (_package.ServerWaitForOneFile)
                        {
                            // write file part count
                            requestWriter.Write(ConvertToByteArray("\r\n--" + _boundary + "\r\n"));
                            requestWriter.Write(ConvertToByteArray("Content-Disposition: form-data; name=\"partCount\"\r\n\r\n"));
                            requestWriter.Write(ConvertToByteArray(fileInfo.PartCount.ToString()));

                            // write file part number
                            requestWriter.Write(ConvertToByteArray("\r\n--" + _boundary + "\r\n"));
                            requestWriter.Write(ConvertToByteArray("Content-Disposition: form-data; name=\"partNumber\"\r\n\r\n"));
                            requestWriter.Write(ConvertToByteArray(fileInfo.PartNumber.ToString()));
                        }

                        // write multipart headers
                        requestWriter.Write(ConvertToByteArray("\r\n--" + _boundary + "\r\n"));
                        // Field names follow the position in the package (file0, file1, ...), and
                        // the filename comes from the part's name.
                        requestWriter.Write(ConvertToByteArray(string.Format("Content-Disposition: form-data; name=\"file{0}\"; filename=\"{1}\"\r\n",
                                                            fileIndex,          // name index
                                                            fileInfo.Name)));   // file name

                        if (_settings.TransferEncoding == MultipartPostEncoding.Base64)
                        {
                            requestWriter.Write(ConvertToByteArray("Content-Type: application/x-base64\r\n"));

                            requestWriter.Write(ConvertToByteArray("\r\n"));

                            // The whole part is held as Base64 text, which is 4/3 the size of the
                            // data, so 3000 bytes become 4000 characters.
                            string b64 = Convert.ToBase64String(fileInfo.Data);

                            requestWriter.Write(ConvertToByteArray(b64));
                        }
                        else // binary
                        {
                            // The extension is lowercased with its dot, so "Photo.JPG" asks for
                            // ".jpg"; an empty answer, including when no handler is attached,
                            // leaves out the Content-Type line.
                            string mimeType = Uploader.OnMIMETypeRequested(Path.GetExtension(fileInfo.Name).ToLower());
                            if (!string.IsNullOrEmpty(mimeType))
                            {
                                requestWriter.Write(ConvertToByteArray("Content-Type: " + mimeType + "\r\n"));
                            }
                            requestWriter.Write(ConvertToByteArray("\r\n"));
                            // Raw bytes are written directly, with no text encoding.
                            requestWriter.Write(fileInfo.Data, 0, fileInfo.Data.Length);
                        }
                        fileIndex++;
                    }

                    // write trailer
                    requestWriter.Write(ConvertToByteArray("\r\n--" + _boundary + "--\r\n"));
                }
                catch (Exception e)
                {
                    // there was an error reading files
                    OnUploadCompleted(false, false, new Exception("There was an error reading the files", e), string.Empty);
                    // The finally block still closes the writer before this return completes.
                    return;
                }
                finally
                {
                    // Closing the writer also closes the request stream, which the response step
                    // needs, and this happens on every path.
                    requestWriter.Close();
                }
                try
                {
                    // get response
                    _request.BeginGetResponse(new AsyncCallback(ResponseProceed), null);
                }
                catch (Exception oe)
                {
                    OnUploadCompleted(false, false, new Exception("There was an error trying to send the upload request", oe), string.Empty);
                    return;
                }
            }

        }

        private void ResponseProceed(IAsyncResult asyncResult)
        {
            if (!_hasAborted)
            {
                // With no response the upload is reported as cancelled, with no exception
                // attached.
                if (!_request.HaveResponse)
                {
                    OnUploadCompleted(false, true, null, string.Empty);
                    return;
                }

                try
                {
                    // try to get the response
                    HttpWebResponse response = _request.EndGetResponse(asyncResult) as HttpWebResponse;

                    // Read the response into a String                
                    string strResponse = string.Empty;
                    Exception ex = null;
                    bool success = true;
                    Stream responseStream = response.GetResponseStream();
                    if (responseStream != null)
                    {
                        StreamReader reader = new StreamReader(responseStream);
                        strResponse = reader.ReadToEnd();
                        reader.Close();
                    }

                    // Only 404 counts as a failure here; any other status that reaches this point
                    // is reported as a success, with the body as the response.
                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        success = false;
                        if (responseStream == null)
                        {
                            // With no body to show, the message comes from the resource string
                            // with the request URI inserted.
                            ex = new Exception(string.Format(Resources.Resources.ResourceManager.GetString("Uploader_Error_Message"), _request.RequestUri));
                        }
                        else
                        {
                            ex = new Exception(strResponse);
                        }
                    }

                    // the function wich handles event should be executed in sender's thread
                    OnUploadCompleted(success, false, ex, strResponse);

                }
                catch (Exception exc)
                {
                    // The error response is closed so its connection is released, and the result
                    // carries a generic message with the URI rather than the caught exception.
                    var webExc = exc as WebException;
                    if (webExc != null && webExc.Response != null)
                        webExc.Response.Close();
                    OnUploadCompleted(false, false, new Exception(string.Format(Resources.Resources.ResourceManager.GetString("Uploader_Error_Message"), _request.RequestUri)), string.Empty);
                }
            }
        }

        /// <summary>
        /// This fires on the callback thread, with file names and user state passed as null;
        /// C1Uploader fills those in and posts to its own context.
        /// </summary>
        private void OnUploadCompleted(bool success, bool cancelled, Exception exc, string response)
        {

            if (UploadCompleted != null)
            {
                UploadCompleted(this, new UploadCompletedEventArgs(success, cancelled, exc, null, response, null));
            }
        }

        #endregion

        /// <summary>
        /// Cancels upload process
        /// </summary>
        public void Cancel()
        {
            // Before the first BeginUpload there is no request, and Cancel does nothing.
            if (_request != null)
            {
                lock (_request)
                {
                    // Setting the flag before Abort lets a callback fired by the abort see it and
                    // return without raising UploadCompleted.
                    _hasAborted = true;
                    _request.Abort();
                }
            }
        }

        #region Private

        /// <summary>
        /// All text, whether separators, dispositions or Base64, is written as UTF-8 bytes.
        /// </summary>
        private byte[] ConvertToByteArray(string s)
        {
            return Encoding.UTF8.GetBytes(s);
        }

        #endregion

        #region Protected

        private string GetBoundary()
        {
            // A generated boundary is always 20 characters long.
            int length = 20;
            Random rand = new Random();
            char[] result = new char[length];

            for (int i = 0; i < length; i++)
            {
                // Adding 48, the code of '0', turns 0-9 into the digit characters '0' to '9'.
                result[i] = (char)(rand.Next(10) + 48);
            }

            return new string(result);
        }

        #endregion

        #endregion

        #region Events
        /// <summary>
        /// Raised when the upload progress changes.
        /// </summary>
        public event EventHandler<UploadProgressChangedEventArgs> UploadProgressChanged;

        /// <summary>
        /// Raised when all files are uploaded or when there was an error.
        /// </summary>
        public event EventHandler<UploadCompletedEventArgs> UploadCompleted;
        #endregion
    }
}

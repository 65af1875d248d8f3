/*
 * Sends one UploadFilePartPackage to a SOAP web service as a single asynchronous HTTP POST and
 * reports the outcome through UploadCompleted. BeginUpload stores the settings, package and
 * parameters in fields, creates the request and starts getting the request stream. RequestProceed
 * then writes an envelope whose shape depends on ServerWaitForOneFile and starts getting the
 * response, and ResponseProceed reads the text of the operation's Result element and raises the
 * event. Because the callbacks read those fields, one instance handles one upload at a time.
 * Cancel sets a flag the callbacks check before doing any work, then aborts the request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Text;
using System.Xml.Linq;
using FennoRa.Uploader.Resources;

namespace FennoRa.Uploader
{
    public class UploadManagerWebService : IUploadManager
    {
        #region Fields
        private UploadManagerSettingsWebService _settings;
        private UploadFilePartPackage _package;
        private HttpWebRequest _request;
        private Dictionary<string, string> _parameters;
        private bool _hasAborted;
        #endregion

        #region Public methods
        public bool BeginUpload(UploadManagerSettings settings, UploadFilePartPackage package, Dictionary<HttpRequestHeader, string> headers, Dictionary<string, string> parameters)
        {
            // settings has to be an UploadManagerSettingsWebService; any other type becomes null
            // here, and the first use of _settings then throws a NullReferenceException.
            _settings = settings as UploadManagerSettingsWebService;
            _package = package;
            _parameters = parameters;

            try
            {
                _request = (HttpWebRequest)WebRequest.Create(_settings.Address);
                // The abort flag is cleared for each new request, so an earlier Cancel doesn't
                // make this request's callbacks skip their work.
                _hasAborted = false;

                foreach (var header in headers)
                {
                    _request.Headers[header.Key] = header.Value;
                }
            }
            catch (NotSupportedException exc)
            {
                // Only NotSupportedException, which WebRequest.Create throws for an unsupported
                // URI scheme, becomes InvalidAddressException; other errors, such as a null
                // address or a restricted header name, reach the caller unchanged.
                throw new InvalidAddressException(exc);
            }

            _request.Method = "POST";
            _request.ContentType = "text/xml; charset=utf-8";
            // For example, a one-file package with the default names sends the namespace followed
            // directly by UploadFile.
            _request.Headers["SOAPAction"] = _settings.Namespace + (_package.ServerWaitForOneFile ? _settings.MethodOneFile : _settings.MethodManyFiles);

            _request.BeginGetRequestStream(RequestProceed, null);

            // true only means the request was started; success or failure arrives later through
            // UploadCompleted.
            return true;
        }
        #endregion

        #region Callbacks for handling the async operation
        /// <summary>
        /// Writes the whole envelope into the request stream, closes it, then asks for the
        /// response. A failure at any of these stages raises UploadCompleted with success false and
        /// cancelled false, and the wrapped exception keeps the original error as its inner
        /// exception.
        /// </summary>
        private void RequestProceed(IAsyncResult asyncResult)
        {
            if (!_hasAborted)
            {
                BinaryWriter bw;
                try
                {
                    bw = new BinaryWriter(_request.EndGetRequestStream(asyncResult), Encoding.UTF8);
                }
                catch (Exception exc)
                {
                    OnUploadCompleted(false, false, new Exception("There was an error trying to get the request stream", exc), string.Empty);
                    return;
                }

                try
                {
                    // The one-file form reads only _package[0] and sends its name, Base64 data,
                    // the parameters, and its part count and part number; every packager that sets
                    // this flag adds exactly one entry.
                    if (_package.ServerWaitForOneFile)
                    {
                        // Write envelope with one file
                        bw.Write(ConvertToByteArray(@"<?xml version=""1.0"" encoding=""utf-8""?>
                                                            <soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">
                                                              <soap:Body>
                                                                <" + _settings.MethodOneFile + @" xmlns=""" + _settings.Namespace + @""">
                                                                  <" + _settings.ParamFileName + @"><![CDATA[" + _package[0].Name + @"]]></" + _settings.ParamFileName + @">
                                                                  <" + _settings.ParamFileData + @">" + Convert.ToBase64String(_package[0].Data) + @"</" + _settings.ParamFileData + @">
                                                                  <" + _settings.ParamParameters + @">"));

                        foreach (var parameter in _parameters)
                            bw.Write(ConvertToByteArray("<Parameter><Key><![CDATA[" + parameter.Key + "]]></Key><Value><![CDATA[" + parameter.Value + "]]></Value></Parameter>"));

                        bw.Write(ConvertToByteArray(@"</" + _settings.ParamParameters + @">
                                                                  <" + _settings.ParamPartCount + @">" + _package[0].PartCount + @"</" + _settings.ParamPartCount + @">
                                                                  <" + _settings.ParamPartNumber + @">" + _package[0].PartNumber + @"</" + _settings.ParamPartNumber + @">
                                                                </" + _settings.MethodOneFile + @">
                                                              </soap:Body>
                                                            </soap:Envelope>"));
                    }
                    else
                    {
                        // Write envelope with files
                        bw.Write(ConvertToByteArray(@"<?xml version=""1.0"" encoding=""utf-8""?>
                                                            <soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">
                                                              <soap:Body>
                                                                <" + _settings.MethodManyFiles + @" xmlns=""" + _settings.Namespace + @""">
                                                                  <" + _settings.ParamFiles + @">"));

                        var index = 0;
                        // The many-file form writes an UploadFileInfo element with name and Base64
                        // data for each entry and sends no part count or part number.
                        foreach (var uploadFile in _package)
                        {
                            bw.Write(ConvertToByteArray(@"
                                                                <UploadFileInfo>
                                                                  <FileName><![CDATA[" + uploadFile.Name + @"]]></FileName>
                                                                  <FileData>" + Convert.ToBase64String(uploadFile.Data) + @"</FileData>
                                                                </UploadFileInfo>"));
                            index++;
                        }

                        bw.Write(ConvertToByteArray(@"
                                                                  </" + _settings.ParamFiles + @">
                                                                  <" + _settings.ParamParameters + @">"));

                        foreach (var parameter in _parameters)
                            bw.Write(ConvertToByteArray(@"<Parameter>
                                                                    <Key><![CDATA[" + parameter.Key + @"]]></Key>
                                                                    <Value><![CDATA[" + parameter.Value + @"]]></Value>
                                                                  </Parameter>"));

                        bw.Write(ConvertToByteArray(@"</" + _settings.ParamParameters + @">
                                                                </" + _settings.MethodManyFiles + @">
                                                              </soap:Body>
                                                            </soap:Envelope>"));
                    }
                }
                catch (Exception exc)
                {
                    OnUploadCompleted(false, false, new Exception("There was an error reading the files", exc), string.Empty);
                    return;
                }
                finally
                {
                    // Closing the writer also closes the request stream, which has to happen
                    // before BeginGetResponse; it runs on the failure path too, before the return
                    // in the catch block.
                    bw.Close();
                }

                try
                {
                    _request.BeginGetResponse(ResponseProceed, null);
                }
                catch (Exception exc)
                {
                    OnUploadCompleted(false, false, new Exception("There was an error trying to send the upload request", exc), string.Empty);
                }
            }
        }

        private void ResponseProceed(IAsyncResult asyncResult)
        {
            if (!_hasAborted)
            {
                // A request with no response is reported as cancelled, with no error.
                if (!_request.HaveResponse)
                {
                    OnUploadCompleted(false, true, null, string.Empty);
                    return;
                }

                try
                {
                    var response = (HttpWebResponse)_request.EndGetResponse(asyncResult);
                    var exception = (Exception)null;
                    var success = true;
                    var result = string.Empty;
                    var stream = response.GetResponseStream();
                    if (stream != null)
                    {
                        var responseReader = new StreamReader(response.GetResponseStream());
                        success = true;
                        var doc = XDocument.Load(responseReader, LoadOptions.PreserveWhitespace);
                        // The result element is the operation name plus Result in the settings
                        // namespace, so UploadFile gives UploadFileResult; its text, or an empty
                        // string when no such element exists, becomes the response.
                        var methodResult = (_package.ServerWaitForOneFile ? _settings.MethodOneFile : _settings.MethodManyFiles) + @"Result";
                        var nodes = doc.Descendants(XName.Get(methodResult, _settings.Namespace)).Select(r => r);
                        result = nodes.Count() > 0 ? nodes.First().Value : "";
                        responseReader.Close();
                    }

                    // Only a 404 status marks failure on this path; the error message is then the
                    // parsed result text, or a resource message naming the request URI when there
                    // is no stream.
                    if ((int)response.StatusCode == 404)
                    {
                        success = false;
                        if (stream != null)
                            exception = new Exception(result);
                        else
                            exception = new Exception(string.Format(Resources.Resources.ResourceManager.GetString("Uploader_Error_Message"), _request.RequestUri));
                    }

                    OnUploadCompleted(success, false, exception, result);
                }
                catch (Exception exc)
                {
                    // Every failure here is reported with the same resource message naming the
                    // request URI; a WebException's response is closed first so it doesn't stay
                    // open.
                    var webExc = exc as WebException;
                    if (webExc != null && webExc.Response != null)
                        webExc.Response.Close();
                    OnUploadCompleted(false, false, new Exception(string.Format(Resources.Resources.ResourceManager.GetString("Uploader_Error_Message"), _request.RequestUri)), string.Empty);
                }
            }
        }

        /// <summary>
        /// Raises UploadCompleted only when a handler is attached; Files and UserState are always
        /// null.
        /// </summary>
        private void OnUploadCompleted(bool success, bool cancelled, Exception exc, string response)
        {
            if (UploadCompleted != null)
                UploadCompleted(this, new UploadCompletedEventArgs(success, cancelled, exc, null, response, null));
        }
        #endregion

        #region Public events
        public event EventHandler<UploadProgressChangedEventArgs> UploadProgressChanged;

        public event EventHandler<UploadCompletedEventArgs> UploadCompleted;

        public void Cancel()
        {
            // Does nothing before the first BeginUpload, when no request exists yet.
            if (_request != null)
            {
                lock (_request)
                {
                    // The flag is set before Abort, so a callback that runs as a result of the
                    // abort sees it and skips its work, and no completion event is raised for it.
                    _hasAborted = true;
                    _request.Abort();
                }
            }
        }
        #endregion

        /// <summary>
        /// Each envelope piece is encoded as UTF-8, which matches the charset declared in
        /// ContentType.
        /// </summary>
        private byte[] ConvertToByteArray(string s)
        {
            return UTF8Encoding.UTF8.GetBytes(s);
        }
    }
}

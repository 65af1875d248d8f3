/*
 * Holds the SOAP names a web service upload uses on top of the base settings' address: the XML
 * namespace, the two operation names, and the element names for files, file name, file data,
 * parameters, part count and part number. Each has a default and can be changed through its
 * property before an upload begins. UploadManagerWebService reads them to build the SOAPAction
 * header, to write the envelope and to find the result element in the reply.
 */
using System;

namespace FennoRa.Uploader
{
    /// <summary>
    /// Stores the parameters used during the upload process sent from the client to the server.
    /// </summary>
    public class UploadManagerSettingsWebService : UploadManagerSettings
    {
        #region Fields
        private string _namespace = "http://tempuri.org/";
        private string _methodOneFile = "UploadFile";
        private string _methodManyFiles = "UploadFiles";
        private string _paramFiles = "files";
        private string _paramFileName = "fileName";
        private string _paramFileData = "fileData";
        private string _paramParameters = "parameters";
        private string _paramPartCount = "partCount";
        private string _paramPartNumber = "partNumber";
        #endregion

        #region Ctors
        public UploadManagerSettingsWebService(Uri address)
            : base(address)
        {
        }

        /// <summary>
        /// Leaves the address null; BeginUpload hands Settings.Address to WebRequest.Create, so an
        /// address has to be in place before uploading.
        /// </summary>
        public UploadManagerSettingsWebService()
            : this(null)
        {
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Joined to the operation name with no separator to form the SOAPAction header, and also
        /// used as the XML namespace of the request element and of the result element looked up in
        /// the reply.
        /// </summary>
        public string Namespace
        {
            get { return _namespace; }
            set { _namespace = value; }
        }

        public string MethodOneFile
        {
            get { return _methodOneFile; }
            set { _methodOneFile = value; }
        }

        public string MethodManyFiles
        {
            get { return _methodManyFiles; }
            set { _methodManyFiles = value; }
        }

        public string ParamFiles
        {
            get { return _paramFiles; }
            set { _paramFiles = value; }
        }

        public string ParamFileName
        {
            get { return _paramFileName; }
            set { _paramFileName = value; }
        }

        public string ParamFileData
        {
            get { return _paramFileData; }
            set { _paramFileData = value; }
        }

        public string ParamParameters
        {
            get { return _paramParameters; }
            set { _paramParameters = value; }
        }

        public string ParamPartCount
        {
            get { return _paramPartCount; }
            set { _paramPartCount = value; }
        }

        public string ParamPartNumber
        {
            get { return _paramPartNumber; }
            set { _paramPartNumber = value; }
        }
        #endregion
    }
}

/*
 * Contract for a component that starts the upload of one package with settings, headers and
 * parameters, and reports progress and completion through events.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace FennoRa.Uploader
{
    public interface IUploadManager
    {
        event EventHandler<UploadProgressChangedEventArgs> UploadProgressChanged;

        event EventHandler<UploadCompletedEventArgs> UploadCompleted;

        bool BeginUpload(UploadManagerSettings settings, UploadFilePartPackage package, Dictionary<HttpRequestHeader, string> headers, Dictionary<string, string> parameters);

        void Cancel();
    }
}

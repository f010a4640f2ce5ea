/*
 * Contract for one upload session. It processes a request, exposes its ID, cache, packages and the
 * raw request fields and files, and raises per-file and all-files events.
 */
namespace Dalrivex.ImageUploaderFlash
{
    using System;
    using System.Collections.Specialized;
    using System.Web;

    interface IUploadSession
    {
        IUploadCache Cache { get; }
        string ID { get; }
        int CompletedPackagesCount { get; set; }

        event EventHandler<AllFilesUploadedEventArgs> AllFilesUploaded;
        event EventHandler<FileUploadedEventArgs> FileUploaded;

        Package[] GetPackages();

        NameValueCollection GetRequestFields();
        HttpFileCollection GetRequestFiles();

        void ProcessRequest(HttpContext context);
    }
}

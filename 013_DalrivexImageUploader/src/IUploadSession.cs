/*
 * Contract a package uses to reach its session: the current request's fields and files, the
 * session ID and cache, and a completed-package counter that packages write and the session
 * compares with the package count.
 */
using System;
using System.Collections.Specialized;
using System.Web;

namespace Dalrivex.ImageUploader
{
    interface IUploadSession
    {
        event EventHandler<AllFilesUploadedEventArgs> AllFilesUploaded;
        event EventHandler<FileUploadedEventArgs> FileUploaded;
        Package[] GetPackages();
        NameValueCollection GetRequestFields();
        HttpFileCollection GetRequestFiles();
        void ProcessRequest(HttpContext context);

        IUploadCache Cache { get; }
        string ID { get; }
        int CompletedPackagesCount { get; set; }
    }
}

/*
 * Saves files posted to the Upload endpoint into the configured source images folder, which
 * Initialize creates if it does not exist. Saves of the same file name are serialized through a
 * static dictionary that maps each name to a lock object, shared across all requests. If any save
 * fails, files already saved by the same request are deleted, and the client gets 400. A request
 * with no files, or that reaches an empty file, gets 204.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Filters;

namespace Dalrivex.DesignEditor.Code.Controllers {
    [ApiKeyAuthorizationFilter]
    public class SourceImagesController : ApiController {
        /// <summary>
        /// Static, so every controller instance shares it. Dictionary is not thread-safe, so each
        /// read or write locks on the dictionary itself.
        /// </summary>
        public static readonly Dictionary<string, object> _lockDictionary = new Dictionary<string, object>();

        private readonly ILogger _ccLogger;
        private readonly ISpConfiguration _spConfiguration;
        private HttpContextBase _currentHttpContextBase;
        /// <summary>
        /// Wraps HttpContext.Current once per controller instance. Being virtual, it can be
        /// overridden to supply another context.
        /// </summary>
        protected virtual HttpContextBase CurrentHttpContext => _currentHttpContextBase ?? (_currentHttpContextBase = new HttpContextWrapper(HttpContext.Current));

        public SourceImagesController(ILogger ccLogger, ISpConfiguration spConfiguration) {
            _ccLogger = ccLogger;
            _spConfiguration = spConfiguration;
        }

        private string SourceImagesDirPath => _spConfiguration.SourceImagesFolderPath;


        /// <summary>
        /// Runs before any action, so SaveImage can assume the folder exists.
        /// </summary>
        protected override void Initialize(System.Web.Http.Controllers.HttpControllerContext controllerContext) {
            base.Initialize(controllerContext);
            if (!Directory.Exists(SourceImagesDirPath))
                Directory.CreateDirectory(SourceImagesDirPath);
        }

        [HttpPost]
        public HttpResponseMessage Upload(bool overwriteExistingFiles = false) {
            if (CurrentHttpContext.Request.Files.Count < 1)
                return new HttpResponseMessage(HttpStatusCode.NoContent);

            var savedFiles = new List<string>();
            for (var i = 0; i < CurrentHttpContext.Request.Files.Count; i++) {
                var file = CurrentHttpContext.Request.Files[i];
                // An empty file ends the loop with 204. Files saved earlier in this loop stay on
                // disk.
                if (file.ContentLength <= 0)
                    return new HttpResponseMessage(HttpStatusCode.NoContent);

                // Keeps only the name part, so a client path such as "dir/photo.png" becomes
                // "photo.png" inside the configured folder.
                var fileName = Path.GetFileName(file.FileName);

                object lockObject;
                lock (_lockDictionary) {
                    if (!_lockDictionary.TryGetValue(fileName, out lockObject)) {
                        lockObject = new object();
                        _lockDictionary.Add(fileName, lockObject);
                    }
                }

                // Two requests uploading the same name wait here for each other. Different names
                // proceed in parallel.
                lock (lockObject) {
                    try {
                        savedFiles.Add(SaveImage(file, fileName, overwriteExistingFiles));
                    } catch (Exception ex) {
                        string errMessage = string.Format("Unable to save {0} file.", fileName);
                        _ccLogger.Warning(errMessage, ex);

                        // savedFiles holds only successful saves, so the file that failed is not
                        // deleted here.
                        foreach (string failFile in savedFiles)
                            File.Delete(failFile);

                        throw ControllerHelper.CreateHttpResponseException(errMessage, HttpStatusCode.BadRequest);
                    } finally {
                        // Removing the entry keeps the dictionary from growing. A request that
                        // already fetched the same lock object still waits on it.
                        lock (_lockDictionary) {
                            _lockDictionary.Remove(fileName);
                        }
                    }
                }
            }
            return new HttpResponseMessage(HttpStatusCode.OK);
        }

        private string SaveImage(HttpPostedFileBase file, string fileName, bool overwriteExistingFiles) {
            var fPath = Path.Combine(SourceImagesDirPath, fileName);
            // When overwriting is not allowed, an existing file raises an exception, which Upload
            // turns into a 400 response.
            if (!overwriteExistingFiles && File.Exists(fPath))
                throw new Exception("OverwriteExistingFiles is false, and file is exist!");
            file.SaveAs(fPath);
            return fPath;
        }
    }
}

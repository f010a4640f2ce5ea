/*
 * Trace listener that sends each message to a log file for the upload session named by the
 * PackageGuid in the current HTTP request. It falls back to one default file when there is no
 * request or no parsable GUID. Per-session writers are kept in a dictionary with a queue of
 * creation order, both guarded by one lock. Once more than five are open, the oldest is disposed.
 * DumpRequest writes a whole request to a timestamped file beside the log.
 */
namespace Dalrivex.ImageUploaderFlash
{
    using System;
    using PostFields = Dalrivex.ImageUploader.PostFields;
    using System.IO;
    using System.Diagnostics;
    using System.Web;
    using System.Collections.Generic;

    internal class UploadSessionTraceListener : TraceListener
    {
        /// <summary>
        /// Writes to the full path given to the constructor. It receives every message that has no
        /// session GUID.
        /// </summary>
        private TextWriterTraceListener _defaultTraceListener;

        /// <summary>
        /// Base file name and directory of the default log. Per-session and dump files are built
        /// from these so they sit next to it.
        /// </summary>
        private string _fileName = "";
        private string _directoryName = "";

        /// <summary>
        /// Guards the dictionary and queue, since trace calls can come from concurrent requests.
        /// </summary>
        private object _lock = new object();

        private Dictionary<Guid, TextWriterTraceListener> _uploadSessionListeners
            = new Dictionary<Guid, TextWriterTraceListener>(10);

        /// <summary>
        /// Records the order in which session writers were created, so the oldest can be evicted
        /// first.
        /// </summary>
        private Queue<Guid> _uploadSession = new Queue<Guid>(10);

        public UploadSessionTraceListener(string fileName)
        {
            // A relative name is resolved against the process's current directory.
            string fullFileName = Path.GetFullPath(fileName);
            _defaultTraceListener = new TextWriterTraceListener(fullFileName);
            _directoryName = Path.GetDirectoryName(fullFileName);
            _fileName = Path.GetFileName(fullFileName);
        }

        /// <summary>
        /// The default writer is flushed outside the lock because it is never added to or removed
        /// from the collections.
        /// </summary>
        public override void Flush()
        {
            _defaultTraceListener.Flush();
            lock (_lock)
            {
                foreach (KeyValuePair<Guid, TextWriterTraceListener> pair in _uploadSessionListeners)
                {
                    pair.Value.Flush();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Closes the default writer, then every session writer still held in the dictionary.
        /// </summary>
        public override void Close()
        {
            _defaultTraceListener.Close();
            lock (_lock)
            {
                foreach (KeyValuePair<Guid, TextWriterTraceListener> pair in _uploadSessionListeners)
                {
                    pair.Value.Close();
                }
            }
        }

        /// <summary>
        /// Picks the writer for the current request. A missing or malformed PackageGuid makes the
        /// Guid constructor throw, and the catch turns that into Guid.Empty, which selects the
        /// default writer.
        /// </summary>
        private TextWriterTraceListener GetTraceListener()
        {
            HttpContext context = HttpContext.Current;
            if (context != null && context.Request != null)
            {
                Guid packageGuid = Guid.Empty;
                try
                {
                    packageGuid = new Guid(context.Request[PostFields.PackageGuid]);
                }
                catch
                {
                    packageGuid = Guid.Empty;
                }

                if (packageGuid != Guid.Empty)
                {
                    lock (_lock)
                    {
                        if (!_uploadSessionListeners.ContainsKey(packageGuid))
                        {
                            // With a base name of upload.log, a session log is named
                            // "<guid>_upload.log" and placed in the same directory.
                            string tmpFile = packageGuid.ToString() + "_" + _fileName;
                            tmpFile = Path.Combine(_directoryName, tmpFile);
                            TextWriterTraceListener tr =  new TextWriterTraceListener(tmpFile);
                            _uploadSessionListeners.Add(packageGuid, tr);
                            _uploadSession.Enqueue(packageGuid);
                            // A sixth session writer evicts the oldest one, which is disposed and
                            // removed, so at most five session files stay open.
                            if (_uploadSession.Count > 5)
                            {
                                Guid oldPackageGuid = _uploadSession.Dequeue();
                                TextWriterTraceListener oldTr = _uploadSessionListeners[oldPackageGuid];
                                oldTr.Dispose();
                                _uploadSessionListeners.Remove(oldPackageGuid);
                            }

                            return tr;
                        }
                        else
                        {
                            return _uploadSessionListeners[packageGuid];
                        }
                    }
                }
            }

            return _defaultTraceListener;
        }

        /// <summary>
        /// The target writer is chosen on every call, so messages from different requests go to
        /// different files.
        /// </summary>
        public override void WriteLine(string message)
        {
            TextWriterTraceListener tr = GetTraceListener();
            tr.WriteLine(message);
        }

        public override void Write(string message)
        {
            TextWriterTraceListener tr = GetTraceListener();
            tr.Write(message);
        }

        /// <summary>
        /// Saves the entire request, headers included, to a file named "InvalidRequest_", then the
        /// UTC time in yyyy-MM-dd_HH-mm-ss form, then "_" and the base log name. The file goes in
        /// the log directory.
        /// </summary>
        public void DumpRequest(HttpRequest request)
        {
            string dataTimeString = DateTime.UtcNow.ToString("yyyy-MM-dd_HH-mm-ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            string tempFile = "InvalidRequest_" + dataTimeString + "_" + _fileName;
            tempFile = Path.Combine(_directoryName, tempFile);
            tempFile = Path.GetFullPath(tempFile);

            request.SaveAs(tempFile, true);
        }
    }
}

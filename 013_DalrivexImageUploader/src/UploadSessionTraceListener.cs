/*
 * Trace listener that writes each message to a file for the upload session named by the package
 * GUID in the current HTTP request. It falls back to one default file when there is no request or
 * no valid GUID. Session files sit beside the default file as "<guid>_<name>"; at most five stay
 * open, and creating a sixth disposes the oldest. A single lock guards the session dictionary and
 * its creation-order queue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Web;

namespace Dalrivex.ImageUploader
{
    class UploadSessionTraceListener : TraceListener
    {
        // file for tracing messages which belongs to no particular upload session
        private TextWriterTraceListener _defaultTraceListener;
        /// <summary>
        /// Split from the full path at construction and reused for every session and dump file
        /// name.
        /// </summary>
        private string _fileName = "";
        private string _directoryName = "";
        private object _lock = new object();
        private Dictionary<Guid, TextWriterTraceListener> _uploadSessionListeners = new Dictionary<Guid, TextWriterTraceListener>(10);
        /// <summary>
        /// Creation order of the session listeners, used to pick which one to evict.
        /// </summary>
        private Queue<Guid> _uploadSession = new Queue<Guid>(10);

        public UploadSessionTraceListener(string fileName)
        {
            // Path.GetFullPath resolves a relative name against the process's current directory.
            string fullPath = Path.GetFullPath(fileName);

            _defaultTraceListener = new TextWriterTraceListener(fullPath);
            _directoryName = Path.GetDirectoryName(fullPath);
            _fileName = Path.GetFileName(fullPath);
        }

        /// <summary>
        /// The default listener is flushed outside the lock and session listeners under it, so the
        /// set cannot change while it is walked.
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

        /// <summary>
        /// Only explicit disposal closes the files; Dispose(false) does nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
            }
        }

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

        private TextWriterTraceListener GetTraceListener()
        {
            HttpContext context = HttpContext.Current;
            if (context != null && context.Request != null)
            {
                Guid guid = Guid.Empty;
                try
                {
                    // HttpRequest's indexer looks in the query string, form, cookies and server
                    // variables; a missing or malformed value makes the constructor throw, which
                    // is swallowed and leaves Guid.Empty, so the default file is used.
                    guid = new Guid(context.Request[PostFields.PackageGuid]);
                }
                catch
                {
                    // no package guid? :(
                }

                if (guid != Guid.Empty)
                {
                    lock (_lock)
                    {
                        if (!_uploadSessionListeners.ContainsKey(guid))
                        {
                            string fileName = guid.ToString() + "_" + _fileName;
                            fileName = Path.Combine(_directoryName, fileName);
                            TextWriterTraceListener listener = new TextWriterTraceListener(fileName);
                            _uploadSessionListeners.Add(guid, listener);
                            _uploadSession.Enqueue(guid);
                            // Example: when a sixth distinct GUID arrives, the first one queued is
                            // dequeued and its listener is disposed and removed, leaving five.
                            if (_uploadSession.Count > 5)
                            {
                                Guid oldGuid = _uploadSession.Dequeue();
                                TextWriterTraceListener oldListener = _uploadSessionListeners[oldGuid];
                                oldListener.Dispose();
                                _uploadSessionListeners.Remove(oldGuid);
                            }
                            return listener;
                        }
                        else
                        {
                            return _uploadSessionListeners[guid];
                        }
                    }
                }
            }
            return _defaultTraceListener;
        }

        /// <summary>
        /// The target file is chosen anew on every write, from whatever request is current on this
        /// thread.
        /// </summary>
        public override void WriteLine(string message)
        {
            TextWriterTraceListener listener = GetTraceListener();
            listener.WriteLine(message);
        }

        public override void Write(string message)
        {
            TextWriterTraceListener listener = GetTraceListener();
            listener.Write(message);
        }

        /// <summary>
        /// Saves the request, headers included, to "InvalidRequest_&lt;UTC time to the
        /// second&gt;_&lt;name&gt;" beside the default file; two dumps in the same second get the
        /// same name.
        /// </summary>
        public void DumpRequest(HttpRequest request)
        {
            string date = DateTime.UtcNow.ToString("yyyy-MM-dd_HH-mm-ss", DateTimeFormatInfo.InvariantInfo);
            string fileName = "InvalidRequest_" + date + "_" + _fileName;
            fileName = Path.Combine(_directoryName, fileName);
            fileName = Path.GetFullPath(fileName);
            request.SaveAs(fileName, true);
        }
    }
}

/*
 * Coalesces concurrent long-running work and builds HTTP responses for the editor's controllers.
 * Each GetOrAddLongRunningTask overload hashes its data object into a key, returns the
 * still-running task stored under that key, or otherwise starts the function and stores its task.
 * A continuation on each task calls OnTaskFinished, which drops the key so the next call with the
 * same data starts fresh work. GetLongRunningTask only looks a key up in both stores and never
 * starts anything. The remaining static helpers wrap cached files, streams, JSON and error
 * messages in HttpResponseMessage objects with fitting status codes and headers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using Dalrivex.DesignAtoms.Convert;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using System.Net.Http.Formatting;
using System.Web.Http;
using AutoMapper;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Storage.FileCache;
using NLog;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    public class ControllerHelper
    {
        /// <summary>
        /// Carries the exception that caused an HTTP error next to the response, so callers can
        /// reach the underlying cause after catching it.
        /// </summary>
        public class CcHttpResponseException : HttpResponseException
        {
            public readonly Exception OriginalException;

            public CcHttpResponseException(HttpResponseMessage response, Exception originalException = null)
                : base(response)
            {
                OriginalException = originalException;
            }
        }
        
        /// <summary>
        /// Running tasks started by the HttpResponseMessage overload, keyed by the hash of their
        /// data.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Task<HttpResponseMessage>> _tasks = new ConcurrentDictionary<string, Task<HttpResponseMessage>>();
        /// <summary>
        /// Tasks from both generic overloads share this store, so the same data under Func&lt;T&gt;
        /// and Func&lt;Task&lt;T&gt;&gt; maps to one slot.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Task> _genericTasks = new ConcurrentDictionary<string, Task>();
        
        public static Task<T> GetOrAddLongRunningTask<T>(object data, Func<Task<T>> function, ILogger logger = null, TaskFactory factory = null)
        {
            var key = Md5Utils.GetMd5(data);
            logger?.TraceExt($"GetOrAddLongRunningTask (generic): data={data}, md5={key}");
            Task value;

            // A completed task can stay stored until its continuation removes it, so the
            // IsCompleted check makes such a task count as absent and start new work.
            if (_genericTasks.TryGetValue(key, out value) && !value.IsCompleted)
            {
                logger?.TraceExt($"GetOrAddLongRunningTask (generic): task with md5={key} already running.");
                return value as Task<T>;
            }

            logger?.TraceExt($"GetOrAddLongRunningTask (generic): add task with md5={key}");

            // Unwrap makes the stored task finish when the asynchronous work inside finishes, not
            // as soon as the delegate hands back its inner task.
            value = factory != null 
                ? factory.StartNew(function).Unwrap() 
                : Task.Factory.StartNew(function).Unwrap();
            _genericTasks[key] = value;

            // Removing the key when the task ends, whether it succeeded, faulted or was cancelled,
            // lets the next request with the same data run again.
            value.ContinueWith(x =>
            {
                OnTaskFinished(x, key, true, logger);
            });

            return value as Task<T>;
        }
        
        public static Task<T> GetOrAddLongRunningTask<T>(object data, Func<T> function, ILogger logger = null, TaskFactory factory = null)
        {   
            var key = Md5Utils.GetMd5(data);
            logger?.TraceExt($"GetOrAddLongRunningTask (generic): data={data}, md5={key}");
            Task value;

            if (_genericTasks.TryGetValue(key, out value) && !value.IsCompleted)
            {
                logger?.TraceExt($"GetOrAddLongRunningTask (generic): task with md5={key} already running.");
                return value as Task<T>;
            }

            logger?.TraceExt($"GetOrAddLongRunningTask (generic): add task with md5={key}");

            // Func<T> runs synchronously on the factory's thread, so no Unwrap is needed here.
            value = factory != null 
                ? factory.StartNew(function) 
                : Task.Factory.StartNew(function);
            _genericTasks[key] = value;

            value.ContinueWith(x =>
            {
                OnTaskFinished(x, key, true, logger);
            });

            return value as Task<T>;
        }

        /// <summary>
        /// isGeneric picks the store to remove from: true for _genericTasks, false for _tasks.
        /// TryRemove returns false when the key is already gone, which is only logged.
        /// </summary>
        public static void OnTaskFinished(Task task, string key, bool isGeneric, ILogger logger)
        {   
            if (logger != null)
                logger.TraceExt($"OnTaskFinished task state {task.Status}");
            
            bool wasRemoved;
            
            if (isGeneric)
            {
                Task t;
                wasRemoved = _genericTasks.TryRemove(key, out t);
            }
            else
            {
                Task<HttpResponseMessage> t;
                wasRemoved = _tasks.TryRemove(key, out t);
            }

            if (logger != null)
                logger.TraceExt($"Task {task.Id} finished with state {task.Status}, isGeneric: {isGeneric}, removed: {wasRemoved}");
        }

        public static Task<HttpResponseMessage> GetOrAddLongRunningTask(
            object data, Func<HttpResponseMessage> function, NLog.Logger logger = null, TaskFactory factory = null)
        {
            var key = Md5Utils.GetMd5(data);
            logger?.TraceExt($"GetOrAddLongRunningTask: data={data}, md5={key}");
            Task<HttpResponseMessage> value;

            if (_tasks.TryGetValue(key, out value) && !value.IsCompleted)
            {
                logger?.TraceExt($"GetOrAddLongRunningTask: task with md5={key} already running.");
                return value;
            }

            logger?.TraceExt($"GetOrAddLongRunningTask: add task with md5={key}");

            value = factory != null 
                ? factory.StartNew(function) 
                : Task.Factory.StartNew(function);
            _tasks[key] = value;

            value.ContinueWith(x =>
            {
                OnTaskFinished(x, key, false, logger);
            });

            return value;
        }

        /// <summary>
        /// Checks the generic store first, then the HttpResponseMessage store. Returns null when
        /// neither holds an unfinished task for the key, so callers must test for null.
        /// </summary>
        public static Task GetLongRunningTask(
            object data, ILogger logger = null, TaskFactory factory = null)
        {
            var key = Md5Utils.GetMd5(data);
            logger?.TraceExt($"GetLongRunningTask: data={data}, md5={key}");
            Task value;

            if (_genericTasks.TryGetValue(key, out value) && !value.IsCompleted)
            {
                logger?.TraceExt($"GetLongRunningTask (generic): task with md5={key} already running.");
                return value;
            }
            
            Task<HttpResponseMessage> value2;

            if (_tasks.TryGetValue(key, out value2) && !value2.IsCompleted)
            {
                logger?.TraceExt($"GetLongRunningTask: task with md5={key} already running.");
                return value2;
            }

            return null;
        }

        public static HttpResponseMessage CacheFileToResponse(
            IFileCache fileCache, string id, bool isAttachment = false, string fileName = null)
        {
            // A missing entry gives 404 with the id in the reason phrase, and no stream is opened.
            if (!fileCache.FileExists(id))
                return new HttpResponseMessage(HttpStatusCode.NotFound)
                           {
                               ReasonPhrase = $"File {id} not found in cache"
                           };
            
            var stream = fileCache.GetReadStream(id, false);
            // The download name keeps the cached file's extension: id "abc.pdf" with no fileName
            // gives "result.pdf", and with fileName "report" gives "report.pdf".
            var attachmentFileName = isAttachment ? (fileName ?? "result") + Path.GetExtension(id) : null;
            // The MIME type is looked up from the id's extension, so an id without a known
            // extension gets a generic type.
            var response = StreamToResponse(stream, MimeMapping.GetMimeMapping(id), attachmentFileName);

            return response;
        }

        public static HttpResponseMessage StreamToResponse(Stream stream, string mimeType, string attachmentFileName = null, Action onResponseDispose = null)
        {
            // A null stream gives a plain 404 with no body.
            if (stream == null)
                return new HttpResponseMessage(HttpStatusCode.NotFound);
            
            // onResponseDispose is passed to ObservableStreamContent together with the stream.
            var response = new HttpResponseMessage(HttpStatusCode.OK) { Content = new ObservableStreamContent(stream, onResponseDispose) };
            response.Content.Headers.ContentType = new MediaTypeHeaderValue(mimeType);

            // Lets browsers and shared caches keep the response for 12 hours.
            response.Headers.CacheControl = new CacheControlHeaderValue
                                                {
                                                    Public = true,
                                                    MaxAge = TimeSpan.FromHours(12)
                                                };

            // Without an attachment name no Content-Disposition header is set, so browsers may
            // show the content inline.
            if (attachmentFileName != null)
                response.Content.Headers.ContentDisposition =
                    new ContentDispositionHeaderValue("attachment") {FileName = attachmentFileName};
            
            return response;
        }

        public static HttpResponseMessage ToJsonResponse(
            object obj, HttpStatusCode? statusCode = null, IContractResolver resolver = null)
        {
            // Status defaults to 200. Unless another resolver is given, property names are
            // camel-cased, so UserId is written as "userId".
            var response = new HttpResponseMessage(statusCode ?? HttpStatusCode.OK)
                       {
                            Content = new StringContent(JsonConvert.SerializeObject(obj,
                                new JsonSerializerSettings()
                                {
                                    ContractResolver = resolver ?? new CamelCasePropertyNamesContractResolver()
                                }))
                       };
            response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            return response;
        }

        public static HttpResponseMessage StringToJsonResponse(string content, List<string> timing = null)
        {
            var response = new HttpResponseMessage(HttpStatusCode.OK);
            // A null content string gives a 200 with no body, and then no Content-Type or
            // Server-Timing header is added, since both need Content.
            if (content != null)
                response.Content = new StringContent(content);
            if (response.Content != null)
                response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            
            if(timing != null && response.Content != null)
            {
                // Timing entries are joined with ", ", so ["db;dur=5", "render;dur=12"] becomes
                // "db;dur=5, render;dur=12".
                var timingValue = string.Join(", ", timing);
                response.Content.Headers.Add("Server-Timing", timingValue);
            }
            
            return response;
        }

        /// <summary>
        /// The message is the body; the reason phrase, which may hold no line break, gives it on
        /// one line.
        /// </summary>
        public static HttpResponseMessage ErrorMessageToResponse(string message, HttpStatusCode statusCode) =>
            new HttpResponseMessage(statusCode)
            {
                ReasonPhrase = message.Replace('\r', ' ').Replace('\n', ' '),
                Content = new StringContent(message)
            };

        public static HttpResponseMessage CreateNoContentResponse()
        {
            return new HttpResponseMessage(HttpStatusCode.NoContent);
        }
        
        /// <summary>
        /// message must not be null. The status defaults to 500 Internal Server Error.
        /// </summary>
        public static CcHttpResponseException CreateHttpResponseException(string message, HttpStatusCode? statusCode = null, Exception originalException = null)
        {
            // Platform line breaks become spaces before ErrorMessageToResponse removes any single
            // \r or \n left over, so both the body and the reason phrase are on one line.
            var messageWithoutNewLines = message.Replace(Environment.NewLine, " ");
            return new CcHttpResponseException(ErrorMessageToResponse(messageWithoutNewLines, statusCode ?? HttpStatusCode.InternalServerError), originalException);
        }
        
    }
}

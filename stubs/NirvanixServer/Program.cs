// Stand-in for the Nirvanix web services, which are not served here: a small HTTP server on
// 127.0.0.1 that answers the login and storage-node requests of NirvanixExtender with the XML it reads.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Security;
using System.Text;

namespace NirvanixServer
{
    /// <summary>
    /// Usage: NirvanixServer.exe [port] [appKey username password]. Without credentials any
    /// non-empty ones are accepted. Session tokens are issued by the login call and must be
    /// presented to the storage-node call.
    /// </summary>
    public static class Program
    {
        static readonly HashSet<string> _sessions = new HashSet<string>();
        static string[] _credentials;
        static int _port;

        public static void Main(string[] args)
        {
            _port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            if (args.Length >= 4)
                _credentials = new[] { args[1], args[2], args[3] };

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + _port + "/");
            listener.Start();
            Console.WriteLine("Nirvanix stand-in listening on http://127.0.0.1:" + _port + "/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string xml = Answer(context.Request.Url.AbsolutePath, context.Request.QueryString);
                byte[] body = Encoding.UTF8.GetBytes(xml);
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// Builds the response document for one request path and query.
        /// </summary>
        public static string Answer(string path, NameValueCollection query)
        {
            if (path.EndsWith("/ws/Authentication/Login.ashx", StringComparison.OrdinalIgnoreCase))
            {
                string appKey = query["appKey"], username = query["username"], password = query["password"];
                if (String.IsNullOrEmpty(appKey) || String.IsNullOrEmpty(username) || String.IsNullOrEmpty(password))
                    return Response(100);
                if (_credentials != null && appKey != _credentials[0])
                    return Response(65004);
                if (_credentials != null && (username != _credentials[1] || password != _credentials[2]))
                    return Response(65012);
                string token = Guid.NewGuid().ToString("N");
                lock (_sessions)
                    _sessions.Add(token);
                return Response(0, "SessionToken", token);
            }

            if (path.EndsWith("/ws/IMFS/GetStorageNodeExtended.ashx", StringComparison.OrdinalIgnoreCase))
            {
                string token = query["sessionToken"];
                if (String.IsNullOrEmpty(token) || String.IsNullOrEmpty(query["destFolderPath"]))
                    return Response(100);
                bool known;
                lock (_sessions)
                    known = _sessions.Contains(token);
                if (!known)
                    return Response(80006);
                long size;
                if (!long.TryParse(query["sizeBytes"], out size) || size <= 0)
                    return Response(101);
                return Response(0, "UploadHost", "127.0.0.1:" + _port, "UploadToken", Guid.NewGuid().ToString("N"));
            }

            return Response(160);
        }

        /// <summary>
        /// One element a line, indented, as the service writes its responses.
        /// </summary>
        static string Response(int code, params string[] elements)
        {
            StringBuilder sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Response>\n  <ResponseCode>");
            sb.Append(code).Append("</ResponseCode>\n");
            if (code == 0 && elements.Length > 2)
                sb.Append("  <GetStorageNode>\n");
            for (int i = 0; i + 1 < elements.Length; i += 2)
                sb.Append("    <").Append(elements[i]).Append('>').Append(SecurityElement.Escape(elements[i + 1])).Append("</").Append(elements[i]).Append(">\n");
            if (code == 0 && elements.Length > 2)
                sb.Append("  </GetStorageNode>\n");
            return sb.Append("</Response>").ToString();
        }
    }
}

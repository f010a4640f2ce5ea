/*
 * Serves a virtual file for one handler file name and hands every other path to the previous
 * provider in the chain. A path matches when its last segment, with the query string removed,
 * equals the stored name ignoring case.
 */
using System;
using System.Web.Hosting;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    internal class CanvasServicePathProvider : VirtualPathProvider
    {
        string _serviceHandlerName;

        public CanvasServicePathProvider(string canvasServiceVirtualPath)
        {
            _serviceHandlerName = canvasServiceVirtualPath;
        }

        public override bool FileExists(string virtualPath)
        {
            return IsCanvasServiceHandler(virtualPath) || Previous.FileExists(virtualPath);
        }

        public override VirtualFile GetFile(string virtualPath)
        {            
            if (IsCanvasServiceHandler(virtualPath))
            {
                return new CanvasServiceVirtualFile(virtualPath);
            }
            else
            {
                return Previous.GetFile(virtualPath);
            }            
        }

        /// <summary>
        /// Example: with the name "CanvasService.ASMX", "/app/sub/canvasservice.asmx?js" drops
        /// "?js", splits on '/', and its last segment "canvasservice.asmx" matches. A null or empty
        /// name makes no path match.
        /// </summary>
        private bool IsCanvasServiceHandler(string virtualPath)
        {
            if (String.IsNullOrEmpty(_serviceHandlerName))
                return false;

            string[] segments = virtualPath.Split('?')[0].Split('/');
            return String.Compare(segments[segments.Length - 1], _serviceHandlerName, StringComparison.OrdinalIgnoreCase) == 0;
        }
    }
}

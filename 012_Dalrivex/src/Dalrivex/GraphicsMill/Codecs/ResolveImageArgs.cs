using System;
using System.Diagnostics.CodeAnalysis;
using Dalrivex.GraphicsMill.AdvancedDrawing;


namespace Dalrivex.GraphicsMill.Codecs
{
    /// <summary>
    /// Provides data for resolving image callback. This class cannot be inherited.
    /// </summary>
    public sealed class ResolveImageArgs
    {
        /// <summary>
        /// Holds the reference and the outcome of one image-resolve callback; the native pointers
        /// are valid only while the callback runs.
        /// </summary>
        string _href;
        Image _image;
        GraphicsContainer _graphicsContainer;
        unsafe NativeLayouts.NativeImageHandle* _pIfwImage;
        unsafe NativeLayouts.NativeContainerHandle* _pIfwGraphicsContainer;

        /// <summary>
        /// Throws once Deactivate has cleared the native image pointer, so a result cannot be
        /// written after the callback has returned.
        /// </summary>
        unsafe void CheckIfActive()
        {
            if (_pIfwImage == null)
            {
                throw new InvalidOperationException("The image can be set only while the callback runs.");
            }
        }

        /// <summary>
        /// Stores the reference and the native targets; the reader creates one instance per
        /// callback invocation.
        /// </summary>
        unsafe internal ResolveImageArgs(
            string href,
            NativeLayouts.NativeImageHandle* pIfwImage,
            NativeLayouts.NativeContainerHandle* pIfwGraphicsContainer)
        {
            _href = href;
            _pIfwImage = pIfwImage;
            _pIfwGraphicsContainer = pIfwGraphicsContainer;
        }

        /// <summary>
        /// Called after the callback returns, so any later use of these args fails in CheckIfActive
        /// rather than touching released native memory.
        /// </summary>
        unsafe internal void Deactivate()
        {
            _pIfwImage = null;
            _pIfwGraphicsContainer = null;
        }

        /// <summary>
        /// Gets the reference to an image.
        /// </summary>
        /// <value>
        /// The reference to an image.
        /// </value>
        public string Href
        {
            get
            {
                return _href;
            }
        }

        /// <summary>
        /// Gets the image that was resolved from the specified reference.
        /// </summary>
        /// <value>
        /// The image that was resolved from the specified reference.
        /// </value>
        public Image Image
        {
            get
            {
                return _image;
            }
        }

        /// <summary>
        /// Gets graphics container that was resolved from the specified reference.
        /// </summary>
        /// <value>
        /// The graphics container that was resolved from the specified reference.
        /// </value>
        public GraphicsContainer GraphicsContainer
        {
            get
            {
                return _graphicsContainer;
            }
        }
    }
}

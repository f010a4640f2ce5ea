using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Drawing;
using Dalrivex.GraphicsMill.Transforms;

namespace Dalrivex.GraphicsMill.Codecs.Psd
{
    /// <summary>
    /// Represents the smart object layer.
    /// </summary>
    public sealed partial class PsdSmartFrame : PsdFrame
    {
        #region Private fields

        bool _smartFrameDataLoaded;
        List<PointF> _warpControlPoints;
        List<float> _warpTilesX;
        List<float> _warpTilesY;
        Matrix _projectiveTransform;
        float _originalDpiX;
        float _originalDpiY;
        Rectangle _boundingRect;
        Size _originalSize;
        RectangleF _warpBounds;
        byte[] _data;
        #endregion
        /// <summary>
        /// Gets the warp control points.
        /// </summary>
        public ReadOnlyCollection<PointF> WarpControlPoints
        {
            get
            {
                // Smart object data is read once on first access to any of these properties.
                LoadSmartFrameData();

                ReadOnlyCollection<PointF> resultWarpControlPoints = null;

                // Returns null when the layer has no warp points, not an empty collection.
                if (_warpControlPoints != null)
                    resultWarpControlPoints = _warpControlPoints.AsReadOnly();

                GC.KeepAlive(this);

                return resultWarpControlPoints;
            }
        }
        /// <summary>
        /// Gets the warp tiles X.
        /// </summary>
        public ReadOnlyCollection<float> WarpTilesX
        {
            get
            {
                LoadSmartFrameData();

                // Tile lists are null when absent, like the control points.
                ReadOnlyCollection<float> resultWarpTilesX = _warpTilesX != null ? _warpTilesX.AsReadOnly() : null;

                GC.KeepAlive(this);

                return resultWarpTilesX;
            }
        }
        /// <summary>
        /// Gets the warp tiles Y.
        /// </summary>
        public ReadOnlyCollection<float> WarpTilesY
        {
            get
            {
                LoadSmartFrameData();

                ReadOnlyCollection<float> resultWarpTilesY = _warpTilesY != null ? _warpTilesY.AsReadOnly() : null;

                GC.KeepAlive(this);

                return resultWarpTilesY;
            }
        }
        /// <summary>
        /// Gets the projective transform.
        /// </summary>
        public Matrix ProjectiveTransform
        {
            get
            {
                LoadSmartFrameData();

                return _projectiveTransform;
            }
        }
        /// <summary>
        /// Gets the original X resolution.
        /// </summary>
        public float OriginalDpiX
        {
            get
            {
                LoadSmartFrameData();

                return _originalDpiX;
            }
        }
        /// <summary>
        /// Gets the original Y resolution.
        /// </summary>
        public float OriginalDpiY
        {
            get
            {
                LoadSmartFrameData();

                return _originalDpiY;
            }
        }
        /// <summary>
        /// Gets the size of the original image.
        /// </summary>
        public Size OriginalSize
        {
            get
            {
                LoadSmartFrameData();

                return _originalSize;
            }
        }
        /// <summary>
        /// Gets the warp bounds.
        /// </summary>
        public RectangleF WarpBounds
        {
            get
            {
                LoadSmartFrameData();

                return _warpBounds;
            }
        }
        /// <summary>
        /// Gets the bounding rect.
        /// </summary>
        public Rectangle BoundingRect
        {
            get
            {
                LoadSmartFrameData();

                return _boundingRect;
            }
        }

        /// <summary>
        /// Gets a new read-only stream over the file the smart object embeds, positioned at its
        /// start; null when the layer embeds no file.
        /// </summary>
        public System.IO.Stream GetData()
        {
            LoadSmartFrameData();

            return _data != null ? new System.IO.MemoryStream(_data, false) : null;
        }
    }
}

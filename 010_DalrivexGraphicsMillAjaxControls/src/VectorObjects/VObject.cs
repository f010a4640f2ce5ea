using System;
using System.Drawing.Drawing2D;
using System.Web.Script.Serialization;
using Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Math;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    /// <summary>
    /// Base of the vector objects: a set of control points in points (1/72 inch) placed on the
    /// canvas by a transform. The drawing members live in VObject.Drawing.cs.
    /// </summary>
    public abstract partial class VObject
    {
        /// <summary>
        /// Smallest width and height, in points, an object is given.
        /// </summary>
        protected const float minDimension = 1f;

        private PointF[] _controlPoints = new PointF[0];
        private Transform _transform = new Transform();
        private IPermission _permissions = new Permission();

        /// <summary>
        /// Raised when a property that changes how the object looks or behaves is set.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// The canvas the object lies on; null until it is added to a layer of a canvas.
        /// </summary>
        public ICanvas Canvas { get; internal set; }

        public PointF[] ControlPoints
        {
            get { return _controlPoints; }
            set { _controlPoints = value ?? new PointF[0]; }
        }

        public Transform Transform
        {
            get { return _transform; }
            set { _transform = value ?? new Transform(); }
        }

        public IPermission Permissions
        {
            get { return _permissions; }
            set
            {
                if (_permissions != value)
                {
                    _permissions = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// The object's state as JSON, written and read through the data record of its type.
        /// </summary>
        public virtual string Data
        {
            get
            {
                return new JavaScriptSerializer().Serialize(GetVObjectData());
            }
            set
            {
                VObjectData data = (VObjectData)new JavaScriptSerializer().Deserialize(value, GetVObjectData().GetType());
                data.ApplyState(this);
            }
        }

        public abstract VObjectData GetVObjectData();

        /// <summary>
        /// Path, relative to the site, of the preview Update last rendered into the public file
        /// cache; null before the first update.
        /// </summary>
        public string PreviewFileName { get; set; }

        /// <summary>
        /// Bounds of the untransformed control points.
        /// </summary>
        internal virtual System.Drawing.RectangleF ControlBounds
        {
            get
            {
                using (GraphicsPath path = GetOriginalPath())
                    return path.GetBounds();
            }
        }

        /// <summary>
        /// Axis-aligned bounds of the placed object, in points.
        /// </summary>
        public virtual System.Drawing.RectangleF Bounds
        {
            get
            {
                using (GraphicsPath path = GetPath())
                    return path.GetBounds();
            }
        }

        /// <summary>
        /// The outline through the untransformed control points; the caller disposes it.
        /// </summary>
        protected internal virtual GraphicsPath GetOriginalPath()
        {
            GraphicsPath path = new GraphicsPath();
            if (ControlPoints.Length > 1)
                path.AddLines(Array.ConvertAll(ControlPoints, p => new System.Drawing.PointF(p.X, p.Y)));
            return path;
        }

        /// <summary>
        /// The outline placed by the transform; the caller disposes it.
        /// </summary>
        public virtual GraphicsPath GetPath()
        {
            GraphicsPath path = GetOriginalPath();
            using (Matrix m = Transform.ToMatrix())
                path.Transform(m);
            return path;
        }

        /// <summary>
        /// Pixel rectangle that covers the given rectangle in points at the given resolution.
        /// </summary>
        protected System.Drawing.Rectangle GetDrawingSurfaceBounds(float dpi, System.Drawing.RectangleF rectangle)
        {
            int left = (int)System.Math.Floor(Common.ConvertPointsToPixelsFloat(dpi, rectangle.Left));
            int top = (int)System.Math.Floor(Common.ConvertPointsToPixelsFloat(dpi, rectangle.Top));
            int right = (int)System.Math.Ceiling(Common.ConvertPointsToPixelsFloat(dpi, rectangle.Right));
            int bottom = (int)System.Math.Ceiling(Common.ConvertPointsToPixelsFloat(dpi, rectangle.Bottom));
            return new System.Drawing.Rectangle(left, top, right - left, bottom - top);
        }

        protected void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A copy with its own control points, transform and permissions, on no canvas.
        /// </summary>
        public object Clone()
        {
            VObject copy = (VObject)MemberwiseClone();
            copy._controlPoints = Array.ConvertAll(_controlPoints, p => p.Clone());
            copy._transform = _transform.Clone();
            copy._permissions = (IPermission)_permissions.Clone();
            copy.Changed = null;
            copy.Canvas = null;
            return copy;
        }

        /// <summary>
        /// The files the object depends on, as one string, for serializers that carry the canvas
        /// to another server; null when there are none.
        /// </summary>
        public virtual string SerializeFiles()
        {
            return null;
        }

        public virtual void DeserializeFiles(string data)
        {
        }
    }
}

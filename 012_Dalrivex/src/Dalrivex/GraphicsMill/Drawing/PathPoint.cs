using System;
using System.Drawing;

using Dalrivex.Pinvokes;
using Dalrivex.Graphics.Internal;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    /// <summary>
    /// Represents a point on a path.
    /// </summary>
    public struct PathPoint
    {
        /// <summary>
        /// A mutable value type, so setting X, Y or Type on a copy held in a collection or returned
        /// by a property leaves the original point unchanged.
        /// </summary>
        private float _x;
        private float _y;
        private PathPointType _type;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="PathPoint"/> structure.
        /// </summary>
        /// 
        /// <param name="x">
        /// The value of X component.
        /// </param>
        /// <param name="y">
        /// The value of Y component.
        /// </param>
        /// <param name="type">
        /// Type of the path point.
        /// </param>
        public PathPoint(float x, float y, PathPointType type)
        {
            _x = x;
            _y = y;
            _type = type;
        }

        /// <summary>
        /// Gets the X coordinate of the path point.
        /// </summary> 
        public float X
        {
            get
            {
                return _x;
            }
            // Writes only this copy of the struct; callers must store the point back for the
            // change to take effect.
            set
            {
                _x = value;
            }
        }

        /// <summary>
        /// Gets the Y coordinate of the path point.
        /// </summary> 
        public float Y
        {
            get
            {
                return _y;
            }
            set
            {
                _y = value;
            }
        }

        /// <summary>
        /// Property to get and set the type of the path point.
        /// </summary>
        public PathPointType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        /// <summary>
        /// Implicitly converts the <see cref="PathPoint"/> structure to the <see cref="PointF"/> structure.
        /// </summary>
        /// <param name="pathPoint">
        /// PathPoint structure to convert.
        /// </param>
        /// <returns>
        /// Corresponding PointF.
        /// </returns>
        public static implicit operator PointF(PathPoint pathPoint)
        {            
            return new PointF(pathPoint._x, pathPoint._y);
        }
    }
}

/*
 * Holds a rectangular area as a float RectangleF and tests whether vector objects or rectangles
 * lie wholly inside it, treating an empty area as containing nothing.
 */
using System.Drawing;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    [System.Serializable]
    public class RectangleRegion
    {
        private RectangleF _rectangle;

        public RectangleRegion(float left, float top, float width, float height)
        {
            this._rectangle = new RectangleF(left, top, width, height);
        }

        public RectangleRegion(RectangleF rectangle)
        {
            this._rectangle = rectangle;
        }

        /// <summary>
        /// Leaves the rectangle at all zeros, so Contains returns false until Width and Height are
        /// set to positive values.
        /// </summary>
        public RectangleRegion()
        {
        }

        public float Left
        {
            get { return _rectangle.Left; }
            // Setting Left moves the rectangle and keeps Width, so the right edge shifts too.
            set { _rectangle.X = value; }
        }
        public float Top
        {
            get { return _rectangle.Top; }
            set { _rectangle.Y = value; }
        }
        public float Width
        {
            get { return _rectangle.Width; }
            set { _rectangle.Width = value; }
        }
        public float Height
        {
            get { return _rectangle.Height; }
            set { _rectangle.Height = value; }
        }


        public bool AreEqualValue(RectangleRegion region)
        {
            // Compares position and size value by value; a null argument throws.
            return _rectangle == region._rectangle;
        }

        public bool Contains(VObject vo)
        {
            bool result = false;

            // An empty region contains nothing, even a zero-size object at the same point.
            if(_rectangle.IsEmpty)
            {
                result = false;
            }
            else
            {
                RectangleF rct = vo.Bounds;
                // True only when the object's bounds lie fully inside, edges included.
                result = _rectangle.Contains(rct);
            }

            return result;

        }





        public bool Contains(RectangleF rect)
        {
            bool result = false;

            // Same empty-region rule as the VObject overload above.
            if (_rectangle.IsEmpty)
            {
                result = false;
            }
            else
            {
                result = _rectangle.Contains(rect);
            }

            return result;

        }
    }
}

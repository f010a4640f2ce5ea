using System.Drawing;
using Dalrivex.DesignAtoms.Model.Math;
using Xunit;
using PointF = Dalrivex.DesignAtoms.Model.Math.PointF;

namespace Dalrivex.DesignAtoms.Tests
{
    public class ModelGeometryTests
    {
        [Fact]
        public void RotatedRectangleBoundsEncloseTheTurnedCorners()
        {
            var rectangle = new RotatedRectangleF(new RectangleF(0, 0, 40, 20), 90);

            var bounds = rectangle.Bounds;

            Assert.Equal(10, bounds.X, 3);
            Assert.Equal(-10, bounds.Y, 3);
            Assert.Equal(20, bounds.Width, 3);
            Assert.Equal(40, bounds.Height, 3);
        }

        [Fact]
        public void RotateAtMovesTheCenterAroundThePointAndAddsTheAngle()
        {
            var rectangle = new RotatedRectangleF(new RectangleF(10, 0, 10, 10), 15);

            rectangle.RotateAt(90, new PointF(0, 0));

            Assert.Equal(-5, rectangle.CenterX, 3);
            Assert.Equal(15, rectangle.CenterY, 3);
            Assert.Equal(105, rectangle.Angle, 3);
            Assert.Equal(10, rectangle.Width, 3);
        }

        [Fact]
        public void SvgPathIsParsedAndWrittenBackInAbsoluteCommands()
        {
            var path = Path.FromSvgString("M10,20 l30 0 v10 h-30 q5-5 10,0 c1,2 3,4 5,6 z");

            Assert.Equal("M 10 20 L 40 20 L 40 30 L 10 30 Q 15 25 20 30 C 21 32 23 34 25 36 Z", path.ToSvgString());
            Assert.True(Path.FromSvgString(path.ToSvgString()).Equals(path, 0.0001));
        }

        [Fact]
        public void SvgArcBecomesCurvesThroughItsExtremes()
        {
            var path = Path.FromSvgString("M 0 10 A 10 10 0 0 1 20 10");

            var bounds = path.GetBounds();

            Assert.Equal(0, bounds.Left, 3);
            Assert.Equal(0, bounds.Top, 2);
            Assert.Equal(20, bounds.Right, 3);
            Assert.Equal(10, bounds.Bottom, 3);
        }

        [Fact]
        public void MalformedSvgPathIsRejected()
        {
            Assert.Throws<System.FormatException>(() => Path.FromSvgString("M 10"));
        }

        [Fact]
        public void TransformScalesAndRotatesAboutTheCenterThenTranslates()
        {
            var transform = new Transform(2, 1, 5, 0, 90);

            var point = new PointF(12, 10).Transform(transform, new PointF(10, 10));

            Assert.Equal(15, point.X, 3);
            Assert.Equal(14, point.Y, 3);
        }

        [Fact]
        public void TransformChangeIsRaisedOnceAndClearKeepsTheAngle()
        {
            var transform = new Transform(2, 2, 3, 4, 30);
            var raised = 0;
            transform.TransformChanged += (s, e) => raised++;

            transform.Clear(true);

            Assert.Equal(1, raised);
            Assert.False(transform.HasScale || transform.HasTranslate);
            Assert.Equal(30, transform.Angle);
        }
    }
}

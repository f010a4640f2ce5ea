using System.Drawing;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Rendering;
using Dalrivex.GraphicsMill;
using Xunit;
using Bitmap = Dalrivex.GraphicsMill.Bitmap;
using PixelFormat = Dalrivex.GraphicsMill.PixelFormat;

namespace Dalrivex.DesignAtoms.Tests
{
    public class RenderWorkspaceTransformTests
    {
        private static PointF Map(WorkspaceTransformParams transform, PointF point, bool rotate)
        {
            using (var bitmap = new Bitmap(100, 50, PixelFormat.Format32bppArgb))
            using (var graphics = bitmap.GetAdvancedGraphics())
            {
                var size = new SizeF(100, 50);
                if (rotate)
                    transform.ApplyRotate(graphics, size);
                else
                    transform.ApplyFlip(graphics, size);

                var points = new[] { point };
                graphics.Transform.TransformPoints(points);
                return points[0];
            }
        }

        [Fact]
        public void FlipBothWaysMirrorsAboutTheCentre()
        {
            var mapped = Map(new WorkspaceTransformParams(FlipType.Diagonal, RotationType.None), new PointF(10, 5), false);

            Assert.Equal(90, mapped.X, 3);
            Assert.Equal(45, mapped.Y, 3);
        }

        [Fact]
        public void QuarterTurnPutsTheTopLeftAtTheTopRight()
        {
            var mapped = Map(new WorkspaceTransformParams(FlipType.None, RotationType.Rotate90), new PointF(0, 0), true);

            Assert.Equal(100, mapped.X, 3);
            Assert.Equal(0, mapped.Y, 3);
        }
    }
}

/*
 * Makes a copy of an image, mirrored horizontally, vertically or both, and returns it as a rewound
 * memory stream. PDF pages and SVG or EPS sources are drawn into a new PDF so they stay vector.
 * Other formats are drawn into a bitmap and saved in their own format. Every branch uses
 * RenderFlipped, which first matches the graphics DPI to the image DPI and then mirrors around the
 * image centre. A missing pixel format or colour profile is replaced by the defaults given to the
 * constructor.
 */
using System.Drawing.Drawing2D;
using System.IO;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Codecs;
using ColorSpace = Dalrivex.DesignAtoms.Model.Color.ColorSpace;
using PixelFormat = Dalrivex.DesignAtoms.Model.Color.PixelFormat;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;

namespace Dalrivex.DesignAtoms.Drawing;

public class FlipImage
{
    private readonly ColorSpace _defaultColorSpace;
    private readonly ColorProfile _defaultColorProfile;
    private readonly IColorManagement _colorManagement;

    public FlipImage(ColorSpace defaultColorSpace, ColorProfile defaultColorProfile, IColorManagement colorManagement)
    {
        _defaultColorSpace = defaultColorSpace;
        _defaultColorProfile = defaultColorProfile;
        _colorManagement = colorManagement;
    }

    public Stream Run(ImageReader imageReader, int pageNumber, bool flipX, bool flipY)
    {
        // An undefined pixel format from the reader is replaced by the format for the default
        // colour space, so the bitmap and the background colour always have a concrete format.
        var pixelFormat = PixelFormatConverter.ToModel(imageReader.PixelFormat);
        if (pixelFormat == PixelFormat.Undefined)
        {
            pixelFormat = _colorManagement.GetPixelFormat(_defaultColorSpace, true);
        }

        var cp = imageReader.ColorProfile ?? _defaultColorProfile;
        // The page or bitmap is filled with the transparent colour of that format, so areas the
        // flipped image does not cover stay transparent.
        var backgroundColor = _colorManagement.GetTransparentColor(pixelFormat);
        // write image to memory stream
        var flippedMemoryStream = new MemoryStream();

        // For a PDF only the page selected by pageNumber is drawn, onto a single page the size of
        // the reader. pageNumber is not used in the other branches.
        if (imageReader.FileFormat == FileFormat.Pdf)
        {
            var pdfReader = imageReader as PdfReader;
            using var writer = new PdfWriter(flippedMemoryStream);
            writer.AddPage(imageReader.Width, imageReader.Height, backgroundColor, cp);
            using var g = writer.GetGraphics();
            var frame = pdfReader.Frames[pageNumber];
            RenderFlipped(g, imageReader, flipX, flipY, frame);
        }
        else if (IsVectorImageFormat(imageReader.FileFormat))
        {
            // Vector sources are drawn into a PDF page instead of a bitmap, which keeps them as
            // vectors.
            using var writer = new PdfWriter(flippedMemoryStream);
            writer.AddPage(imageReader.Width, imageReader.Height, backgroundColor, cp);
            using var g = writer.GetGraphics();
            RenderFlipped(g, imageReader, flipX, flipY, imageReader);
        }
        else
        {
            // The bitmap copies the source size and DPI, so the saved raster has the same
            // dimensions and resolution as the source.
            using var tempBitmap = new Bitmap(
                imageReader.Width,
                imageReader.Height,
                pixelFormat.ToGm(),
                backgroundColor)
            {
                DpiX = imageReader.DpiX, DpiY = imageReader.DpiY,
            };

            // The graphics is closed before the bitmap is saved, so all drawing is done when Save
            // runs.
            using (var graphics = tempBitmap.GetAdvancedGraphics())
            {
                RenderFlipped(graphics, imageReader, flipX, flipY, imageReader);
            }

            tempBitmap.Save(flippedMemoryStream, ImageUtils.GetWriterSettings(imageReader.FileFormat.ToModel()));
        }

        // The stream is rewound so the caller can read it from the start. The caller owns it and
        // must dispose it.
        flippedMemoryStream.Position = 0;
        return flippedMemoryStream;
    }

    private bool IsVectorImageFormat(FileFormat fileFormat)
    {
        return fileFormat == FileFormat.Svg || fileFormat == FileFormat.Eps;
    }

    private void RenderFlipped(Dalrivex.GraphicsMill.AdvancedDrawing.Graphics graphics, ImageReader imageReader, bool flipX, bool flipY, Pipeline image)
    {
        const int ltr = 1;
        const int rtl = -1;
        // The flips are expressed as scale factors of 1 or -1 for each axis.
        int scaleX = flipX ? rtl : ltr;
        int scaleY = flipY ? rtl : ltr;

        var imageDpiX = imageReader.DpiX;
        var imageDpiY = imageReader.DpiY;

        // backgroud was already scaled
        // for vector image we need scale graphics during flip cause graphics DPI = 96 for vector
        if (!Model.Math.Utils.EqualsOfFloatNumbers(graphics.DpiX, imageDpiX, Model.Math.Utils.DefaultTolerance) ||
            !Model.Math.Utils.EqualsOfFloatNumbers(graphics.DpiY, imageDpiY, Model.Math.Utils.DefaultTolerance))
        {
            // Example: a 300 DPI image drawn on 96 DPI vector graphics gets a scale of 300 / 96 =
            // 3.125 on that axis. When the DPIs match within tolerance, no scale is added.
            var scaleGraphX = imageDpiX / graphics.DpiX;
            var scaleGraphY = imageDpiY / graphics.DpiY;
            graphics.Transform.Scale(scaleGraphX, scaleGraphY, MatrixOrder.Append);
        }

        // This is integer division. Because every transform is appended, the mirror comes after
        // the DPI scale. With width 200, x maps to -(x - 100) + 100 = 200 - x, so the image spans
        // 200 to 0 and lands back in place.
        var halfWidth = imageReader.Width / 2;
        var halfHeight = imageReader.Height / 2;

        // by template scale uses image center
        graphics.Transform.Translate(-halfWidth, -halfHeight, MatrixOrder.Append);
        graphics.Transform.Scale(scaleX, scaleY, MatrixOrder.Append);
        graphics.Transform.Translate(halfWidth, halfHeight, MatrixOrder.Append);

        graphics.DrawImage(image, 0, 0);
    }
}

/*
 * Read-only description of a request to resize a stored source image. It covers target size, file
 * and pixel formats, resize mode, color settings, effects, overlay and colorize colors, dpi and
 * page index. The source is reached through methods that return a read stream, its file format or
 * its file path.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Configuration;
using Dalrivex.DesignAtoms.Model.Effects;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Transforms;
using Color = Dalrivex.GraphicsMill.Color;
using Size = System.Drawing.Size;
using PixelFormat = Dalrivex.DesignAtoms.Model.Color.PixelFormat;
using FileFormat = Dalrivex.DesignAtoms.Model.Configuration.FileFormat;
using BlendMode = Dalrivex.DesignAtoms.Model.BlendMode;
using ResizeMode = Dalrivex.GraphicsMill.Transforms.ResizeMode;

namespace Dalrivex.DesignAtoms.Canvas
{
    public interface IResizeOptions
    {
        string SourceImageId { get; }
        IRenderingColorSettings ColorSettings { get; }
        /// <summary>
        /// Size is a System.Drawing.Size, so its dimensions are integers, unlike the float
        /// RectWidth and RectHeight below.
        /// </summary>
        Size Size { get; }
        FileFormat FileFormat { get; }
        PixelFormat PixelFormat { get; }
        ResizeMode ResizeMode { get; }
        ImageEffect Effect { get; }

        string ThumbnailId { get; }

        Stream GetSourceImageReadStream();

        FileFormat GetSourceImageFileFormat();
        string GetSourceImageFilePath();
        List<BaseImageEffect> Effects { get; }
        bool RemoveColorProfile { get; }
        Color OverlayColor { get; }
        /// <summary>
        /// The overlay blend mode and opacity are nullable, so an implementation can leave either
        /// unset.
        /// </summary>
        BlendMode? OverlayBlendMode { get; }
        float? OverlayOpacity { get; }
        float Dpi { get; }
        int PageIndex { get; }
        bool AlphaMask { get; }
        Color ColorizeColor { get; }

        /// <summary>
        /// These optional rectangle dimensions are nullable floats.
        /// </summary>
        float? RectWidth { get; }
        float? RectHeight { get; }
    }
}

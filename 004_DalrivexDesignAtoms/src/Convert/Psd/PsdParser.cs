/*
 * Turns a PSD document read by a PsdReader into design-model items. The items go either into a
 * flat mockup container or into the containers of a surface, and the PSD's spot channels become
 * spot colour containers. Each frame is looked up in the frame config handler, and the public
 * CreateItem picks a builder from the frame kind and that config: group, multi-value, path-bounded
 * text, placeholder, text, background image, or the generic vector/raster path. Most builders pass
 * a converter lambda to the private CreateItem overload, which adds the blend mode and, for some
 * item kinds, the frame's vector mask. A PsdParserContext carries the reader, the raster DPI, the
 * target surface and the missing fonts found during the whole parse. Per-frame failures are logged
 * and, unless the constructor flag says to ignore them, collected and thrown together once every
 * top-level frame has been tried.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Common.ExternalConverter;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Convert.TemplateStorage;
using Dalrivex.DesignAtoms.Exceptions;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Configuration;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Codecs.Psd;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Newtonsoft.Json;
using NLog;
using BlendMode = Dalrivex.GraphicsMill.Codecs.Psd.BlendMode;
using GmBlendMode = Dalrivex.GraphicsMill.Transforms.BlendMode;
using FileFormat = Dalrivex.DesignAtoms.Model.Configuration.FileFormat;
using Path = Dalrivex.DesignAtoms.Model.Math.Path;
using PointF = System.Drawing.PointF;
using PsdReader = Dalrivex.GraphicsMill.Codecs.Psd.PsdReader;
using RectangleF = System.Drawing.RectangleF;
using Utils = Dalrivex.DesignAtoms.Model.Math.Utils;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using System.IO;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.ColorManagement;
using StrokeSettings = Dalrivex.DesignAtoms.Model.Items.StrokeSettings;
using ShadowSettings = Dalrivex.DesignAtoms.Model.Items.ShadowSettings;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;
using ShapeItem = Dalrivex.DesignAtoms.Model.Items.ShapeItem;
using IGmColorConverter = Dalrivex.DesignAtoms.ColorManagement.IGmColorConverter;
using Item = Dalrivex.DesignAtoms.Model.Items.Item;
using ImageItem = Dalrivex.DesignAtoms.Model.Items.ImageItem;
using Exception = System.Exception;
using PixelFormat = Dalrivex.GraphicsMill.PixelFormat;
using RgbColor = Dalrivex.GraphicsMill.RgbColor;
using CmykColor = Dalrivex.GraphicsMill.CmykColor;
using ParagraphSettings = Dalrivex.DesignAtoms.Model.Items.ParagraphSettings;
using OpenTypeFeatureTag = Dalrivex.DesignAtoms.Model.Items.OpenTypeFeatureTag;
using ResizeGripsPermissions = Dalrivex.DesignAtoms.Model.Items.ResizeGripsPermissions;
using Dalrivex.DesignAtoms.Model.Math.ExtensionMethods;

namespace Dalrivex.DesignAtoms.Convert.Psd
{
    public class PsdParser
    {
        private readonly IConfiguration _configuration;
        private readonly IFrameConfigHandler _frameConfigHandler;

        private readonly IFileCache _fileCache;
        private readonly IMergeUtil _mergeUtil;
        private readonly IImageLoader _imageLoader;
        private readonly IItemHandlerFactory _itemHandlerFactory;
        private readonly IFontService _fontService;
        private readonly IFontSubstitutionService _fontSubstitution;
        private readonly ITemplateStorage _templateStorage;
        private readonly IGmColorConverter _gmColorConverter;
        private readonly IColorManagement _colorManagement;

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Shared with FrameConfigHandler; GetName uses it to strip markers from layer and group
        /// names before they become item names.
        /// </summary>
        private readonly Regex _markersRegex;
        /// <summary>
        /// When true, a failing frame is only logged: nothing is collected or rethrown, and the
        /// parse returns whatever items were built.
        /// </summary>
        private readonly bool _ignoreCreateItemExceptions;

        /// <summary>
        /// Stores the injected services. The marker regex is read from FrameConfigHandler's static
        /// field instead of being injected, so names here are cleaned with the same pattern the
        /// config handler uses.
        /// </summary>
        public PsdParser(
            IConfiguration configuration,
            IFileCache fileCache,
            IMergeUtil mergeUtil,
            IImageLoader imageLoader,
            IFrameConfigHandler frameConfigHandler,
            IFontService fontService,
            IItemHandlerFactory itemHandlerFactory,
            IFontSubstitutionService fontSubstitution,
            ITemplateStorage templateStorage,
            IGmColorConverter gmColorConverter,
            IColorManagement colorManagement,
            bool ignoreCreateItemExceptions = false)
        {
            _fileCache = fileCache;
            _mergeUtil = mergeUtil;
            _imageLoader = imageLoader;
            _itemHandlerFactory = itemHandlerFactory;
            _fontService = fontService;
            _markersRegex = FrameConfigHandler._markersRegex;
            _configuration = configuration;
            _frameConfigHandler = frameConfigHandler;
            _fontSubstitution = fontSubstitution;
            _templateStorage = templateStorage;
            _ignoreCreateItemExceptions = ignoreCreateItemExceptions;

            _gmColorConverter = gmColorConverter;
            _colorManagement = colorManagement;
        }

        /// <summary>
        /// Only null entries are rejected; every non-null frame, whatever its type or size, passes
        /// this filter.
        /// </summary>
        private readonly Func<PsdFrame, bool> _isValidFrame = (frame) => frame != null;

        /// <summary>
        /// Converts the frame's pixel bounds to points. DpiX is used for all four values, including
        /// Y and Height, so a frame whose vertical DPI differs is converted with the horizontal
        /// one.
        /// </summary>
        public static RectangleF ParseRegion(PsdFrame frame)
        {
            return new RectangleF(
                Model.Math.Utils.ConvertPixelsToPoints(frame.DpiX, frame.X),
                Model.Math.Utils.ConvertPixelsToPoints(frame.DpiX, frame.Y),
                Model.Math.Utils.ConvertPixelsToPoints(frame.DpiX, frame.Width),
                Model.Math.Utils.ConvertPixelsToPoints(frame.DpiX, frame.Height));
        }

        /// <summary>
        /// Builds a slash-separated name such as "Page/Header/Title" for a frame named Title in
        /// group Header inside group Page. Spot channels and callers passing skipGroupPrefix get
        /// only the frame's own cleaned name.
        /// </summary>
        public static string GetName(Frame frame, bool skipGroupPrefix, Regex markersRegex, Frame parentLimiterFrame = null)
        {
            string groupPrefix = string.Empty;
            var psdFrame = frame as PsdFrame;

            if (psdFrame != null && !skipGroupPrefix && psdFrame.Parent != null)
            {
                // Parents are visited innermost first, so a stack is used to emit the outermost
                // group first when joined.
                var groupNames = new Stack<string>();

                // The walk stops at the first ancestor with no name or with the limiter's name.
                // With limiter Page, the example above yields "Header/Title". The match is by
                // name, so any ancestor sharing that name also ends the walk.
                for (PsdFrame parent = psdFrame.Parent; parent != null && parent.Name != null && (parentLimiterFrame == null || parent.Name != ((PsdFrame)parentLimiterFrame).Name); parent = parent.Parent)
                {
                    // If removing markers leaves a group name empty, the raw name with markers is
                    // kept, so a group named only by markers still adds a path segment. Group
                    // names are not trimmed.
                    string groupName = markersRegex?.Replace(parent.Name, "") ?? parent.Name;
                    groupNames.Push(groupName != "" ? groupName : parent.Name);
                }

                if (groupNames.Count > 0)
                {
                    // A trailing slash is added only when at least one group was found, so a
                    // top-level frame gets no leading separator.
                    groupPrefix = $"{string.Join("/", groupNames.ToArray())}/";
                }
            }

            string frameName = psdFrame?.Name ?? (frame as PsdSpotChannel)?.Name ?? "";

            // Markers are removed before the trim, so spaces that surrounded a marker at either
            // end of the frame name are dropped.
            return $"{groupPrefix}{(markersRegex?.Replace(frameName, "") ?? frameName).Trim()}";
        }

        /// <summary>
        /// Walks the flat Frames list, nested frames included, and builds one item per frame for a
        /// mockup. Smart objects that are design placeholders become SmartItems that carry the raw
        /// embedded data, and every other frame goes through CreateItem. Returns the container
        /// together with the fonts that could not be resolved.
        /// </summary>
        public Tuple<MockupContainer, MissingFontsCollection> CreateMockupContainer(PsdReader psdReader, bool createSmartItem = false)
        {
            var items = new List<BaseItem>();
            var mockup = new MockupContainer();

            // A fixed raster DPI of 300 and no surface, so violation settings later receive null
            // print areas.
            var psdCtx = new PsdParserContext(psdReader, 300);

            // Counted over every frame, nested ones included. A document with exactly one smart
            // object treats it as the design placeholder whatever its name.
            bool isSingleSmartObjectFrame = IsSingleSmartObjectFrame(psdReader.Frames);

            // exceptions occured when parse template
            var templateParserExceptions = new List<Exception>();

            foreach (PsdFrame frame in psdReader.Frames.Where(_isValidFrame))
            {
                try
                {
                    // The profile is saved before the frame is classified, so it is saved even for
                    // frames skipped below.
                    SaveFrameColorProfile(frame);

                    if (frame.Type == FrameType.SmartObject && (_frameConfigHandler.IsDesignPlaceholder(frame.Name) || isSingleSmartObjectFrame))
                    {
                        // Without createSmartItem, placeholder smart objects are left out of the
                        // mockup entirely and produce no item.
                        if (!createSmartItem)
                        {
                            continue;
                        }
                        var psdSmartFrame = (PsdSmartFrame)frame;

                        FileFormat format;

                        // The first stream is only used to detect the format and is disposed; the
                        // cache receives a fresh stream from GetData.
                        using (var stream = psdSmartFrame.GetData())
                            format = FileFormatConverter.ToModel(ImageReader.RecognizeFormat(stream));

                        var storageId = _fileCache.AddFile(ImageUtils.GetImageExtension(format), psdSmartFrame.GetData(), false);

                        var vectorMasks = new List<Path>();

                        // Vector masks are gathered from the smart frame and every ancestor,
                        // innermost first, so masks from enclosing groups also clip the smart
                        // item.
                        for (PsdFrame currFrame = psdSmartFrame; currFrame != null; currFrame = currFrame.Parent)
                        {
                            if (currFrame.VectorMask != null)
                            {
                                vectorMasks.Add(currFrame.VectorMask.ToModel());
                            }
                        }

                        // Geometry is kept in the PSD's own terms (bounding rectangle, original
                        // size, warp points, projective transform) and is not converted to points
                        // as the other builders do.
                        items.Add(new SmartItem
                        {
                            Name = GetName(psdSmartFrame, false, _markersRegex),
                            SourceDpi = psdSmartFrame.DpiX,
                            SmartObjectDpi = psdSmartFrame.OriginalDpiX,
                            SmartObjectStorageId = storageId,
                            SmartObjectRectangle = psdSmartFrame.BoundingRect,
                            SmartObjectSize = psdSmartFrame.OriginalSize,
                            WarpControlPoints = psdSmartFrame.WarpControlPoints?.ToArray(),
                            ProjectiveTransform = psdSmartFrame.ProjectiveTransform.ToModel(),
                            VectorMask = vectorMasks.ToArray(),
                            BlendMode = GetItemBlendMode(frame).ToModel()
                        });
                    }
                    else
                    {
                        BaseItem item = CreateItem(frame, psdCtx);
                        if (item != null)
                        {
                            items.Add(item);
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Failures are recorded per frame, so one bad layer does not stop the
                    // remaining frames from being parsed.
                    _logger.ErrorExt(exc, $"Fail to parse psd frame \"{frame.Name}\".");

                    if (!_ignoreCreateItemExceptions)
                    {
                        // The frame name is attached so the aggregated error can tell which layer
                        // failed.
                        var templateParserFrameException = new TemplateParserFrameException(frame.Name, exc);
                        templateParserExceptions.Add(templateParserFrameException);
                    }
                }
            }

            // Missing fonts become an error only when font substitution is disabled. With
            // substitution enabled they are reported only through the returned collection.
            if (!_ignoreCreateItemExceptions)
            {
                if (!_configuration.FontSubstitutionEnabled && psdCtx.MissingFontsCollection.Any())
                {
                    templateParserExceptions.Add(new MissingFontException { MissingFonts = psdCtx.MissingFontsCollection });
                }

                // throws AggregateException which contains all the exceptions occured when parse template 
                if (templateParserExceptions.Any())
                {
                    // Every collected failure is thrown together, and nothing is added to the
                    // mockup in that case.
                    throw new AggregateException(templateParserExceptions);
                }
            }

            mockup.Items.AddRange(items);
            return Tuple.Create(mockup, psdCtx.MissingFontsCollection);
        }

        /// <summary>
        /// Distributes the top-level grouped frames into the surface's containers. A group with a
        /// container name becomes a channel container, a group configured as a group becomes a
        /// single item, and any other group is flattened so its frames are parsed one by one.
        /// Background image names from frame configs are collected and returned, and spot channels
        /// are appended last as spot colour containers.
        /// </summary>
        public Tuple<DesignImagesCollection, MissingFontsCollection> FillSurfaceContainers(PsdReader psdReader, Model.Surface surface, float rasterDpi)
        {
            var designImagesCollection = new DesignImagesCollection();

            // Unlike the mockup path, the context carries the surface, so Parse can resolve
            // containers and violation settings can see print areas.
            var psdCtx = new PsdParserContext(psdReader, rasterDpi, surface);

            // exceptions occured when parse template
            var templateParserExceptions = new List<Exception>();

            foreach (PsdFrame frame in psdReader.GroupedFrames)
            {
                try
                {
                    SaveFrameColorProfile(frame);
                    // Only top-level frames are seen here; nesting below this level is handled by
                    // ParseChannelContainer, CreateGroupItem or GetFlattenFramesCollection.
                    if (frame is PsdGroupFrame)
                    {
                        var psdGroupFrame = frame as PsdGroupFrame;

                        // Container
                        var psdGroupFrameConfig = _frameConfigHandler.GetConfig(psdGroupFrame);

                        if (psdGroupFrameConfig.ContainerName != null)
                        {
                            // ParseChannelContainer returns a texture name only for texture
                            // containers, so spot colour containers add nothing to the design
                            // images.
                            string containerPreviewName = ParseChannelContainer(psdGroupFrame, psdCtx);
                            if (containerPreviewName != null)
                            {
                                designImagesCollection.Add(containerPreviewName);
                            }
                        }
                        else
                        // Top level group
                        if ((ParserHelper.GetIsGroup(psdGroupFrameConfig, _configuration) ||
                            ParserHelper.GetIsPsdSpecificGroup(psdGroupFrameConfig)))
                        {
                            // A whole group is passed to Parse, which builds one group-like item
                            // through CreateItem and places it in the container its config
                            // selects.
                            Parse(psdGroupFrame, psdCtx);
                        }
                        // <PSD> flatteng group without own configuration
                        else
                        {
                            // The flattening keeps groups that are marked as groups or are
                            // PSD-specific groups as single entries, and expands the rest in
                            // place.
                            foreach (PsdFrame nestedFrame in GetFlattenFramesCollection(psdGroupFrame).Where(_isValidFrame))
                            {
                                try
                                {
                                    Parse(nestedFrame, psdCtx);
                                }
                                catch (Exception exc)
                                {
                                    _logger.ErrorExt(exc, $"Fail to parse nested psd frame \"{nestedFrame.Name}\".");

                                    if (!_ignoreCreateItemExceptions)
                                    {
                                        // Rethrowing leaves the inner loop, so the outer catch
                                        // records one failure under the group's name and the
                                        // group's remaining frames are not parsed.
                                        throw;
                                    }
                                }
                            }
                        }
                    }
                    else
                    // Top level frame and <INDESIGN_GROUP>
                    if (_isValidFrame(frame))
                    {
                        // Parse returns the frame's BackgroundImage config value, so any frame
                        // naming a background image adds it to the design images.
                        string designImageSrc = Parse(frame, psdCtx);
                        if (designImageSrc != null)
                        {
                            designImagesCollection.Add(designImageSrc);
                        }
                    }
                }
                catch (Exception exc)
                {
                    _logger.ErrorExt(exc, $"Fail to parse psd frame \"{frame.Name}\".");

                    if (!_ignoreCreateItemExceptions)
                    {
                        var templateParserFrameException = new TemplateParserFrameException(frame.Name, exc);
                        templateParserExceptions.Add(templateParserFrameException);
                    }
                }
            }

            // The same missing-font rule as in CreateMockupContainer, but the failures are wrapped
            // in a TemplateParserException instead of an AggregateException.
            if (!_ignoreCreateItemExceptions)
            {
                if (!_configuration.FontSubstitutionEnabled && psdCtx.MissingFontsCollection.Any())
                {
                    templateParserExceptions.Add(new MissingFontException { MissingFonts = psdCtx.MissingFontsCollection });
                }

                // throws TemplateParserException which contains all the exceptions occured when parse template 
                if (templateParserExceptions.Any())
                {
                    throw new TemplateParserException(templateParserExceptions);
                }
            }

            // Spot channels are handled after the error check, so they are reached only when no
            // exception was thrown above.
            SpotChannelCollection spotChannels = psdReader.SpotChannels;
            if (psdReader.SpotChannels.Any())
            {
                foreach (PsdSpotChannel spotChannel in spotChannels)
                {
                    // Each spot channel becomes its own container, with its colour converted to
                    // 32-bit RGB for preview.
                    var spotColorContainer = new SpotColorContainer
                    {
                        Name = GetName(spotChannel, false, _markersRegex),
                        PreviewColor = _gmColorConverter.FromGmRgbColor(spotChannel.Color.Convert(PixelFormat.Format32bppRgb) as RgbColor),
                    };
                    // A spot channel has no group or text type, so CreateItem sends it to a
                    // placeholder or background builder when its config asks for one, and
                    // otherwise to CreateItem_VO, which renders it as an image item.
                    spotColorContainer.Items.Add(CreateItem(spotChannel, psdCtx));
                    surface.Containers.Add(spotColorContainer);
                }
            }

            return Tuple.Create(designImagesCollection, psdCtx.MissingFontsCollection);
        }

        /// <summary>
        /// Splits a 2D affine matrix into scale, rotation and translation. Elements are read in the
        /// order m11, m12, m21, m22, dx, dy.
        /// </summary>
        internal static Transform GetTransformFromPsdMatrix(System.Drawing.Drawing2D.Matrix matrix)
        {
            double shearX = matrix.Elements[1];
            double shearY = matrix.Elements[2];
            double scaleX = matrix.Elements[0];
            double scaleY = matrix.Elements[3];
            double translateX = matrix.Elements[4];
            double translateY = matrix.Elements[5];

            // Example: a 30-degree rotation with uniform scale 2 gives m11 = 1.732 and m12 = 1.
            // Atan(1 / 1.732) is 30 degrees, and dividing by cos 30 = 0.866 returns scale 2 on
            // both axes.
            double angle = System.Math.Atan(shearX / scaleX);
            double cos = System.Math.Cos(angle);
            double sin = System.Math.Sin(angle);

            // At 90 degrees m11 is 0, the ratio becomes infinite and Atan gives pi/2, where cos is
            // taken as zero by EqualsOfFloatNumbers. The scales then come from the shear terms:
            // m12 = 1 and m21 = -1 give scaleX = 1 / 1 and scaleY = -(-1) / 1, both 1.
            scaleX = cos.EqualsOfFloatNumbers(0) ? shearX / sin : scaleX / cos;
            scaleY = cos.EqualsOfFloatNumbers(0) ? -shearY / sin : scaleY / cos;
            angle = angle.ConvertRadianToDegree();

            // Atan only returns angles between -90 and 90 degrees, so a 180-degree rotation shows
            // up as both scales negative. For m11 = m22 = -1 the angle is 0 and both scales are
            // -1, which this block turns into 180 degrees with scales 1. A flip on one axis keeps
            // its single negative scale, and CreateItemFromSmartFrame uses that to detect flips.
            if (scaleX < 0 && scaleY < 0)
            {
                angle = 180 + angle;

                scaleX = System.Math.Abs(scaleX);
                scaleY = System.Math.Abs(scaleY);
            }

            return new Transform(scaleX, scaleY, translateX, translateY, angle);
        }

        /// <summary>
        /// Returns the frame's vector mask in points, or null for spot channels and frames without
        /// a mask.
        /// </summary>
        internal static Path GetPathFromFrame(Frame frame)
        {
            var psdFrame = frame as PsdFrame;
            if (psdFrame?.VectorMask == null)
            {
                return null;
            }

            Path path = psdFrame.VectorMask.ToModel();

            // since 8.0 vector points will be stored in pixels
            path.Scale(72f / frame.DpiX, 72f / frame.DpiY);

            return path;
        }

        /// <summary>
        /// Builds a text item from a PSD text frame. A frame with a text path becomes curved or
        /// arched text, a text box of zero width and height becomes plain text, and any other box
        /// becomes bounded text. The shared styling, rich text, font substitution and feature steps
        /// follow. The work runs inside a converter so the private CreateItem adds blend mode and
        /// vector mask; rawCurved is passed through to the curved-text builder.
        /// </summary>
        internal BaseTextItem CreateTextItem(PsdTextFrame psdTextFrame, PsdParserContext psdCtx, bool rawCurved = false)
        {
            Func<Frame, Item> converter = (frame) =>
            {
                var psdTextFrame2 = frame as PsdTextFrame;
                if (psdTextFrame2 == null)
                {
                    return null;
                }
                BaseTextItem item;
                var alignment = JustificationConverter.ConvertJustificationFromPsd(psdTextFrame2.Justification);

                // The text matrix is split once and reused for the angle, the box scaling,
                // HorizontalScale, PreviewScale and the shadow angle.
                var transform = GetTransformFromPsdMatrix(psdTextFrame2.Transform);

                if (psdTextFrame2.Path != null)
                {
                    item = CreateTextItemFromPath(psdTextFrame2, psdCtx, rawCurved, transform);
                }
                else
                {
                    // check if text is plain text 
                    if (psdTextFrame2.TextBox.Width.EqualsOfFloatNumbers(0) && psdTextFrame2.TextBox.Height.EqualsOfFloatNumbers(0))
                    {
                        // Plain text keeps only its baseline point and the rotation angle; the
                        // matrix scales are carried by HorizontalScale and PreviewScale below.
                        var location = new PointF(
                            frame.DpiX.ConvertPixelsToPoints(psdTextFrame2.TextBox.X),
                            frame.DpiY.ConvertPixelsToPoints(psdTextFrame2.TextBox.Y));

                        item = new PlainTextItem
                        {
                            BaselineLocation = location,
                            Transform = { Angle = transform.Angle },
                            IsVertical = psdTextFrame2.IsVertical,
                        };
                    }
                    // otherwise - bounded text
                    else
                    {
                        // Position comes from the text box, but the size comes from the raw box
                        // multiplied by the matrix scales. All values are still in pixels and are
                        // converted to points further down.
                        RectangleF textBox = new RectangleF(
                            psdTextFrame2.TextBox.X,
                            psdTextFrame2.TextBox.Y,
                            psdTextFrame2.Raw.TextBox.Width * (float)transform.ScaleX,
                            psdTextFrame2.Raw.TextBox.Height * (float)transform.ScaleY);

                        // For vertical text the box is moved left by its scaled width, so it
                        // extends to the left of the anchor.
                        if (psdTextFrame2.IsVertical)
                        {
                            float width = psdTextFrame2.Raw.TextBox.Width * (float)transform.ScaleX;
                            textBox.X -= width;
                        }
                        else // Unfortunately PhotoShop counts box differently when text is rotated. (It rotates box side by side)
                        if (_configuration.PsdTextBoxWorkaroundEnabled && transform.Angle.EqualsOfFloatNumbers(0))
                        {
                            var rectangle = new RectangleF(psdTextFrame2.X, psdTextFrame2.Y, psdTextFrame2.Width, psdTextFrame2.Height);
                            textBox = RectangleF.Union(textBox, rectangle);
                        }

                        // The box is converted to points using DpiX for both axes, then rotated
                        // about its own location by the matrix angle. The item keeps the rectangle
                        // and the angle of that result.
                        var boundedRect = new RotatedRectangleF(Model.Math.Utils.ConvertPixelsToPoints(frame.DpiX, textBox), 0);

                        boundedRect.RotateAt((float)transform.Angle, boundedRect.Location);
                        item = new BoundedTextItem
                        {
                            TextRectangle = boundedRect.ToRectangleF(),
                            Transform = { Angle = boundedRect.Angle },
                            IsVertical = psdTextFrame2.IsVertical
                        };
                    }
                }

                // Underline is set here and again below with the same value.
                item.Underline = psdTextFrame2.Underline;
                item.Alignment = alignment;
                item.Tracking = (float)System.Math.Round(psdTextFrame2.Tracking, 1);
                item.Leading = (float)System.Math.Round(psdTextFrame2.Leading, 1);
                item.VerticalScale = psdTextFrame2.VerticalScale;
                // A non-uniform matrix becomes a relative horizontal stretch. Example: scaleX 2
                // and scaleY 1 turn a HorizontalScale of 1 into 2, with PreviewScale 1.
                item.HorizontalScale = psdTextFrame2.HorizontalScale * (float)transform.ScaleX / (float)transform.ScaleY;
                item.PreviewScale = (float)transform.ScaleY;
                item.Color = _gmColorConverter.FromGmColor(psdTextFrame2.Color);
                item.Opacity = psdTextFrame2.Opacity;

                // The size is read from the raw frame and rounded to two decimals, while tracking
                // and leading are rounded to one.
                item.Font.Size = (float)System.Math.Round(psdTextFrame2.Raw.FontSize, 2);

                // The PostScript name is passed through the font service before the rich text is
                // built, so spans and the default font use the same naming.
                item.Font.PostScriptName = _fontService.FixFontPsName(psdTextFrame2.FontName);

                // The log reads the outer psdTextFrame, which is the same frame the converter
                // receives through the private CreateItem.
                _logger.InfoExt($"Resolved font in TextFrame '{psdTextFrame.Name}' textFrame.FontName => '{psdTextFrame.FontName}' psName => '{item.Font.PostScriptName}'");

                item.Font.AllCaps = psdTextFrame2.Caps == FontCaps.AllCaps;
                item.Underline = psdTextFrame2.Underline;

                // Stroke width is divided by PreviewScale, and the shadow angle is compensated by
                // the text rotation; both helpers return null when the effect is absent.
                item.Stroke = GetStrokeSettings(psdTextFrame2, item.PreviewScale);
                item.Shadow = GetShadowSettings(psdTextFrame2, (float)transform.Angle);

                // The last character's style becomes the item default before the rich text is
                // built, so spans matching that style need no overrides.
                if (_configuration.GetDefaultRichTextStyleFromLastChar)
                {
                    RichTextBuilder.ApplyLastSpanStyle(psdTextFrame2, item, _gmColorConverter);
                }

                // The helper returns the markup and the colour palette it used, stored as Text and
                // ColorPalette.
                var richTextData = RichTextBuilder.GetRichTextAndColorPalette(_fontService, _gmColorConverter, psdTextFrame2, item, _configuration.LegacyTextEngineEnabled);
                item.Text = richTextData.Item1;
                item.ColorPalette = richTextData.Item2;

                // Substitution runs after the text and font name are set, so substituted names
                // reach the item. Fonts that stay unresolved are added to the context for the
                // final missing-font check.
                SubstituteFonts(item, psdCtx);

                var frameConfig = _frameConfigHandler.GetConfig(psdTextFrame2);
                ParserHelper.ApplyRichTextModeFromPsd(item, frameConfig, psdTextFrame2);

                // Curved text remembers its font size at parse time and has underline removed from
                // its markup.
                var curvedTextItem = item as CurvedTextItem;
                if (curvedTextItem != null)
                {
                    curvedTextItem.OriginalFontSize = curvedTextItem.Font.Size;
                    item.Text = RichTextBuilder.RemoveUnderline(item.Text);
                }

                // Bounded text stores its scales as originals after HorizontalScale has absorbed
                // the matrix stretch, and gets paragraph spacing and indents rounded to one
                // decimal.
                var boundedTextItem = item as BoundedTextItem;
                if (boundedTextItem != null)
                {
                    boundedTextItem.OriginalVerticalScale = boundedTextItem.VerticalScale;
                    boundedTextItem.OriginalHorizontalScale = boundedTextItem.HorizontalScale;

                    boundedTextItem.ParagraphSettings = new ParagraphSettings
                    {
                        FirstLineIndent = (float)System.Math.Round(psdTextFrame2.Paragraph.FirstLineIndent, 1),
                        SpaceAfter = (float)System.Math.Round(psdTextFrame2.Paragraph.SpaceAfterParagraph, 1),
                        SpaceBefore = (float)System.Math.Round(psdTextFrame2.Paragraph.SpaceBeforeParagraph, 1),
                        LeftIndent = (float)System.Math.Round(psdTextFrame2.Paragraph.LeftIndent, 1),
                        RightIndent = (float)System.Math.Round(psdTextFrame2.Paragraph.RightIndent, 1)
                    };
                }

                // FixPlainRotation has to measure the text. If the font is missing, the baseline
                // stays unadjusted and parsing continues; any other failure propagates.
                try
                {
                    FixPlainRotation(item);
                }
                catch (Exception exc)
                {
                    if (!(exc is FontMissingException || exc is MissingFontException))
                    {
                        throw;
                    }
                }

                // OpenType features are copied from the first formatted span only. Small caps are
                // added as a feature when the frame's caps mode asks for it and the feature is not
                // already present.
                if (psdTextFrame2.FormattedText.Count > 0)
                {
                    foreach (Dalrivex.GraphicsMill.AdvancedDrawing.OpenTypeFeature nativeOtFeature in psdTextFrame2.FormattedText[0].OpenTypeFeatures)
                    {
                        item.Font.SetTypeOpenFeature(nativeOtFeature.ToModel());
                    }

                    if (psdTextFrame2.Caps == FontCaps.SmallCaps && !item.Font.OpenTypeFeatures.Contains(new Model.Items.OpenTypeFeature(OpenTypeFeatureTag.Small_Caps)))
                    {
                        item.Font.SetTypeOpenFeature(new Model.Items.OpenTypeFeature(OpenTypeFeatureTag.Small_Caps));
                    }
                }

                return item;
            };

            // Mask handling is enabled, and the cast yields null when the converter returned null
            // or a non-text item.
            BaseItem baseItem = CreateItem(psdTextFrame, converter, ignoreMask: false);

            return baseItem as BaseTextItem;
        }

        /// <summary>
        /// The central dispatcher. The order is: group kinds (multi-value, path-bounded text,
        /// placeholder, plain group), then text, then a single-frame placeholder, then a background
        /// image, then the generic vector/raster path. The result is then post-processed:
        /// permissions, colour profile, placeholder cover mode, text specialisation, name, config
        /// and violation settings.
        /// </summary>
        internal BaseItem CreateItem(Frame frame, PsdParserContext psdCtx, IPsdFrameConfig frameConfig = null, bool skipGroupPrefix = false, bool rawCurved = false, Frame parentLimiterFrame = null)
        {
            // Callers may pass their own config. CreatePlaceholderItem passes one with Placeholder
            // cleared so the nested call does not route back into placeholder creation, and passes
            // an empty FrameConfig to probe what a smart object turns into.
            frameConfig = frameConfig ?? _frameConfigHandler.GetConfig(frame);
            Item item;
            PlaceholderType? placeholderType = ParserHelper.GetPlaceholderType(frameConfig);
            string bgImageSrc = null;
            if (frameConfig.BackgroundImage != null)
            {
                bgImageSrc = frameConfig.BackgroundImage;
            }
            var psdFrame = frame as PsdFrame;
            var psdSpotChannelFrame = frame as PsdSpotChannel;
            var psdGroupFrame = frame as PsdGroupFrame;

            // A group frame is also a PsdFrame, so this rejects only frames that are neither PSD
            // layers nor spot channels.
            if (psdSpotChannelFrame == null && psdFrame == null)
            {
                _logger.ErrorExt("frame type must be PsdFrame or PsdSpotChannel");
                return null;
            }

            if (psdGroupFrame != null)
            {
                if (frameConfig.MultiValueItem == true)
                {
                    item = CreateMultiValueItem(psdGroupFrame, psdCtx);
                }
                else if (frameConfig.PathBoundedText == true)
                {
                    item = CreatePathBoundedTextItem(psdGroupFrame, psdCtx);
                }
                else if (frameConfig.Placeholder == true)
                {
                    item = CreatePlaceholderItem(psdGroupFrame, psdCtx);
                }
                else
                {
                    item = CreateGroupItem(psdGroupFrame, psdCtx, skipGroupPrefix, rawCurved, parentLimiterFrame);
                }
            }
            else
            if (psdFrame != null && psdFrame.Type == FrameType.Text)
            {
                item = CreateTextItem((PsdTextFrame)psdFrame, psdCtx, rawCurved);
            }
            else
            if (placeholderType.HasValue)
            {
                // For a barcode the placeholder is created as Empty, so the frame's pixels are not
                // used as content. ParserHelper then fills it with barcode content.
                bool isBarcode = frameConfig.BarcodePlaceholderType.HasValue;
                item = CreatePlaceholderItem(frame, psdCtx,
                    isBarcode ? PlaceholderType.Empty : placeholderType.Value,
                    ParserHelper.CheckForceVectorContentInSmartFrame(_configuration, frameConfig));

                var plaseholder = (PlaceholderItem)item;
                plaseholder.BarcodeFormat = frameConfig.BarcodePlaceholderType;

                if (plaseholder != null && isBarcode)
                {
                    ParserHelper.FillBarcodePlaceholder(plaseholder, _itemHandlerFactory, _imageLoader);
                }
            }
            else
            if (bgImageSrc != null)
            {
                // A missing background image fails this frame with FileNotFoundException before
                // any item is built.
                if (!_templateStorage.IsExists(TemplateImageType.Source, bgImageSrc))
                {
                    throw new FileNotFoundException($"Image file {bgImageSrc} not found.", bgImageSrc);
                }
                item = CreateBgItem(frame, psdCtx, bgImageSrc);
            }
            else
            {
                item = CreateItem_VO(frame, psdCtx, ParserHelper.CheckForceVectorContentInSmartFrame(_configuration, frameConfig));
            }

            // Builders return null for frames they cannot convert, such as zero-size layers; such
            // frames are skipped without error.
            if (item == null)
            {
                return null;
            }

            ParserHelper.ApplyManipulationPermissions(item, frameConfig);

            // Images are excluded from this step. Text and plain shapes take the frame's profile
            // when it differs from the default for its colour space.
            if (item is ShapeItem && !(item is ImageItem)) UpdateItemColorProfile(item, frame.ColorProfile);

            if (item is PlaceholderItem)
            {
                var placeholderItem = (PlaceholderItem)item;
                if (!placeholderItem.IsEmptyContent)
                {
                    placeholderItem.Content.Name = placeholderItem.Content.Name;
                }
                // Cover mode is decided from the global configuration together with the frame
                // config, after the builder has produced the placeholder.
                placeholderItem.IsCoverMode = ParserHelper.GetIsCoverMode(_configuration, frameConfig);
            }

            if (item is BaseTextItem)
            {
                // In-string placeholders are parsed before the item may be replaced, so the
                // replacement item inherits the parsed text.
                ParserHelper.ParseInStringPlaceholders((BaseTextItem)item);

                if (item is BoundedTextItem)
                {
                    if (frameConfig.TextColumnCount.HasValue && frameConfig.TextColumnCount > 0)
                    {
                        // A positive column count replaces the bounded item with a path-bounded
                        // one made of equal-width column rectangles.
                        item = CreatePathBoundedTextItem((BoundedTextItem)item, columnCount: frameConfig.TextColumnCount);
                    }
                }
                else 
                if (item is PlainTextItem)
                {
                    // Auto-scaled text needs measured bounds, so a handler for the plain item
                    // calculates its size first. If the font is missing, the plain item is kept
                    // unchanged.
                    if (frameConfig.AutoScaledText == true)
                    {
                        var textItemHandler = (PlainTextItemHandler)_itemHandlerFactory.CreateItemHandler(item, true);
                        try
                        {
                            textItemHandler.UpdateSize();

                            // The replacement is built from the measured source rectangle and has
                            // resize grips enabled on all three flags.
                            item = new AutoScaledTextItem((PlainTextItem)item, textItemHandler.SourceRectangle)
                            {
                                ManipulationPermissions = { ResizeGrips = new ResizeGripsPermissions(true, true, true) }
                            };
                        }
                        catch (Exception exc)
                        {
                            if (!(exc is FontMissingException || exc is MissingFontException))
                            {
                                throw;
                            }
                        }
                    }
                }
            }

            // Builders that already set a name keep it. Otherwise the name is derived from the
            // layer path, relative to the limiter frame when one is given.
            if (string.IsNullOrEmpty(item.Name))
            {
                item.Name = GetName(frame, skipGroupPrefix, _markersRegex, parentLimiterFrame);
            }

            // The config is applied after all the defaults above, so values from the layer
            // configuration override them; violation settings then use the surface's print areas
            // when there is a surface.
            frameConfig.ApplyTo(item);
            ParserHelper.ApplyViolationSettings(item, psdCtx.Surface?.PrintAreas, _itemHandlerFactory, frameConfig.ViolationSettings);

            return item;
        }

        /// <summary>
        /// Expands nested groups that are not marked as groups, depth first, keeping the order of
        /// Frames. Example: a group holding frame B and group C with Group=True yields [B, C],
        /// while a C without that setting is replaced by its own children.
        /// </summary>
        private List<PsdFrame> GetFlattenFramesCollection(PsdGroupFrame groupFrame)
        {
            List<PsdFrame> childFramesFlatList = new List<PsdFrame>();

            Action<IEnumerable<PsdFrame>> flattenFramesCollection = null;
            flattenFramesCollection = (nonFlattenCollection) =>
            {
                foreach (PsdFrame frame in nonFlattenCollection)
                {
                    var groupFramee = frame as PsdGroupFrame;
                    if (groupFramee != null)
                    {
                        IPsdFrameConfig psdGroupFrameConfig = _frameConfigHandler.GetConfig(frame);
                        // This tests Group == True directly instead of using GetIsGroup as the
                        // top-level loop does, so the configuration-dependent group default does
                        // not keep nested groups intact here.
                        if (psdGroupFrameConfig.Group != TemplateConfig.Group.True && !ParserHelper.GetIsPsdSpecificGroup(psdGroupFrameConfig))
                        {
                            flattenFramesCollection(groupFramee.Frames);
                            continue;
                        }
                    }
                    childFramesFlatList.Add(frame);
                }
            };

            flattenFramesCollection(groupFrame.Frames);

            return childFramesFlatList;
        }

        // when parsing, two cases are possible:
        // 1) <CONTAINER> groups
        // 2) top layer and <INDESIGN_GROUP> frames
        private string Parse(PsdFrame frame, PsdParserContext psdCtx, bool skipGroupPrefix = false, BaseItem item = null)
        {
            IPsdFrameConfig frameConfig = _frameConfigHandler.GetConfig(frame);
            Container container = ParserHelper.GetContainer(psdCtx.Surface, frameConfig);

            if (container != null && container == psdCtx.Surface.MainContainer)
            {
                if (frameConfig.Region == true)
                {
                    if (!container.Region.HasValue)
                    {
                        container.Region = ParseRegion(frame);
                    }

                    // found frame with <RG> marker and don't add it into container
                    return null;
                }
            }

            // A caller may supply a prebuilt item, in which case CreateItem is not called.
            if (item == null)
            {
                item = CreateItem(frame, psdCtx, skipGroupPrefix: skipGroupPrefix);
            }

            if (item != null)
            {
                // With no container resolved, the item is built but not placed anywhere.
                container?.Items.Add(item);
                CheckItemHigherThanChannelContainers(psdCtx.Surface, item);
            }

            return frameConfig.BackgroundImage;
        }

        /// <summary>
        /// Writes a warning when a channel container already holds items; it does not change any
        /// container or the order of items.
        /// </summary>
        private void CheckItemHigherThanChannelContainers(Model.Surface surface, BaseItem item)
        {
            if (IsChannelContainersHasElements(surface))
            {
                _logger.WarnExt($"Item '{item.Name}' is higher than the channel container. Channel containers must have highest order. Item moved below.");
            }
        }

        private bool IsChannelContainersHasElements(Model.Surface surface)
        {
            // Channel containers are the surface containers whose rendering type is not Normal.
            var channelContainers = surface.Containers.Where(c => c.RenderingType != RenderingType.Normal).ToArray();
            return channelContainers.Any() && channelContainers.SelectMany(c => c.Items).ToArray().Length > 0;
        }

        /// <summary>
        /// Builds a texture or spot colour container from a group and adds it to the surface.
        /// Nested region frames set its region, and every other nested frame becomes one item via
        /// CreateItem, so nested groups stay single items. Returns the texture name for texture
        /// containers and null for spot colour ones.
        /// </summary>
        private string ParseChannelContainer(PsdGroupFrame groupFrame, PsdParserContext psdCtx)
        {
            IPsdFrameConfig groupFrameConfig = _frameConfigHandler.GetConfig(groupFrame);

            // Container names must be unique across the surface; a second group with the same name
            // fails this group.
            var existedContainer = psdCtx.Surface.Containers.FirstOrDefault(c => c.Name == groupFrameConfig.ContainerName);
            if (existedContainer != null)
            {
                throw new TemplateParseException($"There can not be two containers with the same name (containers with name '{groupFrameConfig.ContainerName}')!");
            }

            // Exactly one of the texture path and the preview spot colour must be set. Both
            // missing or both present throws.
            if (groupFrameConfig.TextureFilePath == null && groupFrameConfig.PreviewSpotColor == null ||
                groupFrameConfig.TextureFilePath != null && groupFrameConfig.PreviewSpotColor != null)
            {
                throw new TemplateParseException($"Channel container must have TextureFilePath (TFP marker) or PreviewSpotColor(PSC marker), not both!");
            }

            Model.Color.Color outputColor = null;
            if (groupFrameConfig.ContainerOutputColor != null)
            {
                // The output colour is optional and applies to both container kinds.
                outputColor = ColorUtils.ParseWebColor(groupFrameConfig.ContainerOutputColor);
            }

            SurfaceContainer container = null;
            if (groupFrameConfig.TextureFilePath != null)
            {
                string path = groupFrameConfig.TextureFilePath;

                // The texture must exist in template storage before it is copied into the file
                // cache.
                if (!_templateStorage.IsExists(TemplateImageType.Source, path))
                {
                    throw new ImageNotFoundException(groupFrameConfig.ContainerName, path);
                }

                var imageStream = _templateStorage.GetStream(TemplateImageType.Source, path);

                // The cache format is taken from the extension without the dot, so "wood.png"
                // becomes "png".
                string format = System.IO.Path.GetExtension(path).Replace(".", "");
                string fileId = _fileCache.AddFile(
                    format,
                    imageStream,
                    isSource: true);

                container = new TextureContainer
                {
                    Name = groupFrameConfig.ContainerName,
                    PreviewTextureName = path,
                    PreviewTextureSource = new ImageItem.ImageSource
                    {
                        StorageId = fileId,
                        Type = ImageItem.ImageSource.SourceType.StorageId
                    },
                    OutputColor = outputColor
                };
            }

            if (groupFrameConfig.PreviewSpotColor != null)
            {
                container = new SpotColorContainer
                {
                    Name = groupFrameConfig.ContainerName,
                    PreviewColor = _gmColorConverter.FromGmRgbColor(ColorUtils.ParseWebColorGm(groupFrameConfig.PreviewSpotColor).Convert(PixelFormat.Format32bppRgb) as RgbColor),
                    OutputColor = outputColor
                };
            }

            if (container == null)
            {
                return null;
            }

            // The container is added to the surface before its children are built, so the surface
            // already lists it while the nested items are being created.
            psdCtx.Surface.Containers.Add(container);

            container.TranslationKey = groupFrameConfig.TranslationKey;

            foreach (PsdFrame nestedFrame in groupFrame.Frames)
            {
                // As in Parse, the first region frame sets the region and later ones are skipped
                // without producing items.
                if (_frameConfigHandler.GetConfig(nestedFrame).Region == true)
                {
                    if (!container.Region.HasValue)
                    {
                        container.Region = ParseRegion(nestedFrame);
                    }

                    // found frame with <RG> marker and don't add it into container
                    continue;
                }

                BaseItem nestedItem = CreateItem(nestedFrame, psdCtx);
                container.Items.Add(nestedItem);
            }

            var textureContainer = container as TextureContainer;
            // PreviewTexture may be null, if there is no frame marked with UM="T" in group frame with marker CT="True" for texture container
            return textureContainer?.PreviewTextureName;
        }

        /// <summary>
        /// Create placeholder item from group frame.
        /// </summary>
        /// <param name="groupFrame">Psd group frame.</param>
        /// <param name="psdCtx">Psd parser context.</param>
        /// <returns>PlaceholderItem item.</returns>
        private PlaceholderItem CreatePlaceholderItem(PsdGroupFrame groupFrame, PsdParserContext psdCtx)
        {
            var groupFrameConfig = _frameConfigHandler.GetConfig(groupFrame);
            var groupFrames = groupFrame.Frames.ToArray();

            // Frames with a frame marker are decoration, not candidates for content or path. The
            // rest are reversed, so the search picks from the end of Frames first.
            var frames = groupFrames.Where(f => _frameConfigHandler.GetConfig(f).Frame != true).Reverse().ToList();

            // A smart object counts as the image when a trial build with an empty config yields an
            // ImageItem. That trial item is discarded, but building it may already add files to
            // the cache.
            var mainImageFrame = frames.FirstOrDefault(f => f.Type == FrameType.RasterImage ||
                f.Type == FrameType.SmartObject && CreateItem(f, psdCtx, new TemplateConfig.FrameConfig()) is ImageItem);

            IPsdFrameConfig imageConfig = null;
            ImageItem imageItem = null;
            float? angle = default(float?);

            if (mainImageFrame != null)
            {
                // Placeholder is cleared on the image's own config so the nested CreateItem builds
                // a plain image, with no group prefix in its name.
                imageConfig = _frameConfigHandler.GetConfig(mainImageFrame);
                imageConfig.Placeholder = false;
                imageItem = (ImageItem)CreateItem(mainImageFrame, psdCtx, imageConfig, true);
                if (mainImageFrame.Type == FrameType.SmartObject && mainImageFrame is PsdSmartFrame)
                {
                    // Only a smart-object image fixes the reference angle; a raster image leaves
                    // it unset.
                    angle = (float)imageItem.Transform.Angle;
                }
            }
            // An ImageItem is also a ShapeItem, so a smart object that turned into an image can
            // also be chosen as the shape frame.
            var mainShapeFrame = frames.FirstOrDefault(f => f.Type == FrameType.Shape ||
                f.Type == FrameType.SmartObject && CreateItem(f, psdCtx, new TemplateConfig.FrameConfig()) is ShapeItem);

            IPsdFrameConfig shapeConfig = null;
            ShapeItem shapeItem = null;

            if (mainShapeFrame != null)
            {
                shapeConfig = _frameConfigHandler.GetConfig(mainShapeFrame);
                shapeConfig.Placeholder = false;
                shapeItem = (ShapeItem)CreateItem(mainShapeFrame, psdCtx, shapeConfig, true);
                if (mainShapeFrame.Type == FrameType.SmartObject)
                {
                    // All smart-object parts of one placeholder must share the rotation, within a
                    // tolerance of 0.1. A mismatch fails the whole group.
                    if (angle != null && !Model.Math.Utils.EqualsOfFloatNumbers(shapeItem.Transform.Angle, angle.Value, 0.1f))
                    {
                        throw new Exception("Placeholder content, placeholder path and placeholder frames should have the same angle!");
                    }

                    if (angle == null)
                    {
                        // Without an angle from the image, the shape's handler rectangle supplies
                        // it, and the image is rotated to match.
                        angle = (_itemHandlerFactory.CreateItemHandler(shapeItem) as ShapeItemHandler)?.Rectangle.Angle;
                        if (imageItem != null)
                        {
                            imageItem.Transform.Angle = angle.Value;
                        }
                    }
                }
            }

            var topFrames = new List<ContentItem>();
            var bottomFrames = new List<ContentItem>();

            if (imageItem == null && shapeItem == null)
            {
                _logger.WarnExt("Unexpected placeholder source. Both image and shape cannot be null.");
                return null;
            }

            // The shape, if present, defines the placeholder outline, otherwise the image does.
            // Frame-marked layers before it in Frames order become bottom frames and those after
            // it become top frames.
            var placeholderFrame = mainShapeFrame ?? mainImageFrame;

            bool inBottomFramesOrder = true;

            foreach (var frame in groupFrames)
            {
                if (frame.Equals(placeholderFrame))
                {
                    inBottomFramesOrder = false;
                    continue;
                }

                var frameConfig = _frameConfigHandler.GetConfig(frame);

                // Only frames with a frame marker and no explicit placeholder setting are
                // decorations; a frame that sets Placeholder either way is ignored here.
                if (frameConfig.Frame == true && frameConfig.Placeholder == null)
                {
                    if (frame.Type != FrameType.RasterImage && frame.Type != FrameType.SmartObject)
                    {
                        _logger.WarnExt("Unexpected frame type. Frame with a <FR> marker must be raster or smart object.");
                        continue;
                    }

                    var contentItem = (ContentItem)CreateItem(frame, psdCtx, skipGroupPrefix: true);
                    if (contentItem == null)
                    {
                        continue;
                    }

                    // A smart-object decoration must match the reference angle or provide it. A
                    // raster decoration is simply rotated to the reference angle.
                    if (frame.Type == FrameType.SmartObject)
                    {
                        if (angle != null && !Model.Math.Utils.EqualsOfFloatNumbers(contentItem.Transform.Angle, angle.Value, 0.1f))
                        {
                            throw new Exception("Placeholder content, placeholder path and placeholder frames should have the same angle!");
                        }

                        if (angle == null)
                        {
                            angle = ((_itemHandlerFactory.CreateItemHandler(contentItem)) as ContentItemHandler)?.Rectangle.Angle;
                            if (imageItem != null)
                            {
                                imageItem.Transform.Angle = angle.Value;
                            }
                        }
                    }
                    else
                    if (angle != null)
                    {
                        contentItem.Transform.Angle = angle.Value;
                    }

                    // Theme bindings are copied from a fresh config lookup into the content item.
                    _frameConfigHandler.GetConfig(frame).ThemeBinding.CopyTo(contentItem.ThemeBinding);

                    if (inBottomFramesOrder)
                    {
                        bottomFrames.Add(contentItem);
                    }
                    else
                    {
                        topFrames.Add(contentItem);
                    }
                }
            }

            // For a rotated vector shape the rotation is moved from the path into the Transform.
            // The path is rotated back around its centre, then the centre drift caused by applying
            // the angle is rotated into item space and subtracted, so the outline stays where it
            // was drawn.
            if (shapeItem != null && mainShapeFrame.Type != FrameType.SmartObject)
            {
                if (angle != null && !Model.Math.Utils.EqualsOfFloatNumbers(angle.Value, 0))
                {
                    Model.Math.PointF shapeItemCenter = (_itemHandlerFactory.CreateItemHandler(shapeItem) as ShapeItemHandler).Rectangle.Center;
                    shapeItem.SourcePath.RotateAt(-angle.Value, shapeItemCenter);
                    shapeItem.Transform.Angle = angle.Value;
                    Model.Math.PointF newShapeItemCenter = (_itemHandlerFactory.CreateItemHandler(shapeItem) as ShapeItemHandler).Rectangle.Center;

                    var delta = new Model.Math.PointF(newShapeItemCenter.X - shapeItemCenter.X, newShapeItemCenter.Y - shapeItemCenter.Y);
                    delta.Rotate(-angle.Value);
                    shapeItem.Transform.Translate(-delta.X, -delta.Y);
                }
            }

            // Geometry, transform and border come from the shape when there is one, otherwise from
            // the image.
            var item = shapeItem ?? imageItem;

            var placeholderItem = new PlaceholderItem { Name = imageItem != null ? imageItem.Name : shapeItem.Name };
            // Empty placeholders get no content, Stub marks existing image content as a stub, and
            // only Normal keeps the border width.
            placeholderItem.Content = groupFrameConfig.PlaceholderType == PlaceholderType.Empty ? null : imageItem;

            placeholderItem.IsStubContent = groupFrameConfig.PlaceholderType == PlaceholderType.Stub && imageItem != null;

            placeholderItem.SourcePath = (Path)item.SourcePath.Clone();
            placeholderItem.SourceRectangle = item.SourceRectangle;
            placeholderItem.Transform = item.Transform.Clone();
            placeholderItem.BorderWidth = groupFrameConfig.PlaceholderType == PlaceholderType.Normal ? item.BorderWidth : 0;
            placeholderItem.BorderColor = item.BorderColor;
            placeholderItem.TopFrames = topFrames;
            placeholderItem.BottomFrames = bottomFrames;

            // The overlay is read from the group frame, not from its children.
            placeholderItem.ContentOverlayEffect = ReadOverlayEffect(groupFrame);

            // The image, shape and group configs are merged in that order; either of the first two
            // is null when that part is missing.
            IPsdFrameConfig merged = _mergeUtil.Merge(new[] { (TemplateConfig.FrameConfig)imageConfig, (TemplateConfig.FrameConfig)shapeConfig, (TemplateConfig.FrameConfig)groupFrameConfig });

            merged.ApplyTo(placeholderItem);
            ParserHelper.ApplyViolationSettings(placeholderItem, psdCtx.Surface?.PrintAreas, _itemHandlerFactory, merged.ViolationSettings);

            return placeholderItem;
        }

        /// <summary>
        /// Create PathBoundedTextItem item from psd group frame.
        /// </summary>
        /// <param name="groupFrame">Psd group frame.</param>
        /// <param name="psdCtx">Psd parser context.</param>
        /// <returns>PathBoundedTextItem item.</returns>
        private PathBoundedTextItem CreatePathBoundedTextItem(PsdGroupFrame groupFrame, PsdParserContext psdCtx)
        {
            // The text frame is the last entry of Frames, taken through the reverse. A non-text
            // last entry cancels the item with a warning.
            var textFrame = groupFrame.Frames.Reverse().FirstOrDefault() as PsdTextFrame;
            if (textFrame == null)
            {
                _logger.WarnExt("Unexpected frame type. The first frame within a <PBT> group must be a text.");
                return null;
            }

            var config = _frameConfigHandler.GetConfig(textFrame);
            // The text is built as a normal item, then replaced by a path-bounded one using the
            // group's shapes.
            var boundedText = CreateItem(textFrame, psdCtx, skipGroupPrefix: true) as BoundedTextItem;
            if (boundedText == null)
            {
                _logger.WarnExt("Unexpected text type. The first text frame within a <PBT> group must be a bounded text.");
                return null;
            }

            Func<PsdShapeFrame, Path> createPath = (PsdShapeFrame shapeFrame) =>
            {
                Path path = shapeFrame.VectorMask.ToModel();

                // since 8.0 vector points will be stored in pixels
                path.Scale(72f / shapeFrame.DpiX, 72f / shapeFrame.DpiY);

                return path;
            };

            // Every shape with a vector mask becomes a bounding path in points, in reversed Frames
            // order. If none has a mask, the overload falls back to one column over the text
            // rectangle.
            var paths = groupFrame.Frames.OfType<PsdShapeFrame>().Reverse().Where(f => f.VectorMask != null).Select(f => createPath(f)).ToList();
            var item = CreatePathBoundedTextItem(boundedText, paths);

            // The text frame's config, not the group's, is applied to the result.
            config.ApplyTo(item);
            ParserHelper.ApplyViolationSettings(item, psdCtx.Surface?.PrintAreas, _itemHandlerFactory, config.ViolationSettings);

            SubstituteFonts(item, psdCtx);

            return item;
        }

        /// <summary>
        /// Fills MultiValueItem Values collection.
        /// </summary>
        /// <param name="multiValueItem">MultiValue item that will gets an item collection.</param>
        /// <param name="values">Items collection.</param>
        /// <param name="keepTemplateTransformation">Use this transformation for every item.</param>
        private void FillMultiValueItem(BaseItem multiValueItem, IEnumerable<BaseItem> values, bool keepTemplateTransformation)
        {
            // An image default gets one value per image item, holding its name, source and handler
            // rectangle; the keep-transform flag is stored with them.
            var mvi = multiValueItem as ImageItem;
            if (mvi != null)
            {
                mvi.MviKeepTemplateTransform = keepTemplateTransformation;
                mvi.Values = values.OfType<ImageItem>().Select(i => new ImageItem.ImageItemValue
                {
                    Name = i.Name,
                    Value = i.Source,
                    TransformedRectangle = ((_itemHandlerFactory.CreateItemHandler(i)) as ImageItemHandler)?.Rectangle,
                }).ToArray();
            }

            // A text default gets name and text pairs from every text item. Other item types and
            // null entries are skipped by OfType.
            var mvt = multiValueItem as BaseTextItem;
            if (mvt != null)
            {
                mvt.Values = values.OfType<BaseTextItem>().Select(t => new BaseTextItem.BaseTextValue
                {
                    Name = t.Name,
                    Text = t.Text
                }).ToArray();
            }
        }

        /// <summary>
        /// Create multiValue item from psd group frame.
        /// </summary>
        /// <param name="groupFrame">Psd group frame.</param>
        /// <param name="psdCtx">Psd parser context.</param>
        /// <returns>MultiValue item.</returns>
        private Item CreateMultiValueItem(PsdGroupFrame groupFrame, PsdParserContext psdCtx)
        {
            // Nested groups are left out; only direct layer children can be values.
            var frames = groupFrame.Frames.Where(f => !(f is PsdGroupFrame)).ToArray();
            if (!frames.Any())
            {
                return null;
            }

            var supportedTypes = new[] { typeof(BaseTextItem), typeof(ImageItem) };

            var config = _frameConfigHandler.GetConfig(groupFrame);
            // The configured default index is clamped into range. With three frames, 5 becomes 2
            // and -1 becomes 0.
            config.MviFirstItemIndex = System.Math.Max(0, config.MviFirstItemIndex);
            config.MviFirstItemIndex = System.Math.Min(config.MviFirstItemIndex, frames.Length - 1);

            // Items are built in reverse order of Frames, and the clamped index selects from that
            // reversed list.
            var items = frames.Reverse().Select(f => CreateItem(f, psdCtx, skipGroupPrefix: true)).ToArray();

            var multiValueItem = items[config.MviFirstItemIndex];

            // If the chosen item is null or neither text nor image, the first supported item
            // becomes the default and its index is written back to the config.
            if (multiValueItem == null || supportedTypes.All(t => !t.IsInstanceOfType(multiValueItem)))
            {
                _logger.WarnExt($"MVI: Default item for {groupFrame.Name} has incorrect type");
                for (int i = 0; i < items.Length; i++)
                {
                    var valueItem = items[i];
                    if (supportedTypes.Any(t => t.IsInstanceOfType(valueItem)))
                    {
                        multiValueItem = valueItem;
                        config.MviFirstItemIndex = i;
                        break;
                    }
                }
            }

            if (multiValueItem == null)
            {
                _logger.WarnExt($"MVI: Default item for {groupFrame.Name} not found");
                return null;
            }

            // The default item is also one of the values, so it appears in its own Values list.
            FillMultiValueItem(multiValueItem, items, config.MultiValueItemKeepTransformation ?? false);

            // The config applied is that of the last frame in Frames, which is items[0] after the
            // reverse, whichever item became the default.
            PsdFrame lastFrame = frames.Last();
            var itemConfig = _frameConfigHandler.GetConfig(lastFrame);
            itemConfig.ApplyTo(multiValueItem);
            ParserHelper.ApplyViolationSettings((Item)multiValueItem, psdCtx.Surface?.PrintAreas, _itemHandlerFactory, itemConfig.ViolationSettings);

            return (Item)multiValueItem;
        }

        /// <summary>
        /// Create placeholder item from one psd frame.
        /// </summary>
        /// <param name="frame">Psd frame.</param>
        /// <param name="psdCtx">Psd parser context.</param>
        /// <param name="placeholderType">Type of a psd placeholder.</param>
        /// <returns>PlaceholderItem item.</returns>
        private PlaceholderItem CreatePlaceholderItem(Frame frame, PsdParserContext psdCtx, PlaceholderType placeholderType, bool forceVectorContent = true)
        {
            // Turns a single frame into a placeholder. Smart objects and vector shapes are
            // converted first and their geometry becomes the outline. An empty raster frame uses
            // its layer rectangle, and any frame vector mask is re-applied in the placeholder's
            // own space.
            ShapeItem shape = null;

            // get path from frame
            var path = GetPathFromFrame(frame);

            var psdFrame = frame as PsdFrame;

            // create rectangle item that used as temporary mask item
            // if there is not path from psd and frame type is shape then use shape in itself
            var tempShape = psdFrame != null && psdFrame.Type == FrameType.RasterImage ?
                Path.CreateRectanglePath(ParseRegion(psdFrame)) :
                path;

            PlaceholderItem placeholderItem = null;

            if (psdFrame != null && psdFrame.Type == FrameType.SmartObject)
            {
                // Empty placeholders tolerate unreadable smart content. A frame with a mask forces
                // an image result, so the mask applies to image content rather than to an inner
                // shape.
                shape = CreateItemFromSmartFrame(frame as PsdSmartFrame, psdCtx, placeholderType == PlaceholderType.Empty, (path != null), forceVectorContent);
            }
            else
            if (placeholderType != PlaceholderType.Empty || psdFrame != null && psdFrame.Type == FrameType.Shape)
            {
                // Non-empty placeholders and vector shapes are built with vector content forced.
                shape = CreateItem_VO(frame, psdCtx, true) as ShapeItem;
            }
            else
            {
                placeholderItem = new PlaceholderItem(null, tempShape);
            }

            // The built item's own mask is dropped; the frame mask is applied to the placeholder
            // at the end.
            if (shape?.Mask != null)
            {
                shape.Mask = null;
            }

            var image = shape as ImageItem;

            // For image content the placeholder covers the image's source rectangle and takes its
            // transform. Content is kept only when the type is not Empty and the image has a
            // storage id.
            if (image != null)
            {
                var sourceVectorMask = Path.CreateRectanglePath(image.SourceRectangle);

                placeholderItem = new PlaceholderItem(null, sourceVectorMask.GetBounds())
                {
                    Content = (placeholderType == PlaceholderType.Empty || image.Source.StorageId == null) ? null : image,
                    IsStubContent = placeholderType == PlaceholderType.Stub && image.Source.StorageId != null,
                    SourcePath = sourceVectorMask,
                    Transform = image.Transform
                };
            }
            else if (shape != null)
            {
                // For a shape, scale and offset are baked into the path while the angle is held
                // aside. The transform is then reset, and only the angle is restored on the
                // placeholder.
                var shapeAngle = shape.Transform.Angle;
                shape.Transform.Angle = 0;

                // apply transform on path
                shape.SourcePath.Transform(shape.Transform, new Model.Math.PointF(0, 0));
                shape.Transform = new Transform();

                placeholderItem = new PlaceholderItem(null, (shape.SourcePath.GetBounds()))
                {
                    SourcePath = shape.SourcePath,
                    Transform = { Angle = (float)shapeAngle },
                    BorderWidth = shape.BorderWidth,
                    BorderColor = shape.BorderColor
                };
            }

            if (path != null)
            {
                // The mask path is moved into the placeholder's unrotated space by applying the
                // inverse transform around the rectangle centre.
                path.Transform(placeholderItem.Transform.GetInverted(), placeholderItem.SourceRectangle.GetCenter());

                placeholderItem.Mask = new ItemMask { VectorMask = path };
            }

            placeholderItem.ContentOverlayEffect = ReadOverlayEffect(frame);

            return placeholderItem;
        }

        /// <summary>
        /// Converts a smart object into an image, or into a shape when a one-layer embedded PSD
        /// holds a vector shape. Affine placement is decomposed into rectangle and angle; warp,
        /// flip and perspective placements fall back to a rasterized image of the layer. Content is
        /// stored as the original data when vector content is supported and allowed, and otherwise
        /// rendered to an LZW TIFF.
        /// </summary>
        private ShapeItem CreateItemFromSmartFrame(PsdSmartFrame psdSmartFrame, PsdParserContext psdCtx, bool emptyContentAllowed = false, bool forceGetImageItem = false, bool forceVectorContent = true)
        {
            Func<Frame, Item> converter = (frame) =>
            {
                var psdSmartFrame2 = frame as PsdSmartFrame;
                if (psdSmartFrame2 == null)
                {
                    return null;
                }

                // Zero-size smart objects produce no item.
                if (psdSmartFrame2.Width == 0 || psdSmartFrame2.Height == 0)
                {
                    return null;
                }

                if (HasWarpTransform(psdSmartFrame2))
                {
                    _logger.TraceExt($"Unable to extract transform from frame {psdSmartFrame2.Name}. Warp transform is not supported.");
                    return CreateImageItem(psdSmartFrame2, psdCtx);
                }

                var matrix = psdSmartFrame2.ProjectiveTransform.ToGdiPlusMatrix();
                var transform = GetTransformFromPsdMatrix(matrix);
                // A negative scale left by GetTransformFromPsdMatrix means a mirrored placement,
                // which an angle and positive scales cannot represent.
                if (transform.ScaleX < 0 || transform.ScaleY < 0)
                {
                    _logger.TraceExt($"Unable to extract transform from frame {psdSmartFrame2.Name}. Flip transform is not supported.");
                    return CreateImageItem(psdSmartFrame2, psdCtx);
                }

                RectangleF sourceRectangle = new RectangleF(new PointF(), psdSmartFrame2.OriginalSize);
                RectangleF bounds;

                // The exact pixel bounds of the transformed original rectangle are measured with a
                // drawing path.
                using (var path = new Dalrivex.GraphicsMill.AdvancedDrawing.Path())
                {
                    path.DrawRectangle(sourceRectangle);
                    path.ApplyTransform(matrix);

                    bounds = path.GetBounds();
                }

                var rotatedRectangle = new RotatedRectangleF(sourceRectangle, 0);
                rotatedRectangle.Transform(transform);

                RectangleF actualBounds = rotatedRectangle.Bounds;
                // The rectangle rebuilt from scale and angle is moved onto the measured bounds.
                // Example: measured bounds at (10, 20) and rebuilt bounds at (0, 0) give a shift
                // of (10, 20); the two are then compared within one pixel.
                rotatedRectangle.Translate(bounds.X - actualBounds.X, bounds.Y - actualBounds.Y);

                // A difference beyond that tolerance means the matrix is not a plain
                // rotate-and-scale, so the layer is rasterized instead.
                if (!Model.Math.Utils.EqualsOfRectangleF(bounds, rotatedRectangle.Bounds, 1))
                {
                    _logger.TraceExt($"Unable to extract transform from frame {psdSmartFrame2.Name}. Perspective transform is not supported.");
                    return CreateImageItem(psdSmartFrame2, psdCtx);
                }

                // The final position comes from the frame's BoundingRect, not from the matrix
                // translation.
                actualBounds = rotatedRectangle.Bounds;
                rotatedRectangle.Translate(
                    psdSmartFrame2.BoundingRect.X - actualBounds.X,
                    psdSmartFrame2.BoundingRect.Y - actualBounds.Y);

                string fileId = null;
                ShapeItem item = null;

                try
                {
                    var format = FileFormatConverter.ToModel(ImageReader.RecognizeFormat(psdSmartFrame2.GetData()));
                    var converter1 = new ExternalConverter(_configuration);
                    // The original file is kept only when the format supports vector content and
                    // the caller allows it; the file is cached as a source.
                    if (ImageItemHandler.VectorContentSupported(_configuration, format, converter1) && forceVectorContent)
                    {
                        item = new ImageItem
                        {
                            Opacity = psdSmartFrame2.Opacity
                        };

                        fileId = _fileCache.AddFile(
                            ImageUtils.GetImageExtension(format),
                            psdSmartFrame2.GetData(),
                            isSource: true);
                    }
                    else
                    {
                        // Rendering uses the higher of the document and frame DPI; a 150 DPI
                        // document with a 300 DPI smart object renders at 300.
                        var resolution = System.Math.Max(psdCtx.PsdReader.DpiX, psdSmartFrame2.DpiX);
                        var frameFormat = FileFormatConverter.ToModel(ImageReader.RecognizeFormat(psdSmartFrame2.GetData()));

                        if (frameFormat == FileFormat.Psd)
                        {
                            using (var imageReader = new PsdReader(psdSmartFrame2.GetData()))
                            {
                                // A multi-layer embedded PSD is not unpacked; the outer layer's
                                // pixels are used.
                                if (imageReader.Frames.Count > 1)
                                {
                                    item = CreateImageItem(psdSmartFrame2, psdCtx);
                                }
                                else
                                {
                                    var innerShapeFrame = imageReader.Frames[0] as PsdShapeFrame;
                                    if (innerShapeFrame != null && !forceGetImageItem)
                                    {
                                        // The inner shape's geometry is replaced later by
                                        // SetRectangle with the outer placement.
                                        item = CreateShapeItem(innerShapeFrame, psdCtx);
                                    }
                                    else
                                    {
                                        using (MemoryStream ms = new MemoryStream())
                                        {
                                            item = new ImageItem
                                            {
                                                Opacity = psdSmartFrame2.Opacity
                                            };

                                            // The embedded PSD is streamed into an LZW TIFF. The
                                            // writer is disposed when its using block ends, and
                                            // the stream is rewound before caching.
                                            var encoder = new TiffWriter(ms);
                                            encoder.Compression = CompressionType.Lzw;

                                            using (encoder)
                                            {
                                                Pipeline pipeline = new Pipeline();

                                                pipeline.Add(imageReader);
                                                pipeline.Add(encoder);

                                                pipeline.Run();
                                            }

                                            ms.Position = 0;
                                            fileId = _fileCache.AddFile("tiff", ms, isSource: true);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            using (var memoryStream = new MemoryStream())
                            {
                                item = new ImageItem
                                {
                                    Opacity = psdSmartFrame2.Opacity
                                };
                                // tiff support just raster images, so we render ews content as an image
                                Pipeline pipeline = new Pipeline();
                                // PDF content is rasterized at the chosen resolution; other
                                // formats get a pipeline from CcImageReader.
                                if (frameFormat == FileFormat.Pdf)
                                {
                                    pipeline.Add(new Dalrivex.GraphicsMill.Codecs.PdfReader(psdSmartFrame2.GetData(), resolution, resolution));
                                }
                                else
                                {
                                    var reader = new CcImageReader(psdSmartFrame2.GetData());
                                    pipeline = reader.GetPipeline();
                                }
                                pipeline.Add(new TiffWriter(memoryStream) { Compression = CompressionType.Lzw });

                                try
                                {
                                    pipeline.Run();
                                }
                                finally
                                {
                                    // All pipeline elements are disposed even when Run throws,
                                    // before the error reaches the catch below.
                                    pipeline.DisposeAllElements();
                                }

                                memoryStream.Position = 0;
                                fileId = _fileCache.AddFile("tiff", memoryStream, isSource: true);
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Empty-content callers get an item without a file, keeping any item created
                    // before the failure. Others fall back to the rasterized layer.
                    if (emptyContentAllowed)
                    {
                        _logger.ErrorExt(exc, $"Unable to extract source from frame {psdSmartFrame2.Name}. An empty ImageItem will be created.");
                        fileId = null;
                        item = item ?? new ImageItem { Opacity = psdSmartFrame2.Opacity };
                    }
                    else
                    {
                        _logger.ErrorExt(exc, $"Unable to extract source from frame {psdSmartFrame2.Name}. A resterized image will be used.");
                        return CreateImageItem(psdSmartFrame2, psdCtx);
                    }
                }

                if (item == null)
                {
                    return item;
                }

                // Centre and size are converted to points, each axis with its own DPI, and the
                // decomposed angle is attached.
                var rotatedRectangleF = new RotatedRectangleF(
                    psdSmartFrame2.DpiX.ConvertPixelsToPoints(rotatedRectangle.CenterX),
                    psdSmartFrame2.DpiY.ConvertPixelsToPoints(rotatedRectangle.CenterY),
                    psdSmartFrame2.DpiX.ConvertPixelsToPoints(rotatedRectangle.Width),
                    psdSmartFrame2.DpiY.ConvertPixelsToPoints(rotatedRectangle.Height),
                    (float)transform.Angle);

                // An image stores the rectangle as its source rectangle plus an angle. A shape
                // instead has its rectangle set through its handler.
                var imageItem = item as ImageItem;
                if (imageItem != null)
                {
                    imageItem.OverlayEffect = ReadOverlayEffect(frame);
                    RectangleF area = rotatedRectangleF.ToRectangleF();
                    imageItem.SourceRectangle = area;
                    imageItem.Transform.Angle = transform.Angle;
                }
                else
                {
                    SetRectangle(item, rotatedRectangleF);
                }

                if (fileId == null)
                {
                    return item;
                }

                if (imageItem == null)
                {
                    return item;
                }

                // The cached file is loaded into the image only when a file was stored.
                _imageLoader.SetItemImage(imageItem, fileId, 0, false, false, true, 72, 72);

                return item;
            };

            var shape = CreateItem(psdSmartFrame, converter, ignoreMask: false) as ShapeItem;

            return shape;
        }

        /// <summary>
        /// The rectangle is assigned through a freshly created handler for the shape.
        /// </summary>
        private void SetRectangle(ShapeItem shape, RotatedRectangleF value)
        {
            ((ShapeItemHandler)_itemHandlerFactory.CreateItemHandler(shape)).Rectangle = value;
        }

        /// <summary>
        /// Builds a vector shape from the layer's mask path, fill brush and pen, or a rasterized
        /// image when the config asks for it. Frames with no size, no mask or an empty mask yield
        /// null, and CreateItem_VO then falls back to an image.
        /// </summary>
        private ShapeItem CreateShapeItem(PsdShapeFrame psdShapeFrame, PsdParserContext psdCtx)
        {
            Func<Frame, Item> converter = frame =>
            {
                var psdShapeFrame2 = frame as PsdShapeFrame;
                if (psdShapeFrame2 == null)
                {
                    return null;
                }

                if (psdShapeFrame2.Width == 0 || psdShapeFrame2.Height == 0 || psdShapeFrame2.VectorMask == null || psdShapeFrame2.VectorMask.Points.Count == 0)
                {
                    return null;
                }

                var colorSpace = ColorSpaceConverter.ToModel(psdShapeFrame2.ColorSpace);

                var path = GetPathFromFrame(psdShapeFrame2);
                // A non-solid or missing brush becomes transparent, and a missing pen becomes
                // black with width 0, both in the frame's colour space.
                var fillColor = (psdShapeFrame2.Brush as Dalrivex.GraphicsMill.AdvancedDrawing.SolidBrush)?.Color?.GetCopy() ?? _colorManagement.GetTransparentColor(colorSpace);
                var borderColor = psdShapeFrame2.Pen?.Color?.GetCopy() ?? _colorManagement.GetBlackColor(colorSpace);
                var borderWidth = psdShapeFrame2.Pen?.Width ?? 0;

                var frameConfig = _frameConfigHandler.GetConfig(frame);

                if (frameConfig != null && frameConfig.RasterizeShape == true)
                {
                    // For a shadow image effect, fill and border are both forced to black before
                    // rasterizing.
                    if (frameConfig.ImageEffect == ImageEffect.Shadow)
                    {
                        borderColor = _colorManagement.GetBlackColor(colorSpace);
                        fillColor = _colorManagement.GetBlackColor(colorSpace);
                    }

                    // Rasterization uses the context's raster DPI and the frame's colour profile.
                    return ParserHelper.RasterizeShape(_fileCache, path, fillColor, borderColor, borderWidth, colorSpace, psdShapeFrame2.ColorProfile, psdCtx.RasterDpi, _colorManagement);
                }

                var item = new ShapeItem
                {
                    SourcePath = path,
                    Opacity = psdShapeFrame2.Opacity,
                    BorderColor = _gmColorConverter.FromGmColor(borderColor),
                    BorderWidth = borderWidth,
                    FillColor = _gmColorConverter.FromGmColor(fillColor),
                };

                return item;
            };

            // The mask is ignored because it is the shape's own outline, not a clip.
            var shapeItem = CreateItem(psdShapeFrame, converter, ignoreMask: true) as ShapeItem;
            return shapeItem;
        }

        /// <summary>
        /// Builds an image item from a layer or spot channel. A zero-size frame yields null unless
        /// its name contains "&lt;bg&gt;" in any case. In that case a document-sized blank bitmap
        /// is used, in an alpha-capable format matching the frame's colour model.
        /// </summary>
        private ImageItem CreateImageItem(Frame imageFrame, PsdParserContext psdCtx)
        {
            Func<Frame, Item> converter = frame =>
            {
                var psdImageFrame = frame as PsdFrame;
                var psdChannelFrame = frame as PsdSpotChannel;

                if (frame.Width == 0 || frame.Height == 0)
                {
                    string frameName = psdImageFrame != null ? psdImageFrame.Name : (psdChannelFrame != null ? psdChannelFrame.Name : null);
                    if (frameName == null || !frameName.ToLower().Contains("<bg>"))
                    {
                        return null;
                    }

                    // The background case spans the whole document from the origin, with both
                    // sizes converted to points.
                    var bounds = new RectangleF(
                        frame.DpiX.ConvertPixelsToPoints(0),
                        frame.DpiY.ConvertPixelsToPoints(0),
                        frame.DpiX.ConvertPixelsToPoints(psdCtx.PsdReader.Width),
                        frame.DpiY.ConvertPixelsToPoints(psdCtx.PsdReader.Height));

                    var item2 = new ImageItem
                    {
                        Opacity = psdImageFrame?.Opacity ?? 1.0f,
                        OverlayEffect = ReadOverlayEffect(frame),
                        SourceRectangle = bounds
                    };

                    PixelFormat pf = frame.PixelFormat;
                    Dalrivex.GraphicsMill.Color pfBackgroundColor = null;
                    // Each colour model gets its own pixel format and background colour. Other
                    // formats keep the frame's format with a null background colour.
                    if (pf.IsCmyk)
                    {
                        pf = PixelFormat.Format40bppAcmyk;
                        pfBackgroundColor = new CmykColor(255, 255, 255, 255, 0);
                    }
                    else if (pf.IsRgb)
                    {
                        pf = PixelFormat.Format32bppArgb;
                        pfBackgroundColor = RgbColor.Transparent;
                    }
                    else if (pf.IsGrayscale)
                    {
                        pf = PixelFormat.Format16bppAgrayscale;
                        pfBackgroundColor = new Grayscale16Color(255, 0);
                    }

                    // The blank bitmap carries the frame's DPI and is saved as LZW TIFF before
                    // loading, so the item receives a stored image.
                    using (var tempImage = new Dalrivex.GraphicsMill.Bitmap(psdCtx.PsdReader.Width, psdCtx.PsdReader.Height, pf, pfBackgroundColor))
                    {
                        using (var tempImageStream = new MemoryStream())
                        {
                            tempImage.DpiX = frame.DpiX;
                            tempImage.DpiY = frame.DpiY;
                            tempImage.Save(tempImageStream, new TiffSettings { Compression = CompressionType.Lzw });
                            tempImageStream.Position = 0;

                            _imageLoader.LoadImage(item2, tempImageStream, false, true, true, 0, null);
                        }
                    }

                    return item2;
                }

                // Spot channels have no position and are placed at the origin.
                var bounds1 = new RectangleF(
                    frame.DpiX.ConvertPixelsToPoints(psdImageFrame != null ? psdImageFrame.X : 0),
                    frame.DpiY.ConvertPixelsToPoints(psdImageFrame != null ? psdImageFrame.Y : 0),
                    frame.DpiX.ConvertPixelsToPoints(frame.Width),
                    frame.DpiY.ConvertPixelsToPoints(frame.Height));

                var item1 = new ImageItem
                {
                    Opacity = psdImageFrame?.Opacity ?? 1.0f,
                    OverlayEffect = ReadOverlayEffect(frame),
                    SourceRectangle = bounds1
                };

                // PSD layers are loaded with the PngPsd format and spot channels with Pdf.
                _imageLoader.LoadImage(item1, frame, psdImageFrame != null ? FileFormat.PngPsd : FileFormat.Pdf, false, false, 0, false);

                return item1;
            };

            var imageItem = CreateItem(imageFrame, converter) as ImageItem;

            return imageItem;
        }

        /// <summary>
        /// Places a background image from template storage so it covers the whole document, keeping
        /// its aspect ratio, and centres it.
        /// </summary>
        private ImageItem CreateBgItem(Frame bgFrame, PsdParserContext psdCtx, string bgImageSrc)
        {
            Func<Frame, Item> converter = frame =>
            {
                var psdImageFrame = frame as PsdFrame;

                var psdHeight = frame.DpiY.ConvertPixelsToPoints(psdCtx.PsdReader.Height);
                var psdWidth = frame.DpiX.ConvertPixelsToPoints(psdCtx.PsdReader.Width);
                using (var stream = _templateStorage.GetStream(TemplateImageType.Source, bgImageSrc))
                {
                    ImageUtils.GetImageSize(stream, out Size originalSize, out float dpiX, out float dpiY);
                    float originalCoeff = (float)originalSize.Width / originalSize.Height;

                    // The scale covers both axes. Example: a 600 by 400 document (ratio 1.5) and a
                    // 1000 by 1000 image (ratio 1): 1.5 is greater, so the factor is 600 / 1000 =
                    // 0.6, giving 600 by 600.
                    float imageResizeCoeff = ((psdWidth / psdHeight) > originalCoeff)
                        ? (psdWidth / (float)originalSize.Width)
                        : (psdHeight / (float)originalSize.Height);

                    float imageWidth = originalSize.Width * imageResizeCoeff;
                    float imageHeight = originalSize.Height * imageResizeCoeff;

                    // The size is centred on the document. In the example the rectangle starts at
                    // (0, -100) and overflows top and bottom by 100.
                    var itemBounds = (new RotatedRectangleF(
                        (float)psdWidth / 2,
                        (float)psdHeight / 2,
                        imageWidth,
                        imageHeight,
                        0).ToRectangleF());

                    // The stream was read for its size, so it is rewound before the image source
                    // is created from it.
                    stream.Seek(0, SeekOrigin.Begin);

                    var item = new ImageItem(
                        _imageLoader.CreateImageSource(stream, 0),
                        itemBounds.Location,
                        itemBounds.Width,
                        itemBounds.Height
                        )
                    {
                        Opacity = psdImageFrame?.Opacity ?? 1.0f,
                        OverlayEffect = ReadOverlayEffect(frame)
                    };

                    return item;
                }
            };

            var imageItem = CreateItem(bgFrame, converter) as ImageItem;

            return imageItem;
        }

        /// <summary>
        /// Arched text is used only when the config sets ArchedText to true; any other text on a
        /// path becomes curved text.
        /// </summary>
        private BaseTextItem CreateTextItemFromPath(PsdTextFrame textFrame, PsdParserContext psdCtx, bool rawCurved, Transform transform)
        {
            IPsdFrameConfig config = _frameConfigHandler.GetConfig(textFrame);
            if (config != null && config.ArchedText != null && config.ArchedText == true) return CreateArchedTextItem(textFrame, psdCtx, transform);
            else return CreateCurvedTextItem(textFrame, psdCtx, rawCurved, transform);
        }

        private ArchedTextItem CreateArchedTextItem(PsdTextFrame textFrame, PsdParserContext psdCtx, Transform transform)
        {
            // Arched text keeps only the centre of the path bounds, the bend from the config and
            // the angle. Text and styling are filled by CreateTextItem afterwards.
            var path = textFrame.Path.ToModel();
            // since 8.0 vector points will be stored in pixels
            path.Scale(72f / textFrame.DpiX, 72f / textFrame.DpiY);
            var pathCenter = path.GetBounds().GetCenter();
            var config = _frameConfigHandler.GetConfig(textFrame);
            return new ArchedTextItem("", null, null, 10)
            {
                Center = pathCenter,
                Bend = config.TextBend.GetValueOrDefault(),
                Transform = new Transform(
                        1, 1, 0, 0, transform.Angle)
            };
        }

        /// <summary>
        /// Builds curved text from the raw path, scaled to points and by the matrix scales. Unless
        /// rawCurved is set, a second item built with rawCurved measures the unrotated layout so
        /// the path can be aligned; that inner call skips this step, so the recursion stops after
        /// one level.
        /// </summary>
        private CurvedTextItem CreateCurvedTextItem(PsdTextFrame textFrame, PsdParserContext psdCtx, bool rawCurved, Transform transform)
        {
            var path = textFrame.Raw.Path.ToModel();

            // An empty path is left unscaled and unaligned.
            if (!path.IsEmpty)
            {
                // since 8.0 vector points will be stored in pixels
                path.Scale(72f / textFrame.DpiX, 72f / textFrame.DpiY);

                path.Scale(transform.ScaleX, transform.ScaleY);

                if (!rawCurved)
                {
                    var rawCurvedItem = CreateItem(textFrame, psdCtx, rawCurved: true) as CurvedTextItem;

                    if (rawCurvedItem == null)
                    {
                        return null;
                    }

                    TransformPathOnRawCurved(textFrame, transform, rawCurvedItem, ref path);
                }
            }

            return new CurvedTextItem
            {
                TextPath = path,
                FitToPath = true,
                Transform = { Angle = transform.Angle },
                Start = textFrame.PathStartPoint,
                End = textFrame.PathEndPoint
            };
        }

        /// <summary>
        /// Moves the path so that, once rotated by the item angle around the item's rotation
        /// centre, its first point lands on the first point of the placed PSD path.
        /// </summary>
        private void TransformPathOnRawCurved(PsdTextFrame textFrame, Transform transform, CurvedTextItem rawCurvedItem, ref Path path)
        {
            var handler = (BaseTextItemHandler)_itemHandlerFactory.CreateItemHandler(rawCurvedItem, true);
            Model.Math.PointF centerBeforeRotation, firstPointAfter, firstPointAfterRotation;

            try
            {
                // If the handler cannot measure the raw item, the text box centre converted to
                // points is used instead.
                centerBeforeRotation = handler.GetDrawingRotationCenter(72);
            }
            catch (Exception)
            {
                var rotatedRectangleFBeforeRotation = new RotatedRectangleF(textFrame.TextBox, 0);
                centerBeforeRotation = new Model.Math.PointF(
                    textFrame.DpiX.ConvertPixelsToPoints(rotatedRectangleFBeforeRotation.CenterX),
                    textFrame.DpiY.ConvertPixelsToPoints(rotatedRectangleFBeforeRotation.CenterY));
            }

            var psdPath = textFrame.Path.ToModel();
            // since 8.0 vector points will be stored in pixels
            psdPath.Scale(72f / textFrame.DpiX, 72f / textFrame.DpiY);

            firstPointAfter = psdPath.GetFirstPoint();

            // Only a copy is rotated; the stored path stays unrotated because the angle lives in
            // the Transform.
            Path pathCopy = (Path)path.Clone();
            pathCopy.RotateAt(transform.Angle, centerBeforeRotation);

            firstPointAfterRotation = pathCopy.GetFirstPoint();

            path.Translate(firstPointAfter.X - firstPointAfterRotation.X, firstPointAfter.Y - firstPointAfterRotation.Y);
        }

        /// <summary>
        /// Adjusts the baseline of rotated plain text so that rotating around the item's rotation
        /// centre reproduces PSD's rotation around the baseline point. Unrotated and non-plain
        /// items are left unchanged.
        /// </summary>
        private void FixPlainRotation(BaseTextItem textItem)
        {
            if (!(textItem is PlainTextItem) || textItem.Transform.Angle.EqualsOfFloatNumbers(0))
            {
                return;
            }

            var plainTextItem = (PlainTextItem)textItem;
            var baselineLocation = new Model.Math.PointF(plainTextItem.BaselineLocation);
            var originalAngle = textItem.Transform.Angle;

            // The angle is cleared while the rotation centre is measured, then restored at the
            // end.
            textItem.Transform.Angle = 0;

            var centerBeforeRotation = new Func<PlainTextItem, Model.Math.PointF>((baseTextItem) =>
            {
                var handler = _itemHandlerFactory.CreateItemHandler(baseTextItem, true);
                if (handler is PlainTextItemHandler)
                {
                    // Both handler kinds measure the centre at 300 DPI, so the baseline below is
                    // converted to the same pixel space.
                    return (handler as PlainTextItemHandler).GetDrawingRotationCenter(300);
                }
                else
                if (handler is NewPlainTextItemHandler)
                {
                    return new Model.Math.PointF((handler as NewPlainTextItemHandler).GetRotationCenter(300));
                }
                else
                {
                    throw new InvalidOperationException($"Unexpected type of item handler '{handler.GetType().Name}'");
                }
            }).Invoke(plainTextItem);

            var scale = 72F / 300;
            // Points are converted to 300 DPI pixels by dividing by 72 / 300. A baseline at (72,
            // 144) pt becomes (300, 600) px.
            baselineLocation.Scale(1 / scale, 1 / scale);

            // The centre is rotated around the baseline by the original angle, and the baseline is
            // shifted by the opposite of that displacement.
            var rotatedCenter = centerBeforeRotation.Clone().RotateAt(originalAngle, baselineLocation);

            float dif_x = centerBeforeRotation.X - rotatedCenter.X;
            float dif_y = centerBeforeRotation.Y - rotatedCenter.Y;

            // The shifted baseline is converted back from 300 DPI pixels to points.
            var magic = new PointF(300.0F.ConvertPixelsToPoints(baselineLocation.X - dif_x), 300.0F.ConvertPixelsToPoints(baselineLocation.Y - dif_y));

            plainTextItem.BaselineLocation = magic;

            textItem.Transform.Angle = originalAngle;
        }

        /// <summary>
        /// The generic conversion for frames without special config: text, vector shape (falling
        /// back to an image), smart object or raster image. Group frames return null here, and spot
        /// channels become images.
        /// </summary>
        private Item CreateItem_VO(Frame frame, PsdParserContext psdCtx, bool forceVectorContent = true)
        {
            if (frame == null)
            {
                throw new ArgumentNullException(nameof(frame));
            }

            ShapeItem shape = null;

            var psdFrame = frame as PsdFrame;
            if (psdFrame != null)
            {
                switch (psdFrame.Type)
                {
                    case FrameType.Group:
                        break;
                    case FrameType.Text:
                        shape = CreateTextItem((PsdTextFrame)frame, psdCtx);
                        break;
                    case FrameType.Shape:
                        // When the shape builder returns null, an image of the layer is tried;
                        // that also returns null for a zero-size frame not named as a background.
                        shape = CreateShapeItem((PsdShapeFrame)frame, psdCtx) ?? CreateImageItem(frame, psdCtx);
                        break;
                    case FrameType.SmartObject:
                        // The smart frame is fetched again from the reader's flat Frames by Index
                        // before conversion.
                        var psdSmartFrame = GetHasNotPipelinedSmartFrameWorkaround4675(psdFrame, psdCtx.PsdReader);
                        shape = CreateItemFromSmartFrame(psdSmartFrame, psdCtx, forceVectorContent: forceVectorContent);
                        break;
                    default:
                        shape = CreateImageItem(frame, psdCtx);
                        break;
                }

                return shape;
            }

            var psdChannelFrame = frame as PsdSpotChannel;
            if (psdChannelFrame != null)
            {
                // Channels export as image item
                shape = CreateImageItem(psdChannelFrame, psdCtx);
                return shape;
            }

            _logger.ErrorExt("Frame type must be PsdFrame or PsdSpotChannel");
            return null;
        }

        private static PsdSmartFrame GetHasNotPipelinedSmartFrameWorkaround4675(PsdFrame frame, PsdReader reader)
        {
            // GM can read PSW file but wrong values for psd.Frames.[x] 
            // so wee need to read PSD again
            return (PsdSmartFrame)reader.Frames.First(f => f.Index == frame.Index);
        }

        /// <summary>
        /// Converts a group into a GroupItem, or a LayoutItem for auto layout. Names of direct
        /// children are made relative to this group. Groups not marked as groups are flattened one
        /// level, and their children keep the outer limiter.
        /// </summary>
        private GroupItem CreateGroupItem(PsdFrame psdGroupFrame, PsdParserContext psdCtx, bool skipGroupPrefix = false, bool rawCurved = false, Frame parentLimiterFrame = null)
        {
            if (psdGroupFrame == null)
            {
                throw new ArgumentNullException(nameof(psdGroupFrame));
            }

            Func<Frame, Item> converter = frame =>
            {
                var psdGroupFrame2 = frame as PsdGroupFrame;
                if (psdGroupFrame2 == null)
                {
                    // A non-group frame gets an empty group item.
                    return new GroupItem();
                }

                IPsdFrameConfig frameConfig1 = _frameConfigHandler.GetConfig(psdGroupFrame2);

                GroupItem item;

                if (frameConfig1.Group == TemplateConfig.Group.AutoLayout)
                {
                    // Auto-layout settings are computed from the children's layer rectangles,
                    // converted to points with this group's DPI.
                    AutoLayoutSettings layoutSettings = LayoutItemHandler.GenerateAutoLayoutSettings(
                        psdGroupFrame2.Frames.Select(nestedFrame =>
                            RectangleF.FromLTRB(
                                frame.DpiX.ConvertPixelsToPoints(nestedFrame.X),
                                frame.DpiY.ConvertPixelsToPoints(nestedFrame.Y),
                                frame.DpiX.ConvertPixelsToPoints(nestedFrame.X + nestedFrame.Width),
                                frame.DpiY.ConvertPixelsToPoints(nestedFrame.Y + nestedFrame.Height)
                            )).ToList(),
                        ParserHelper.ConvertAutoLayoutAlign(frameConfig1.AutoLayoutAlignItems),
                        frameConfig1.AutoLayoutOrientation,
                        frameConfig1.AutoLayoutMargin,
                        frameConfig1.AutoLayoutAnchorPoint);

                    item = new LayoutItem { LayoutSettings = layoutSettings };
                }
                else
                {
                    item = new GroupItem();
                }

                foreach (PsdFrame nestedFrame in psdGroupFrame2.Frames.Where(_isValidFrame))
                {
                    try
                    {
                        var nestedFrameConfig = _frameConfigHandler.GetConfig(nestedFrame);

                        var groupFrame2 = nestedFrame as PsdGroupFrame;
                        // Non-group children and groups marked as groups are added as single
                        // items; this group becomes their name limiter.
                        if (groupFrame2 == null ||
                            ParserHelper.GetIsGroup(nestedFrameConfig, _configuration) ||
                            ParserHelper.GetIsPsdSpecificGroup(nestedFrameConfig))
                        {
                            item.Items.Add(CreateItem(nestedFrame, psdCtx, skipGroupPrefix: skipGroupPrefix, rawCurved: rawCurved, parentLimiterFrame: frame) as Item);
                        }
                        else
                        {
                            // Only one level is flattened; a group inside it is still built as its
                            // own item through CreateItem.
                            foreach (PsdFrame flattenNestedFrame in groupFrame2.Frames.Where(_isValidFrame).ToList())
                            {
                                try
                                {
                                    item.Items.Add(CreateItem(flattenNestedFrame, psdCtx, skipGroupPrefix: skipGroupPrefix, rawCurved: rawCurved, parentLimiterFrame: parentLimiterFrame) as Item);
                                }
                                catch (Exception exc)
                                {
                                    _logger.ErrorExt(exc, $"Fail to create item of nested psd frame \"{flattenNestedFrame.Name}\".");

                                    if (!_ignoreCreateItemExceptions)
                                    {
                                        throw;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        _logger.ErrorExt(exc, $"Fail to create item of psd frame \"{nestedFrame.Name}\".");

                        if (!_ignoreCreateItemExceptions)
                        {
                            throw;
                        }
                    }
                }

                var layoutItem = item as LayoutItem;
                if (layoutItem != null)
                {
                    // Layout initialisation may need fonts. If a font is missing, the layout item
                    // is kept as built; any other failure propagates.
                    try
                    {
                        LayoutItemHandler.InitLayoutItem(_itemHandlerFactory, layoutItem);
                    }
                    catch (Exception exc)
                    {
                        if (!(exc is FontMissingException || exc is MissingFontException))
                        {
                            throw;
                        }
                    }
                }
                return item;
            };

            var groupItem = CreateItem(psdGroupFrame, converter) as GroupItem;

            return groupItem;
        }

        /// <summary>
        /// Runs a converter and adds what every builder shares. The blend mode is taken from the
        /// frame. Text, image and placeholder items from known PSD frame types also get the frame's
        /// vector mask, unless ignoreMask is set.
        /// </summary>
        private Item CreateItem(Frame frame, Func<Frame, Item> converter, bool ignoreMask = false)
        {
            if (frame == null)
            {
                throw new ArgumentNullException(nameof(frame));
            }

            Item item = converter(frame);

            if (item == null)
            {
                return null;
            }

            var imageItem = item as ImageItem;
            if (imageItem != null)
            {
                // The display name copies whatever name the converter set.
                imageItem.DisplayName = item.Name;
            }

            item.BlendMode = GetItemBlendMode(frame).ToModel();

            // Spot channels and unknown frame types never receive a mask here.
            if (!IsUnknownFrameType(frame))
            {
                var workWithMasks = item is BaseTextItem || item is ImageItem || item is PlaceholderItem;

                if (workWithMasks && !ignoreMask)
                {
                    var path = GetPathFromFrame(frame);
                    if (path != null)
                    {
                        item.Mask = new ItemMask { VectorMask = path };
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// Anything that is not a PSD layer, such as a spot channel, counts as unknown.
        /// </summary>
        private static bool IsUnknownFrameType(Frame frame)
        {
            var psdFrame = frame as PsdFrame;
            if (psdFrame == null)
            {
                return true;
            }

            return psdFrame.Type == FrameType.Unknown;
        }

        private GmBlendMode GetItemBlendMode(Frame frame)
        {
            var psdFrame = frame as PsdFrame;

            // other outputs can support blendMode when it set as Normal
            if (psdFrame == null)
            {
                // Frames that are not PSD layers always use Normal.
                return GmBlendMode.Normal;
            }

            return ConvertBlendMode(psdFrame.BlendMode);
        }

        /// <summary>
        /// Treats the smart object as warped unless its warp points form the untouched 4 by 4 grid.
        /// The array must hold at least 16 points, and the first one is the grid origin.
        /// </summary>
        private static bool HasWarpTransform(PsdSmartFrame frame)
        {
            if (frame.WarpControlPoints == null)
            {
                return false;
            }

            var allPoint = frame.WarpControlPoints.ToArray();
            var size = frame.OriginalSize;
            var leftTop = allPoint[0];

            var pointsToCalculate = new[] {
                allPoint[1],
                allPoint[2],
                allPoint[3],
                allPoint[4],
                allPoint[5],
                allPoint[6],
                allPoint[7],
                allPoint[8],
                allPoint[9],
                allPoint[10],
                allPoint[11],
                allPoint[12],
                allPoint[13],
                allPoint[14],
                allPoint[15],
            };

            // The expected grid is laid out at thirds of the original size from the first point.
            // Example: for a 300 by 150 object at the origin, the 2nd point should be (100, 0),
            // the 5th (0, 50) and the 16th (300, 150).
            var expectedPoints = new[] {
                new PointF(leftTop.X + size.Width / 3f, leftTop.Y + 0),
                new PointF(leftTop.X + size.Width * 2f / 3f, leftTop.Y + 0),
                new PointF(leftTop.X + size.Width, leftTop.Y + 0),
                new PointF(leftTop.X + 0, leftTop.Y + size.Height / 3f),
                new PointF(leftTop.X + size.Width / 3f, leftTop.Y + size.Height / 3f),
                new PointF(leftTop.X + size.Width * 2f / 3f, leftTop.Y + size.Height / 3f),
                new PointF(leftTop.X + size.Width, leftTop.Y + size.Height / 3f),
                new PointF(leftTop.X + 0, leftTop.Y + size.Height * 2f / 3f),
                new PointF(leftTop.X + size.Width / 3f, leftTop.Y + size.Height * 2f / 3f),
                new PointF(leftTop.X + size.Width * 2f / 3f, leftTop.Y + size.Height * 2f / 3f),
                new PointF(leftTop.X + size.Width, leftTop.Y + size.Height * 2f / 3f),
                new PointF(leftTop.X + 0, leftTop.Y + size.Height),
                new PointF(leftTop.X + size.Width / 3f, leftTop.Y + size.Height),
                new PointF(leftTop.X + size.Width * 2f / 3f, leftTop.Y + size.Height),
                new PointF(leftTop.X + size.Width, leftTop.Y + size.Height),
            };

            // Any point off the grid beyond the default tolerance means a warp.
            return !pointsToCalculate.SequenceEqual(expectedPoints, new PointFEqualityComparer(Model.Math.Utils.DefaultTolerance));
        }

        /// <summary>
        /// Only a colour overlay is read; other layer effects give no overlay.
        /// </summary>
        private OverlayEffect ReadOverlayEffect(Frame frame)
        {
            var psdFrame = frame as PsdFrame;
            var colorOverlay = psdFrame?.Effects?.ColorOverlay;
            if (colorOverlay == null)
            {
                return null;
            }
            return new OverlayEffect
            {
                BlendMode = ConvertBlendMode(colorOverlay.BlendMode).ToModel(),
                Opacity = colorOverlay.Opacity,
                Color = _gmColorConverter.FromGmColor(colorOverlay.Color)
            };
        }

        /// <summary>
        /// Unsupported blend modes are logged and replaced by Normal; other exceptions propagate.
        /// </summary>
        private GmBlendMode ConvertBlendMode(BlendMode blendMode)
        {
            try
            {
                return BlendModeConverter.ConvertBlendMode(blendMode);
            }
            catch (BlendModeNotSupportedException exc)
            {
                _logger.ErrorExt(exc, string.Format("Blend mode '{0}' not supported.", blendMode));
            }

            return GmBlendMode.Normal;
        }

        /// <summary>
        /// Returns null without a stroke effect. The width is converted to points and divided by
        /// the text's preview scale, so a 6 pt stroke at scale 2 is stored as 3. Opacity is folded
        /// into the colour's alpha.
        /// </summary>
        private StrokeSettings GetStrokeSettings(Frame frame, float scale)
        {
            var psdFrame = frame as PsdFrame;
            var stroke = psdFrame?.Effects?.Stroke;
            if (stroke == null)
            {
                return null;
            }

            float size = Model.Math.Utils.ConvertPixelsToPoints(psdFrame.DpiX, stroke.Size) / scale;
            return new StrokeSettings
            {
                Size = size,
                Color = _gmColorConverter.FromGmColor(stroke.Color.ScaleAlpha(stroke.Opacity)),
                LineJoin = Model.LineJoin.Round
            };
        }

        /// <summary>
        /// Returns null without a drop shadow; opacity is folded into the colour's alpha.
        /// </summary>
        private ShadowSettings GetShadowSettings(Frame frame, float angle)
        {
            var psdFrame = frame as PsdFrame;
            var dropShadow = psdFrame?.Effects?.DropShadow;
            if (dropShadow == null)
            {
                return null;
            }

            return new ShadowSettings
            {
                Color = _gmColorConverter.FromGmColor(dropShadow.Color.ScaleAlpha(dropShadow.Opacity)),
                // We use logic of view model for display angle and instead of applying this angle in response for server side logic we will use different angle
                // and for that corresponding calculations should be performed.
                Angle = 180 - dropShadow.Angle - angle,
                Distance = Model.Math.Utils.ConvertPixelsToPoints(frame.DpiX, dropShadow.Distance),
                Size = Model.Math.Utils.ConvertPixelsToPoints(frame.DpiX, dropShadow.Size / 2) // dropShadow.Size = dropShadow.Blur(Photoshop) * 2. We should divide on 2 for correct view on canvas.
            };
        }

        /// <summary>
        /// Wraps bounded text with the given paths or, when there are none, with column rectangles
        /// split from the text rectangle. A null or non-positive column count gives a single
        /// column.
        /// </summary>
        private PathBoundedTextItem CreatePathBoundedTextItem(BoundedTextItem boundedText, List<Path> paths = null, int? columnCount = null)
        {
            var item = new PathBoundedTextItem(boundedText);

            if (paths == null || !paths.Any())
            {
                var cols = System.Math.Max(1, columnCount != null ? columnCount.GetValueOrDefault() : 1);
                var colGap = 10;
                var textRect = boundedText.TextRectangle;
                // Example: a width of 200 with three columns and the gap of 10 gives (200 - 20) /
                // 3 = 60, so the columns start at left + 0, + 70 and + 140.
                var colWidth = (textRect.Width - colGap * (cols - 1)) / cols;

                paths = new List<Path>(cols);

                for (int i = 0; i < cols; i++)
                {
                    var x1 = textRect.Left + (colWidth + colGap) * i;
                    var y1 = textRect.Top;
                    var x2 = x1 + colWidth;
                    var y2 = y1 + textRect.Height;
                    // Each column is a closed rectangle path traced clockwise from its top-left
                    // corner.
                    var path = new Path();
                    path.MoveTo(x1, y1);
                    path.LineTo(x2, y1);
                    path.LineTo(x2, y2);
                    path.LineTo(x1, y2);
                    path.LineTo(x1, y1);
                    paths.Add(path);
                }
            }

            item.BoundingPaths = paths.ToArray();

            return item;
        }

        /// <summary>
        /// Substitutes fonts on the item and records the names that could not be resolved in the
        /// context, where they are combined with those from every other text item.
        /// </summary>
        private void SubstituteFonts(BaseTextItem textItem, PsdParserContext ctx)
        {
            var misssingFontsName = _fontSubstitution.SubstituteFonts(textItem);

            ctx.AddMissingFonts(misssingFontsName);
        }

        /// <summary>
        /// True when the profile matches the configured default for its colour space; profiles of
        /// other colour spaces count as default.
        /// </summary>
        private bool IsDefaultColorProfile(ColorProfile colorProfile)
        {
            switch (colorProfile.ColorSpace)
            {
                case Dalrivex.GraphicsMill.ColorSpace.Rgb:
                    return _colorManagement.CompareProfiles(_colorManagement.DefaultRgbProfile, colorProfile);
                case Dalrivex.GraphicsMill.ColorSpace.Cmyk:
                    return _colorManagement.CompareProfiles(_colorManagement.DefaultCmykProfile, colorProfile);
                case Dalrivex.GraphicsMill.ColorSpace.Grayscale:
                    return _colorManagement.CompareProfiles(_colorManagement.DefaultGrayscaleProfile, colorProfile);
                default:
                    return true;
            }
        }

        /// <summary>
        /// The profile is attached to the item only when it is present and differs from the
        /// default.
        /// </summary>
        private void UpdateItemColorProfile(Item item, ColorProfile colorProfile)
        {
            if (colorProfile != null && !IsDefaultColorProfile(colorProfile))
            {
                item.SetColorProfile(colorProfile.Description, GmColorSpaceConverter.FromGm(colorProfile.ColorSpace));
            }
        }

        /// <summary>
        /// Counts smart objects across the flat list, so nested smart objects count too.
        /// </summary>
        private bool IsSingleSmartObjectFrame(PlainFrameCollection psdReaderFrames)
        {
            return psdReaderFrames.Count(frame => frame.Type == FrameType.SmartObject) == 1;
        }

        /// <summary>
        /// Frames without a profile are skipped.
        /// </summary>
        private void SaveFrameColorProfile(Frame frame)
        {
            if (frame.ColorProfile != null)
            {
                _colorManagement.SaveColorProfileAsync(frame.ColorProfile);
            }
        }

        public enum BooleanAndAuto
        {
            True,
            False,
            Auto
        }

        /// <summary>
        /// Empty placeholders get no content, Stub marks image content as a stub, and Normal keeps
        /// the source border width.
        /// </summary>
        public enum PlaceholderType
        {
            Normal,
            Stub,
            Empty
        }
    }
}

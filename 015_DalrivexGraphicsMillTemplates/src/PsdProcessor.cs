/*
 * Renders a layered PSD template into a GraphicsContainer and writes it as JPEG, TIFF, PDF or PNG.
 * Callers can replace the rendering of frames, text strings, text objects and shapes through
 * callbacks. The Render overloads go from paths to streams to a reader. CreateContainer builds a
 * canvas the size of the PSD, and RenderFrames walks the frames in reader order: it opens an
 * offscreen container for each parent group that has opacity, a blend mode or a non-blank layer
 * mask, draws each layer through ApplyMasks, and composites each finished group back with
 * CloseGroup. The Process methods clear their own callback while they run, so a call made from
 * inside that callback gets the default result. WriteToStream then draws the result onto a PDF
 * page or runs it through an image pipeline.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Codecs.Psd;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Transforms;

namespace Dalrivex.GraphicsMill.Templates
{
    /// <summary>
    /// Processes PSD template
    /// </summary>
    public sealed class PsdProcessor
    {
        /// <summary>
        /// Folder name passed to FontResolver by the parameterless constructor.
        /// </summary>
        private const string DefaultFontCachePath = "FontCache";

        /// <summary>
        /// Gets or sets an object that translates a font name into a font type.
        /// </summary>
        public FontResolver FontResolver { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PsdProcessor"/> class.
        /// </summary>
        public PsdProcessor()
        {
            FontResolver = new FontResolver(DefaultFontCachePath);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PsdProcessor"/> class with the given font resolver.
        /// </summary>
        public PsdProcessor(FontResolver fontResolver)
        {
            FontResolver = fontResolver;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PsdProcessor"/> class with the given font cache path.
        /// </summary>
        public PsdProcessor(string fontCachePath) : this(new FontResolver(fontCachePath))
        {
        }

        /// <summary>
        /// When set, this produces the container for every content frame in RenderFrames, in place
        /// of RenderFrame. A null return skips the frame. The returned container is disposed after
        /// it has been drawn.
        /// </summary>
        public Func<PsdProcessor, PsdFrame, GraphicsContainer> FrameCallback { get; set; }

        /// <summary>
        /// Receives the frame and the string already obtained from StringCallback or
        /// GetFormattedText. The Text it returns replaces the default ConvertToText result. It is
        /// never called for null or whitespace strings.
        /// </summary>
        public Func<PsdProcessor, PsdTextFrame, string, Text> TextCallback { get; set; }

        /// <summary>
        /// Supplies the string for a text frame in place of GetFormattedText. A null or whitespace
        /// result makes CreateText return null for that frame.
        /// </summary>
        public Func<PsdProcessor, PsdTextFrame, string> StringCallback { get; set; }

        /// <summary>
        /// Supplies ShapeData for shape frames in place of new ShapeData(frame). Used both by
        /// RenderShape and by ProcessShape.
        /// </summary>
        public Func<PsdProcessor, PsdShapeFrame, ShapeData> ShapeCallback { get; set; }


        /// <summary>
        /// Gets the names of the fonts that cannot be found using <see cref="FontResolver"/>.
        /// </summary>
        /// <param name="psdPath">The path to the PSD file to check.</param>
        public IEnumerable<string> GetMissingFonts(string psdPath)
        {
            // The stream overload returns a fully built List, so closing the file when this block
            // exits does not cut the result short.
            using (var psdStream = File.OpenRead(psdPath))
            {
                return GetMissingFonts(psdStream);
            }
        }

        /// <summary>
        /// Gets the names of the fonts that cannot be found using <see cref="FontResolver"/>.
        /// </summary>
        /// <param name="psdStream">The <see cref="Stream"/> with PSD data to check.</param>
        public IEnumerable<string> GetMissingFonts(Stream psdStream)
        {
            // A List with a Contains check keeps first-seen order without duplicates. For example,
            // fonts A, B, A give [A, B].
            var missingFonts = new List<string>();
            using (var psdReader = new PsdReader(psdStream))
            {
                // Hidden text frames are checked too, because no visibility test is made here.
                foreach (var frame in psdReader.Frames.Where(f => f.Type == FrameType.Text).Cast<PsdTextFrame>())
                {
                    // The frame-level font is checked before each formatted span's font, so it
                    // comes first in the list when it is missing.
                    if (!FontResolver.Find(frame.FontName) && !missingFonts.Contains(frame.FontName))
                        missingFonts.Add(frame.FontName);
                    foreach (var textSpan in frame.FormattedText)
                    {
                        if (!FontResolver.Find(textSpan.FontName) && !missingFonts.Contains(textSpan.FontName))
                            missingFonts.Add(textSpan.FontName);
                    }
                }
            }

            return missingFonts;
        }

        /// <summary>
        /// Processes a PSD text frame using <see cref="FontResolver"/> and callbacks. See also
        /// <see cref="TextCallback"/> and <see cref="StringCallback"/>
        /// </summary>
        /// <param name="frame">The <see cref="PsdTextFrame"/> to process.</param>
        public Text ProcessText(PsdTextFrame frame)
        {
            if (frame == null)
                throw new ArgumentNullException("frame");

            // Clearing TextCallback makes CreateText use the default ConvertToText path.
            // StringCallback still applies. The finally block restores the callback even when
            // conversion throws.
            var callback = TextCallback;
            TextCallback = null;
            try
            {
                return CreateText(frame);
            }
            finally
            {
                TextCallback = callback;
            }
        }

        /// <summary>
        /// Processes a PSD shape frame using callbacks. See also <see cref="ShapeCallback"/>
        /// </summary>
        /// <param name="frame">The <see cref="PsdShapeFrame"/> to process.</param>
        public ShapeData ProcessShape(PsdShapeFrame frame)
        {
            if (frame == null)
                throw new ArgumentNullException("frame");

            // With ShapeCallback cleared, CreateShapeData falls back to new ShapeData(frame). The
            // finally block restores the callback.
            var callback = ShapeCallback;
            ShapeCallback = null;
            try
            {
                return CreateShapeData(frame);
            }
            finally
            {
                ShapeCallback = callback;
            }
        }

        /// <summary>
        /// Processes a PSD frame using <see cref="FontResolver"/> and callbacks. See also
        /// <see cref="FrameCallback"/>
        /// </summary>
        /// <param name="frame">
        /// The <see cref="PsdFrame"/> to process.
        /// </param>
        public GraphicsContainer ProcessFrame(PsdFrame frame)
        {
            if (frame == null)
                throw new ArgumentNullException("frame");

            // With FrameCallback cleared, Set and SmartObject frames use ToGraphicsContainer. Text
            // and shape frames still go through TextCallback, StringCallback and ShapeCallback. No
            // visibility or HasContent check is made here.
            var callback = FrameCallback;
            FrameCallback = null;
            try
            {
                return RenderFrame(frame, FontResolver.FontRegistry);
            }
            finally
            {
                FrameCallback = callback;
            }
        }

        /// <summary>
        /// Processes a PSD template using <see cref="FontResolver"/> and callbacks. See also
        /// <see cref="FrameCallback"/>, <see cref="TextCallback"/> and <see cref="StringCallback"/>
        /// </summary>
        /// <param name="psdPath">
        /// The path to the PSD file to process.
        /// </param>
        /// <param name="outPath">The path to the output file.</param>
        public void Render(string psdPath, string outPath)
        {
            // Settings are chosen from the output extension. An unsupported extension throws
            // before any file is opened or created.
            Render(psdPath, outPath, CreateWriterSettings(outPath));
        }

        /// <summary>
        /// Processes a PSD template using <see cref="FontResolver"/> and callbacks. See also
        /// <see cref="FrameCallback"/>, <see cref="TextCallback"/> and <see cref="StringCallback"/>
        /// </summary>
        /// <param name="psdPath">
        /// The path to the PSD file to process.
        /// </param>
        /// <param name="outPath">The path to the output file.</param>
        /// <param name="writerSettings">
        /// The <see cref="WriterSettings"/> with template export settings.
        /// </param>
        public void Render(string psdPath, string outPath, WriterSettings writerSettings)
        {
            if (psdPath == null)
                throw new ArgumentNullException("psdPath");
            if (outPath == null)
                throw new ArgumentNullException("outPath");
            if (writerSettings == null)
                throw new ArgumentNullException("writerSettings");

            // File.Create truncates an existing output file before rendering starts, so a failure
            // during rendering leaves it empty or partial.
            using (var psdStream = File.OpenRead(psdPath))
            using (var outStream = File.Create(outPath))
            {
                Render(psdStream, outStream, writerSettings);
            }
        }

        /// <summary>
        /// Processes a PSD template using <see cref="FontResolver"/> and callbacks. See also
        /// <see cref="FrameCallback"/>, <see cref="TextCallback"/> and <see cref="StringCallback"/>
        /// </summary>
        /// <param name="psdStream">A stream to read PSD from.</param>
        /// <param name="outStream">A stream to write front image to.</param>
        /// <param name="writerSettings">
        /// The <see cref="WriterSettings"/> with template export settings.
        /// </param>
        public void Render(Stream psdStream, Stream outStream, WriterSettings writerSettings)
        {
            if (psdStream == null)
                throw new ArgumentNullException("psdStream");
            if (outStream == null)
                throw new ArgumentNullException("outStream");
            if (writerSettings == null)
                throw new ArgumentNullException("writerSettings");

            PixelFormat psdPixelFormat;
            // The whole template is composed first and written afterwards. The container is
            // disposed once writing ends.
            using (var content = CreateContainer(psdStream, out psdPixelFormat))
                WriteToStream(content, outStream, writerSettings, FontResolver.FontRegistry, psdPixelFormat);
        }

        /// <summary>
        /// Processes a PSD template using callbacks. See also
        /// <see cref="FrameCallback"/>, <see cref="TextCallback"/> and <see cref="StringCallback"/>
        /// </summary>
        /// <param name="psdStream">A stream to read PSD from.</param>
        /// <param name="container">A container to render PSD content to.</param>
        public void Render(Stream psdStream, GraphicsContainer container)
        {
            if (psdStream == null)
                throw new ArgumentNullException("psdStream");
            if (container == null)
                throw new ArgumentNullException("container");

            // The reader is disposed here, but the overload below clears CloseOnDispose, so
            // psdStream itself is left to the caller.
            using (var psd = new PsdReader(psdStream))
            {
                Render(psd, container);
            }
        }

        /// <summary>
        /// Processes a PSD template using callbacks. See also
        /// <see cref="FrameCallback"/>, <see cref="TextCallback"/> and <see cref="StringCallback"/>
        /// </summary>
        /// <param name="reader">The reader to read PSD from.</param>
        /// <param name="container">A container to render PSD content to.</param>
        public void Render(PsdReader reader, GraphicsContainer container)
        {
            if (reader == null)
                throw new ArgumentNullException("psdReader");
            if (container == null)
                throw new ArgumentNullException("container");

            // Clearing CloseOnDispose leaves the underlying stream with its owner when the reader
            // is disposed.
            reader.CloseOnDispose = false;
            RenderFrames(reader, container);
        }

        /// <summary>
        /// Converts a PSD blend mode to a GraphicsMill blend mode.
        /// </summary>
        public static Transforms.BlendMode ConvertBlendMode(Codecs.Psd.BlendMode mode)
        {
            // The table is rebuilt on every call. PSD Darken maps to Darkest; the other listed
            // entries map to modes of the same name.
            var result = new Dictionary<Codecs.Psd.BlendMode, Transforms.BlendMode>
                             {
                                 { global::Dalrivex.GraphicsMill.Codecs.Psd.BlendMode.Multiply, Transforms.BlendMode.Multiply },
                                 { global::Dalrivex.GraphicsMill.Codecs.Psd.BlendMode.Darken, Transforms.BlendMode.Darkest },
                                 { global::Dalrivex.GraphicsMill.Codecs.Psd.BlendMode.Hue, Transforms.BlendMode.Hue },
                                 { global::Dalrivex.GraphicsMill.Codecs.Psd.BlendMode.Saturation, Transforms.BlendMode.Saturation },
                                 { global::Dalrivex.GraphicsMill.Codecs.Psd.BlendMode.Lighten, Transforms.BlendMode.Lighten },
                                 { global::Dalrivex.GraphicsMill.Codecs.Psd.BlendMode.LinearLight, Transforms.BlendMode.LinearLight },
                                 { global::Dalrivex.GraphicsMill.Codecs.Psd.BlendMode.Luminosity, Transforms.BlendMode.Luminosity},
                                 { global::Dalrivex.GraphicsMill.Codecs.Psd.BlendMode.ColorBurn, Transforms.BlendMode.ColorBurn },
                                 { global::Dalrivex.GraphicsMill.Codecs.Psd.BlendMode.LinearBurn, Transforms.BlendMode.LinearBurn },
                                 { global::Dalrivex.GraphicsMill.Codecs.Psd.BlendMode.Screen, Transforms.BlendMode.Screen },
                                 { global::Dalrivex.GraphicsMill.Codecs.Psd.BlendMode.ColorDodge, Transforms.BlendMode.ColorDodge },
                                 { global::Dalrivex.GraphicsMill.Codecs.Psd.BlendMode.LinearDodge, Transforms.BlendMode.LinearDodge }
                             };
            // Any mode not in the table, Normal included, becomes Normal.
            return result.ContainsKey(mode) ? result[mode] : Transforms.BlendMode.Normal;
        }

        /// <summary>
        /// Applies frame blend mode and applies clipping mask and layer mask.
        /// </summary>
        /// <param name="frameContent">Frame data.</param>
        /// <param name="reader">Psd reader.</param>
        /// <param name="frame">PsdFrame from psd.</param>
        /// <param name="index">Index of PsdFrame.</param>
        /// <param name="gr">Graphics.</param>
        private void ApplyMasks(GraphicsContainer frameContent, PsdReader reader, PsdFrame frame, int index, AdvancedDrawing.Graphics gr)
        {
            // The blend mode is set on the graphics first, so it applies to whichever draw path
            // runs below.
            gr.BlendMode = ConvertBlendMode(frame.BlendMode);

            PsdFrame clippingMaskFrame = null;
            if (frame.HasClippingMask)
            {
                // Steps back from this frame while frames are clipped, stopping at the first
                // unclipped frame, which is the clipping base. For example, if frames 4 and 5 are
                // clipped and frame 3 is not, frame 5 stops at 3.
                for (; reader.Frames[index].HasClippingMask; index--)
                {
                }
                clippingMaskFrame = reader.Frames[index];

                // A clipped layer whose base has zero width or height is not drawn at all.
                if (clippingMaskFrame.Width == 0 || clippingMaskFrame.Height == 0)
                    return;
            }

            // The layer mask is fetched only when the content does not already report it as
            // applied, so it is not applied twice.
            using (var layerMask = !frameContent.HasLayerMaskApplied() ? frame.GetLayerMask() : null)
            {
                // With neither mask present, the content is drawn directly at the origin.
                if (layerMask == null && clippingMaskFrame == null)
                {
                    gr.DrawContainer(frameContent, 0, 0);
                    return;
                }

                // The combined mask is sized to the frame content, which RenderFrames draws at 0,0
                // on a canvas-sized graphics.
                using (var mask = CreateMask(clippingMaskFrame, layerMask, frame, (int)frameContent.Width, (int)frameContent.Height))
                {
                    DrawWithSoftMask(frameContent, mask, gr);
                }
            }
        }

        /// <summary>
        /// Renders the mask into a container of the content's size and DPI, then uses it as a
        /// luminosity soft mask. Lighter mask pixels let more of the content through.
        /// </summary>
        private static void DrawWithSoftMask(GraphicsContainer frameContent, Bitmap mask, AdvancedDrawing.Graphics gr)
        {
            var softMaskContainer = new GraphicsContainer(frameContent.Width, frameContent.Height, frameContent.DpiX, frameContent.DpiY);
            // Giving the mask the content's DPI keeps the mask image in step with the content's
            // coordinates inside the soft-mask container.
            mask.DpiX = frameContent.DpiX;
            mask.DpiY = frameContent.DpiY;
            using (var g = softMaskContainer.GetGraphics())
            {
                g.DrawImage(mask, new System.Drawing.RectangleF(0, 0, mask.Width, mask.Height));
            }
            gr.SoftMask = new SoftMask(softMaskContainer) { Method = SoftMaskMethod.Luminocity };
            try
            {
                gr.DrawContainer(frameContent, 0, 0);
            }
            finally
            {
                // The soft mask is cleared in finally, so later draws on the same graphics are not
                // masked.
                gr.SoftMask = null;
            }
        }

        /// <summary>
        /// Combines the clipping base's alpha channel and the frame's layer mask, each placed on a
        /// width by height black canvas at its own frame's offset. The two are merged with Min, so
        /// each pixel keeps the less visible value: 200 and 100 give 100. Returns null only when
        /// both inputs are null.
        /// </summary>
        private static Bitmap CreateMask(PsdFrame clippingMaskFrame, Bitmap layerMask, PsdFrame frame, int width, int height)
        {
            Bitmap mask = null;
            if (clippingMaskFrame != null)
            {
                using (var psdClippingMask = clippingMaskFrame.GetBitmap())
                    mask = FitMask(psdClippingMask.Channels[psdClippingMask.Channels.AlphaIndex], clippingMaskFrame.X, clippingMaskFrame.Y, width, height);
            }


            if (layerMask != null)
            {
                var psdMask = FitMask(layerMask, frame.X, frame.Y, width, height);
                // With no clipping base, the fitted layer mask is returned as is and the caller
                // owns it.
                if (mask == null)
                    return psdMask;
                using (psdMask)
                {
                    // Pixel formats are matched before the Min merge, which draws one bitmap onto
                    // the other.
                    if (psdMask.PixelFormat != mask.PixelFormat)
                        psdMask.ColorManagement.Convert(mask.PixelFormat);
                    mask.Draw(psdMask, 0, 0, CombineMode.Min);
                }
            }

            return mask;
        }

        /// <summary>
        /// Unmasked area stays black, so anything outside the mask is hidden. For example, a 50x20
        /// mask at (10,5) on a 100x100 canvas covers x 10 to 59 and y 5 to 24. The caller owns the
        /// returned bitmap.
        /// </summary>
        private static Bitmap FitMask(Bitmap mask, int x, int y, int width, int height)
        {
            var fittedMask = new Bitmap(width, height, mask.PixelFormat, RgbColor.Black) { DpiX = mask.DpiX, DpiY = mask.DpiY };
            fittedMask.Draw(mask, x, y, CombineMode.Replace);
            return fittedMask;
        }

        /// <summary>
        /// Creates output container. 
        /// </summary>
        /// <param name="psdStream">A stream to read PSD from.</param>
        /// <param name="psdPixelFormat">PixelFormat of source psd.</param>
        private GraphicsContainer CreateContainer(Stream psdStream, out PixelFormat psdPixelFormat)
        {
            if (psdStream == null)
                throw new ArgumentNullException("psdStream");

            using (var psd = new PsdReader(psdStream))
            {
                // The reader is disposed on return but leaves psdStream open for the caller.
                psd.CloseOnDispose = false;
                // The source pixel format is handed out so WriteToStream can fall back to it when
                // the content has no preferred format.
                psdPixelFormat = psd.PixelFormat;

                // The returned container is owned by the caller, which disposes it after writing.
                var container = new GraphicsContainer(psd.Width, psd.Height, psd.DpiX, psd.DpiY);
                RenderFrames(psd, container);
                return container;
            }
        }

        private void RenderFrames(PsdReader reader, GraphicsContainer target)
        {
            // openGroups is a stack of open group canvases, outermost first. ownContainer caches,
            // by LayerID, whether each group needs its own canvas, so each group is tested once
            // per pass.
            var openGroups = new List<GroupContainer>();
            var ownContainer = new Dictionary<int, bool>();
            try
            {
                for (var i = 0; i < reader.Frames.Count; i++)
                {
                    var frame = reader.Frames[i];
                    // Skips frames that are hidden directly or through any ancestor, Frame-type
                    // entries, and frames with zero width or height.
                    if (IsVisible(frame) && frame.Type != FrameType.Frame && frame.Width != 0 && frame.Height != 0)
                    {
                        using (var currentLayerContainer = CreateContainer(frame))
                        {
                            // A null container means the frame has no content or FrameCallback
                            // returned null. Skipping here also leaves the open groups unchanged.
                            if (currentLayerContainer == null)
                                continue;

                            var nextGroups = GetGroupsWithOwnContainer(frame, ownContainer);

                            var groupIndex = 0;
                            // Finds how many leading groups the open stack shares with this
                            // frame's group chain, compared by LayerID.
                            for (; groupIndex < openGroups.Count && groupIndex < nextGroups.Count; groupIndex++)
                                if (openGroups[groupIndex].Group.LayerID != nextGroups[groupIndex].LayerID)
                                    break;

                            // Groups past the shared prefix are closed innermost first, each
                            // composited into its parent. For example, with [A, B] open and [A, C]
                            // needed, B is closed into A and C is then opened.
                            for (; openGroups.Count > groupIndex; )
                                CloseGroup(openGroups, target);

                            // Each newly opened group gets a canvas the full size and DPI of the
                            // PSD, matching the coordinates frames are drawn at.
                            foreach (var group in nextGroups.Skip(groupIndex))
                                openGroups.Add(new GroupContainer { Group = group, Container = new GraphicsContainer(reader.Width, reader.Height, reader.DpiX, reader.DpiY) });


                            // The frame is drawn into the innermost open group, or straight into
                            // the target when no group is open.
                            using (var gr = (openGroups.Count > 0 ? openGroups[openGroups.Count - 1].Container : target).GetGraphics())
                            {
                                // Adds the vector masks of ancestors as clipping paths. The walk
                                // starts at the parent for text frames and at the grandparent for
                                // other frames.
                                for (var parentFrame = frame.Type == FrameType.Text ? frame.Parent : (frame.Parent != null ? frame.Parent.Parent : null); parentFrame != null; parentFrame = parentFrame.Parent)
                                {
                                    if (parentFrame.VectorMask != null)
                                    {
                                        gr.ClippingPaths.Add(parentFrame.VectorMask);
                                    }
                                }

                                ApplyMasks(currentLayerContainer, reader, frame, i, gr);
                            }
                        }
                    }
                }

                // After the last frame, all groups still open are composited outward into the
                // target.
                for (; openGroups.Count > 0;)
                    CloseGroup(openGroups, target);
            }
            finally
            {
                // On the normal path the list is already empty here; on an exception this disposes
                // the canvases that are still open.
                foreach (var group in openGroups)
                    group.Container.Dispose();
            }
        }

        /// <summary>
        /// Returns the parent groups of the frame, outermost first, that need their own container.
        /// </summary>
        private static List<PsdFrame> GetGroupsWithOwnContainer(PsdFrame frame, Dictionary<int, bool> ownContainer)
        {
            // Walks from the parent outward and inserts at the front, so the list runs outermost
            // to innermost, matching openGroups.
            var result = new List<PsdFrame>();
            for (var group = frame.Parent; group != null; group = group.Parent)
            {
                if (!ownContainer.TryGetValue(group.LayerID, out var needsOwnContainer))
                    ownContainer[group.LayerID] = needsOwnContainer = NeedsOwnContainer(group);

                if (needsOwnContainer)
                    result.Insert(0, group);
            }
            return result;
        }

        private static bool NeedsOwnContainer(PsdFrame group)
        {
            // A group with non-default opacity, blend mode or a layer mask must be composed as a whole.
            if (group.Opacity < 1 || ConvertBlendMode(group.BlendMode) != Transforms.BlendMode.Normal)
                return true;

            // The mask is only tested for presence and is disposed straight away. CloseGroup
            // fetches it again when it composites the group.
            using (var mask = GetGroupLayerMask(group))
                return mask != null;
        }

        private static Bitmap GetGroupLayerMask(PsdFrame group)
        {
            var mask = group.GetLayerMask();
            // A mask with every byte zero is treated as no mask. It is disposed here, and the
            // caller disposes any mask that is returned.
            if (mask != null && IsAllBlack(mask))
            {
                mask.Dispose();
                return null;
            }
            return mask;
        }

        /// <summary>
        /// The mask must be deleted if all its pixels nullify the group.
        /// </summary>
        private static bool IsAllBlack(Bitmap mask)
        {
            // Row length in bytes is the bit width rounded up to a whole byte, so stride padding
            // is never read. For example, 101 pixels at 8 bits give 101 bytes, and at 1 bit give
            // (101+7)/8 = 13.
            var scanBytesWidth = (mask.Width * mask.PixelFormat.Size + 7) / 8;
            var scanBytes = new byte[scanBytesWidth];
            for (var y = 0; y < mask.Height; y++)
            {
                // Each row is copied from unmanaged pixel memory at Scan0 plus y times Stride.
                Marshal.Copy((IntPtr)(mask.Scan0.ToInt64() + (long)y * mask.Stride), scanBytes, 0, scanBytesWidth);
                for (var x = 0; x < scanBytesWidth; x++)
                {
                    if (scanBytes[x] != 0)
                        return false;
                }
            }
            // Every byte of every row is zero, including the case of a bitmap with no rows.
            return true;
        }

        private static void CloseGroup(List<GroupContainer> openGroups, GraphicsContainer target)
        {
            // Pops the innermost group and draws its canvas into the next outer open group, or
            // into the target, using the group's blend mode and opacity.
            var groupContainer = openGroups[openGroups.Count - 1];
            openGroups.RemoveAt(openGroups.Count - 1);
            var parent = openGroups.Count > 0 ? openGroups[openGroups.Count - 1].Container : target;
            using (var groupContent = groupContainer.Container)
            using (var g = parent.GetGraphics())
            using (var mask = GetGroupLayerMask(groupContainer.Group))
            {
                g.BlendMode = ConvertBlendMode(groupContainer.Group.BlendMode);
                g.Opacity = groupContainer.Group.Opacity;
                // Without a usable mask, the group canvas is drawn directly. Otherwise the mask is
                // placed at the group's offset on a canvas-sized black bitmap and applied as a
                // soft mask.
                if (mask == null)
                {
                    g.DrawContainer(groupContent, 0, 0);
                }
                else
                {
                    using (var fittedMask = FitMask(mask, groupContainer.Group.X, groupContainer.Group.Y, (int)groupContent.Width, (int)groupContent.Height))
                    {
                        DrawWithSoftMask(groupContent, fittedMask, g);
                    }
                }
            }
        }

        /// <summary>
        /// Creates <see cref="GraphicsContainer"/> out of the <see cref="PsdFrame"/> either
        /// using <see cref="FontResolver"/> or <see cref="FrameCallback"/> (if it is not Null).
        /// </summary>
        private GraphicsContainer CreateContainer(PsdFrame frame)
        {
            if (frame == null)
                throw new ArgumentNullException("frame");

            // Frame-type entries, and text frames whose Text is null or empty, produce no
            // container.
            if (!HasContent(frame))
                return null;

            // FrameCallback, when set, takes over completely and RenderFrame is not called.
            return FrameCallback != null
                ? FrameCallback(this, frame)
                : RenderFrame(frame, FontResolver.FontRegistry);
        }

        private GraphicsContainer RenderText(PsdTextFrame frame)
        {
            // CreateText is passed as a delegate, so StringCallback and TextCallback are consulted
            // from inside frame.RenderText. It may yield null for blank text.
            return frame.RenderText(FontResolver.FontRegistry, () => CreateText(frame));
        }

        private GraphicsContainer RenderShape(PsdShapeFrame frame)
        {
            if (frame == null)
                throw new ArgumentNullException("frame");

            var shapeData = CreateShapeData(frame);

            // The container reaches from the origin to the far edge of the path, plus the extra
            // border. For example, bounds X=10 and Width=100 with a border of 4 give a width of
            // 114. The int cast truncates.
            var bounds = shapeData.Path.GetBounds();
            var borderSize = frame.GetExtraBorderSize();
            if (shapeData.Pen != null)
                borderSize += UnitConverter.ConvertUnitsToPixels(frame.DpiX, shapeData.Pen.Width, Unit.Point);

            var container = new GraphicsContainer((int)(bounds.X + bounds.Width + borderSize),
                (int)(bounds.Y + bounds.Height + borderSize), frame.DpiX, frame.DpiY);
            using (var gr = container.GetGraphics())
            {
                if (shapeData.ClippingPath != null)
                    gr.ClippingPaths.Add(shapeData.ClippingPath);

                // The drop shadow is drawn before the fill and the stroke, so it lies beneath
                // them. The fill comes before the stroke, so the outline stays on top.
                gr.DrawDropShadow(frame, shapeData);

                if (shapeData.Brush != null)
                    gr.FillPath(shapeData.Brush, shapeData.Path);

                if (shapeData.Pen != null)
                    gr.DrawPath(shapeData.Pen, shapeData.Path);
            }

            return container;
        }

        private GraphicsContainer RenderFrame(PsdFrame frame, FontRegistry fontRegistry)
        {
            if (frame == null)
                throw new ArgumentNullException("frame");

            // Text and shape frames go to their dedicated renderers. Set and SmartObject frames
            // may go to FrameCallback. Every other type is converted directly.
            if (frame.Type == FrameType.Text)
                return RenderText((PsdTextFrame)frame);

            if (frame.Type == FrameType.Shape)
                return RenderShape((PsdShapeFrame)frame);

            // Other frames such as raster layers are neither Set nor SmartObject and are
            // converted directly below.
            if (frame.Type == FrameType.Set || frame.Type == FrameType.SmartObject)
            {
                return FrameCallback != null
                           ? FrameCallback(this, frame)
                           : frame.ToGraphicsContainer(fontRegistry);
            }

            return frame.ToGraphicsContainer(fontRegistry);
        }

        private ShapeData CreateShapeData(PsdShapeFrame frame)
        {
            if (frame == null)
                throw new ArgumentNullException("psdTextFrame");

            // ShapeCallback, when set, fully replaces the default ShapeData built from the frame.
            return ShapeCallback != null ? ShapeCallback(this, frame) : new ShapeData(frame);
        }

        private Text CreateText(PsdTextFrame psdTextFrame)
        {
            if (psdTextFrame == null)
                throw new ArgumentNullException("psdTextFrame");

            var text = string.Empty;
            if (StringCallback != null)
                text = StringCallback(this, psdTextFrame);
            else
                text = psdTextFrame.GetFormattedText();

            // Null or whitespace text ends here with null, before TextCallback and the font check.
            if (string.IsNullOrWhiteSpace(text))
                return null;

            if (TextCallback != null)
                return TextCallback(this, psdTextFrame, text);

            // A missing frame-level font throws only when the registry has no fallback fonts. Span
            // fonts are not checked here.
            if (!FontResolver.Find(psdTextFrame.FontName) &&  FontResolver.FontRegistry.FallbackFonts.Count == 0)
                throw new FontMissingException(psdTextFrame.FontName);

            // ConvertToText supplies the frame's formatting, and String is then replaced with the
            // text chosen above, which may come from StringCallback.
            var t = psdTextFrame.ConvertToText(FontResolver.FontRegistry);
            t.String = text;
            return t;
        }

        private static void WriteToStream(GraphicsContainer content, Stream outStream, WriterSettings writerSettings, FontRegistry fontRegistry, PixelFormat psdPixelFormat)
        {
            using (var writer = ImageWriter.Create(outStream, writerSettings))
            {
                // PDF output gets one page the size and DPI of the content and is drawn through
                // its own graphics with the font registry.
                var pdfWriter = writer as PdfWriter;
                if (pdfWriter != null)
                {
                    pdfWriter.AddPage(content.Width, content.Height, content.DpiX, content.DpiY);
                    using (var pdfGraphics = pdfWriter.GetGraphics())
                    {
                        pdfGraphics.FontRegistry = fontRegistry;
                        pdfGraphics.DrawContainer(content, 0, 0);
                    }
                }
                else
                {
                    // An unknown preferred format falls back to the PSD's format, with alpha added
                    // if it has none.
                    var outPixelFormat = content.GetPreferredPixelFormat();
                    if (outPixelFormat == PixelFormat.FormatUnknown)
                        outPixelFormat = psdPixelFormat.HasAlpha ? psdPixelFormat : PixelFormat.AddAlpha(psdPixelFormat);
                    var outProfile = content.GetPreferredColorProfile(outPixelFormat.ColorSpace);
                    // Alpha is dropped only when the writer rejects the format with alpha and
                    // accepts it without. Otherwise the format is kept as is.
                    if (!writer.IsPixelFormatSupported(outPixelFormat) && writer.IsPixelFormatSupported(GraphicsMill.PixelFormat.DiscardAlpha(outPixelFormat)))
                        outPixelFormat = GraphicsMill.PixelFormat.DiscardAlpha(outPixelFormat);
                    // The generator starts from a transparent background and renders the content
                    // with the chosen color profile and fonts.
                    using (var generator = new ImageGenerator(content, outPixelFormat,  RgbColor.Transparent) { ColorProfile = outProfile, FontRegistry = fontRegistry })
                    {
                        Pipeline.Run(generator + writer);
                    }
                }
            }
        }

        private static WriterSettings CreateWriterSettings(string path)
        {
            // The extension is lowercased so .JPG and .jpg both match. A path with no extension
            // reaches the default branch and throws.
            switch (System.IO.Path.GetExtension(path).ToLower(System.Globalization.CultureInfo.CurrentCulture))
            {
                case ".jpg":
                case ".jpeg":
                    // JPEG output uses quality 85. TIFF and PDF use Packbits compression, and PNG
                    // uses default settings.
                    return new JpegSettings(85);
                case ".tiff":
                case ".tif":
                    return new TiffSettings(CompressionType.Packbits);
                case ".pdf":
                    return new PdfSettings(CompressionType.Packbits);
                case ".png":
                    return new PngSettings();
                default:
                    throw new ArgumentException("Unsupported file extension.");
            }
        }

        private static bool IsVisible(PsdFrame frame)
        {
            // Climbs the parents while each is visible, so the result is false when the frame or
            // any ancestor is hidden.
            while (frame.IsVisible && frame.Parent != null)
                frame = frame.Parent;
            return frame.IsVisible;
        }

        private static bool HasContent(PsdFrame frame)
        {
            return frame.Type != FrameType.Frame && !(frame.Type == FrameType.Text && string.IsNullOrEmpty(((PsdTextFrame)frame).Text));
        }

        /// <summary>
        /// Pairs an open group frame with the PSD-sized canvas its layers are drawn into until
        /// CloseGroup composites it.
        /// </summary>
        private sealed class GroupContainer
        {
            public PsdFrame Group;
            public GraphicsContainer Container;
        }
    }
}

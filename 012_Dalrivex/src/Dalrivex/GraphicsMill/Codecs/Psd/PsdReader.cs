/*
 * Reads a layered image and exposes its layers as a flat list, as a nested tree and as spot
 * channels. MergeLayers builds one image from the layers: it reuses the stored merged image when
 * that image's pixel format matches the reader's, and otherwise blends each visible layer onto a
 * transparent canvas in a pipeline. CheckFeatures compares the features each layer and the
 * document use against an allowed set, and can turn each disallowed one into a readable message.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Resources;
using System.Reflection;
using Dalrivex.GraphicsMill.Codecs.Psd;
using Dalrivex.GraphicsMill.Transforms;
using System.Collections;
using Dalrivex.GraphicsMill.Codecs;

namespace Dalrivex.GraphicsMill.Codecs.Psd
{
    public sealed partial class PsdReader : ImageReader
    {
        GroupedFrameCollection _psdFrames;
        PlainFrameCollection _planeFrames;
        SpotChannelCollection _spotChannels;

        HashSet<PsdFeature> _features;
        public GroupedFrameCollection GroupedFrames
        {
            get
            {
                // When the reader is no longer open, the cached collection is disposed and
                // dropped. This getter and the two below therefore return null after the reader
                // closes.
                if (!IsOpened && _psdFrames != null)
                {
                    ((IDisposable)_psdFrames).Dispose();
                    _psdFrames = null;
                }

                return _psdFrames;
            }
        }

        public PlainFrameCollection Frames
        {
            get
            {
                if (!IsOpened && _planeFrames != null)
                {
                    if (_planeFrames is IDisposable)
                        ((IDisposable)_planeFrames).Dispose();
                    _planeFrames = null;
                }

                return _planeFrames;
            }
        }

        public SpotChannelCollection SpotChannels
        {
            get
            {
                if (!IsOpened && _spotChannels != null)
                {
                    if (_spotChannels is IDisposable)
                        ((IDisposable)_spotChannels).Dispose();
                    _spotChannels = null;
                }

                return _spotChannels;
            }
        }

        public Bitmap MergeLayers()
        {
            Bitmap b = new Bitmap();
            MergeLayers(b);
            return b;
        }

        public void MergeLayers(PipelineElement receiver)
        {
            ValidateState();

            if (receiver == null)
            {
                throw new ArgumentNullException("receiver");
            }

            // Fast path: the file's own merged image goes straight to the receiver, but only when
            // its pixel format equals the reader's. Otherwise the layers are composited.
            if (MergedImageFrame != null && MergedImageFrame.PixelFormat == PixelFormat)
            {
                Pipeline.Run((PipelineElement)(this.MergedImageFrame) + receiver);
            }
            else
            {
                // The canvas is Width by Height and filled with transparent colour. Each blender
                // added after it draws one layer on top, so layers stack in Frames index order.
                ImageGenerator generator = new ImageGenerator(Width, Height, PixelFormat, RgbColor.Transparent);
                Pipeline pipeline = new Pipeline();
                pipeline.Add(generator);

                List<ScaleAlpha> scaleAlphaList = new List<ScaleAlpha>();
                try
                {
                    for (int i = 0; i < this.Frames.Count; i++)
                    {
                        PsdFrame frame = (PsdFrame)this.Frames[i];
                        // Hidden layers, groups and layers of unknown type add nothing to the
                        // composite.
                        if (!frame.IsVisible) continue;

                        if (FrameType.Group != frame.Type && FrameType.Unknown != frame.Type)
                        {
                            Transforms.BlendMode blendMode = Transforms.BlendMode.Normal;
                            // Modes from Normal through Hue map by offset, so the mode three past
                            // Normal becomes integer 3 of Transforms.BlendMode. Both enums must
                            // keep those modes in the same order. LinearBurn is mapped by name,
                            // and any other mode falls back to Normal.
                            if (frame.BlendMode >= BlendMode.Normal && frame.BlendMode <= BlendMode.Hue)
                            {
                                blendMode = (Transforms.BlendMode)((int)frame.BlendMode - (int)BlendMode.Normal);
                            }
                            else
                            {
                                blendMode = frame.BlendMode == BlendMode.LinearBurn ? Transforms.BlendMode.LinearBurn : blendMode;
                            }

                            Pipeline internalPipeline = new Pipeline();
                            internalPipeline.Add(frame);
                            // Opacity below 1 adds a ScaleAlpha step built from that opacity. Each
                            // ScaleAlpha is recorded so the finally block disposes it even if the
                            // run throws.
                            if (frame.Opacity < 1)
                            {
                                ScaleAlpha tmpScaleAlpha = new ScaleAlpha(frame.Opacity);
                                internalPipeline.Add(tmpScaleAlpha);
                                scaleAlphaList.Add(tmpScaleAlpha);
                            }

                            Blender blender = new Blender(blendMode, internalPipeline);

                            blender.X = frame.X;
                            blender.Y = frame.Y;

                            pipeline.Add(blender);
                        }
                    }

                    pipeline.Add(receiver);
                    pipeline.Run();
                    // The receiver belongs to the caller, so it is taken out before
                    // DisposeAllElements disposes what remains in the pipeline.
                    pipeline.Remove(receiver);

                    pipeline.DisposeAllElements();
                }
                finally
                {
                    for (int i = 0; i < scaleAlphaList.Count; i++)
                    {
                        if (scaleAlphaList[i] != null)
                        {
                            ((IDisposable)scaleAlphaList[i]).Dispose();
                        }
                    }
                }
            }

            // Keeps the reader reachable until the pipelines have finished with its frames.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns true only when no layer feature and no document feature falls outside
        /// expectedFeatures. A null output returns false at the first disallowed feature without
        /// building text. Example: with A allowed and a layer using A and B, B's message is
        /// collected and the result is false.
        /// </summary>
        public bool CheckFeatures(IEnumerable<PsdFeature> expectedFeatures, ref string output, ResourceManager resourceManager)
        {
            ValidateState();

            bool temp = true;
            HashSet<PsdFeature> allowedFeatures = new HashSet<PsdFeature>(expectedFeatures);

            
            HashSet<PsdFeature> exceptedFeatures = new HashSet<PsdFeature>();
            HashSet<string> errorsArray = new HashSet<string>();
                        
            foreach (PsdFrame frame in this.Frames)
            {
                HashSet<PsdFeature> exceptedFeatures2 = new HashSet<PsdFeature>(frame.Features);

                exceptedFeatures2.ExceptWith(allowedFeatures);
                
                if (exceptedFeatures2.Count != 0 && output == null)
                {
                    GC.KeepAlive(this);

                    return false;
                }

                if (exceptedFeatures2.Count != 0)
                {
                    foreach (PsdFeature except in exceptedFeatures2)
                    {
                        // The message is looked up by the feature's enum name, and its
                        // #LayerIndex# and #LayerName# placeholders are filled for this layer.
                        // errorsArray is a set, so identical messages are kept once.
                        string err = resourceManager.GetString(except.ToString());

                        err = err.Replace("#LayerIndex#", Convert.ToString(frame.Index));
                        err = err.Replace("#LayerName#", frame.Name);

                        errorsArray.Add(err);
                    }

                    temp = false;
                }
            }
            
            // The same check then runs on the reader's own Features, whose messages get no layer
            // placeholders.
            exceptedFeatures.UnionWith(Features);

            exceptedFeatures.ExceptWith(allowedFeatures);

            if (exceptedFeatures.Count != 0 && output == null)
            {
                GC.KeepAlive(this);

                return false;
            }

            if (exceptedFeatures.Count != 0)
            {
                    foreach (PsdFeature except in exceptedFeatures)
                    {
                        string err = resourceManager.GetString(except.ToString());

                        errorsArray.Add(err);                        
                    }
            
                temp = false;
            }

            // Messages are appended to whatever output already holds. HashSet order is
            // unspecified, so the order of the lines is not fixed.
            foreach (string error in errorsArray)
            {
                output += error + "\n";
            }

            GC.KeepAlive(this);
            
            return temp;
        }

        public bool CheckFeatures(IEnumerable<PsdFeature> expectedFeatures, ref string output)
        {
            // Messages come from the CheckPsdFeatures resources embedded in this assembly.
            ResourceManager objResourceManager = new ResourceManager("GraphicsMillNet.Resources.CheckPsdFeatures", System.Reflection.Assembly.GetExecutingAssembly());

            GC.KeepAlive(this);
            return this.CheckFeatures(expectedFeatures, ref output, objResourceManager);
        }

        public bool CheckFeatures(IEnumerable<PsdFeature> expectedFeatures)
        {
            ResourceManager objResourceManager;
            string tempStr = null;

            objResourceManager = new ResourceManager("GraphicsMillNet.Resources.CheckPsdFeatures", System.Reflection.Assembly.GetExecutingAssembly());

            // A non-null string makes the full check run. The messages gathered in it are dropped,
            // and only the result is returned.
            tempStr = "";
            GC.KeepAlive(this);
            return this.CheckFeatures(expectedFeatures, ref tempStr, objResourceManager);
        }
    }
}

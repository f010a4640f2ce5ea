using System;
using System.Collections.Generic;
using System.ComponentModel;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using NLog;
using Color = Dalrivex.GraphicsMill.Color;
using BlendMode = Dalrivex.DesignAtoms.Model.BlendMode;
using Item = Dalrivex.DesignAtoms.Model.Items.Item;
using ILogger = Dalrivex.DesignAtoms.Services.Logger.ILogger;
using PixelFormat = Dalrivex.DesignAtoms.Model.Color.PixelFormat;
using PointF = Dalrivex.DesignAtoms.Model.Math.PointF;
using RectangleF = System.Drawing.RectangleF;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    /// <summary>
    /// Base of every item handler: wraps one model item on a layer of a canvas, keeps its control
    /// points, permissions and tag, and draws it on a graphics of the imaging library.
    /// </summary>
    public abstract class ItemHandler : IDisposable
    {
        protected static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        protected readonly IConfiguration _configuration;
        protected readonly IFileCache _fileCache;
        protected readonly IColorManagement _colorManagement;
        protected readonly ILogger _ccLogger;
        protected readonly IGmColorConverter _gmColorConverter;

        private PointF[] _controlPoints = new PointF[0];
        private bool _disposed;

        protected ItemHandler(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement,
            ILogger ccLogger, IGmColorConverter gmColorConverter, Item item)
        {
            _configuration = configuration;
            _fileCache = fileCache;
            _colorManagement = colorManagement;
            _ccLogger = ccLogger;
            _gmColorConverter = gmColorConverter;
            Item = item;
            UniqueId = "vo" + Guid.NewGuid().ToString("N");
            Permissions = new Permission(true);

            if (item != null)
            {
                Permissions.NoPrint = item.VisualizationPermissions.NoPrint;
                Permissions.NoShow = item.VisualizationPermissions.NoShow;
                item.PropertyChanged += ItemOnPropertyChanged;
                item.TransformChanged += OnTransformChanged;
            }
        }

        /// <summary>
        /// The model item this handler draws.
        /// </summary>
        public Item Item { get; }

        /// <summary>
        /// The layer holding this handler; set when the handler is added to a layer.
        /// </summary>
        public Layer Layer { get; set; }

        /// <summary>
        /// The canvas of the layer, or null while the handler is on no layer.
        /// </summary>
        public ICanvas Canvas => Layer?.Canvas;

        /// <summary>
        /// The item's name.
        /// </summary>
        public string Name => Item?.Name;

        /// <summary>
        /// Output resolution of the canvas, or null while the handler is on no canvas.
        /// </summary>
        public float? TargetDpi => Canvas?.TargetDpi;

        /// <summary>
        /// The canvas colour profiles, or null while the handler is on no canvas.
        /// </summary>
        public ISourceColorProfiles SourceColorProfilesOrDefault => Canvas == null
            ? null
            : new SourceColorProfiles(Canvas.RgbColorProfile, Canvas.CmykColorProfile, Canvas.GrayscaleColorProfile);

        /// <summary>
        /// Raised when the handler changes the item's geometry itself.
        /// </summary>
        public event EventHandler Changed;

        public string UniqueId { get; set; }

        public object Tag { get; set; }

        public Permission Permissions { get; set; }

        public virtual PointF[] ControlPoints
        {
            get => _controlPoints;
            set => _controlPoints = value ?? new PointF[0];
        }

        public Transform Transform
        {
            get => Item.Transform;
            set => Item.Transform = value;
        }

        public BlendMode BlendMode
        {
            get => Item.BlendMode;
            set => Item.BlendMode = value;
        }

        public virtual bool Visible
        {
            get => Item.Visible;
            set => Item.Visible = value;
        }

        public virtual bool Locked
        {
            get => Item.Locked;
            set => Item.Locked = value;
        }

        /// <summary>
        /// True when the item has nothing to draw.
        /// </summary>
        public virtual bool IsEmpty => false;

        /// <summary>
        /// Minimal rectangle, in points, holding what the item draws.
        /// </summary>
        public abstract RectangleF Bounds { get; }

        /// <summary>
        /// Measures the item again after a change of its content; handlers of fixed size keep it.
        /// </summary>
        public virtual void UpdateSize()
        {
        }

        public virtual ItemHandlerData GetItemHandlerData()
        {
            return new ItemHandlerData(this);
        }

        public virtual string GetItemHandlerDataType()
        {
            return "ItemHandlerData";
        }

        /// <summary>
        /// The handler state as JSON of its handler data; setting it applies the data to this
        /// handler, and a null or empty string changes nothing.
        /// </summary>
        public string Data
        {
            get => CreateJsonSerializer().Serialize(GetItemHandlerData());
            set
            {
                if (string.IsNullOrEmpty(value))
                    return;

                var dataType = typeof(ItemHandlerData).Assembly.GetType(typeof(ItemHandlerData).Namespace + "." + GetItemHandlerDataType(), true);
                var data = (ItemHandlerData)CreateJsonSerializer().Deserialize(value, dataType);
                data.ApplyState(this);
            }
        }

        private Storage.JsonSerializer CreateJsonSerializer()
        {
            return new Storage.JsonSerializer(_configuration, _fileCache, _ccLogger, _colorManagement);
        }

        /// <summary>
        /// Draws the item on the graphics; vector layers are rasterized first when asked, and a
        /// compression value means PDF output.
        /// </summary>
        internal abstract void Draw(RenderingContext renderingContext, Dalrivex.GraphicsMill.AdvancedDrawing.Graphics graphics, IImageParams destImageParams,
            IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider,
            bool rasterizeVectorLayers, CompressionType? pdfCompression, bool isPreview, bool isSingleColorTargetContainer, bool isPdfRenderDeviceProfileEnabled);

        /// <summary>
        /// Folds a transform into the item's own geometry; handlers that keep the transform as is
        /// leave it.
        /// </summary>
        protected internal virtual void ApplyTransform(Transform transform)
        {
        }

        protected internal virtual void OnTransformChanged(object sender, EventArgs e)
        {
        }

        protected virtual void ItemOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == nameof(Model.Items.Item.VisualizationPermissions))
            {
                Permissions.NoPrint = Item.VisualizationPermissions.NoPrint;
                Permissions.NoShow = Item.VisualizationPermissions.NoShow;
            }
        }

        /// <summary>
        /// Centre the item rotates about, at the given resolution.
        /// </summary>
        protected internal virtual PointF GetDrawingRotationCenter(float dpi = 72)
        {
            var bounds = Bounds;
            var scale = dpi / 72f;
            return new PointF((bounds.Left + bounds.Right) / 2f * scale, (bounds.Top + bounds.Bottom) / 2f * scale);
        }

        /// <summary>
        /// True unless the layer renders in grayscale or as a solid single colour.
        /// </summary>
        protected bool IsNormalRenderingType()
        {
            return Layer == null || Layer.RenderingType == RenderingType.Normal;
        }

        /// <summary>
        /// The single output colour of the layer (texture or spot colour containers), or black
        /// when the layer names none.
        /// </summary>
        protected Model.Color.Color GetSingleColorContainerOutputColor()
        {
            return Layer?.SingleOutputColor ?? Model.Color.RgbColors.Black;
        }

        /// <summary>
        /// Converts a colour into the destination pixel format with the rendering colour settings;
        /// on a normal layer the item opacity scales its alpha.
        /// </summary>
        protected Color GetDestinationColor(Color color, IColorProfilesProvider profilesProvider, IRenderingColorSettings colorSettings,
            PixelFormat? destinationPixelFormat, float opacity, bool renderOnPdf)
        {
            if (color == null)
                return null;

            if (!IsNormalRenderingType() && Layer.SingleOutputColor != null)
                color = _gmColorConverter.ToGmColor(Layer.SingleOutputColor, profilesProvider);

            var destinationColor = _colorManagement.ConvertColor(color, colorSettings, destinationPixelFormat, renderOnPdf);

            // The converter hands back the colour it was given when no conversion is needed; the
            // caller disposes the result, so it gets a copy of its own.
            if (ReferenceEquals(destinationColor, color))
                destinationColor = (Color)color.Clone();

            return IsNormalRenderingType() && opacity < 1f
                ? destinationColor.ScaleAlpha(System.Math.Max(0f, opacity))
                : destinationColor;
        }

        /// <summary>
        /// A shallow copy: the copy shares the item, layer and permissions of this handler.
        /// </summary>
        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        protected void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing && Item != null)
            {
                Item.PropertyChanged -= ItemOnPropertyChanged;
                Item.TransformChanged -= OnTransformChanged;
            }

            _disposed = true;
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Model;
using Newtonsoft.Json.Linq;

namespace Dalrivex.DesignAtoms.Canvas
{
    /// <summary>
    /// Serializable state of a canvas: its workspace, screen and font settings, and layer by
    /// layer the data of each item handler with the name of its data type.
    /// </summary>
    public class CanvasData
    {
        public CanvasData()
        {
        }

        public CanvasData(Canvas canvas)
        {
            WorkspaceWidth = canvas.WorkspaceWidth;
            WorkspaceHeight = canvas.WorkspaceHeight;
            ScreenXDpi = canvas.ScreenXDpi;
            ScreenYDpi = canvas.ScreenYDpi;
            TargetDpi = canvas.TargetDpi;
            MinFontSize = canvas.MinFontSize;
            MaxFontSize = canvas.MaxFontSize;
            MinLeading = canvas.MinLeading;
            MaxLeading = canvas.MaxLeading;
            Zoom = canvas.Zoom;
            MultipleSelectionEnabled = canvas.MultipleSelectionEnabled;
            MouseMoveTimeout = canvas.MouseMoveTimeout;
            DisableSmoothing = canvas.DisableSmoothing;
            Tags = new Dictionary<string, object>(canvas.Tags);
            Layers = canvas.Layers.Select(layer => new LayerData
            {
                Visible = layer.Visible,
                RenderingType = layer.RenderingType,
                HandlerDataTypes = layer.ItemHandlers.Select(handler => handler.GetItemHandlerDataType()).ToArray(),
                HandlerData = layer.ItemHandlers.Select(handler => handler.Data).ToArray()
            }).ToArray();
        }

        public float WorkspaceWidth { get; set; }

        public float WorkspaceHeight { get; set; }

        public float ScreenXDpi { get; set; }

        public float ScreenYDpi { get; set; }

        public float? TargetDpi { get; set; }

        public float? MinFontSize { get; set; }

        public float? MaxFontSize { get; set; }

        public float? MinLeading { get; set; }

        public float? MaxLeading { get; set; }

        public float Zoom { get; set; }

        public bool MultipleSelectionEnabled { get; set; }

        public int MouseMoveTimeout { get; set; }

        public bool DisableSmoothing { get; set; }

        public Dictionary<string, object> Tags { get; set; }

        public LayerData[] Layers { get; set; }

        /// <summary>
        /// Restores the settings; handlers are built from items, so the stored handler data goes
        /// back to the handlers of the canvas with the same unique ids, layer by layer.
        /// </summary>
        public void ApplyState(Canvas canvas)
        {
            canvas.WorkspaceWidth = WorkspaceWidth;
            canvas.WorkspaceHeight = WorkspaceHeight;
            canvas.ScreenXDpi = ScreenXDpi;
            canvas.ScreenYDpi = ScreenYDpi;
            canvas.TargetDpi = TargetDpi;
            canvas.MinFontSize = MinFontSize;
            canvas.MaxFontSize = MaxFontSize;
            canvas.MinLeading = MinLeading;
            canvas.MaxLeading = MaxLeading;
            canvas.Zoom = Zoom;
            canvas.MultipleSelectionEnabled = MultipleSelectionEnabled;
            canvas.MouseMoveTimeout = MouseMoveTimeout;
            canvas.DisableSmoothing = DisableSmoothing;

            canvas.Tags.Clear();
            foreach (var tag in Tags ?? new Dictionary<string, object>())
                canvas.Tags[tag.Key] = tag.Value;

            var layers = Layers ?? new LayerData[0];
            for (var i = 0; i < layers.Length && i < canvas.Layers.Count; i++)
            {
                var layer = canvas.Layers[i];
                layer.Visible = layers[i].Visible;
                layer.RenderingType = layers[i].RenderingType;

                foreach (var handlerData in layers[i].HandlerData ?? new string[0])
                {
                    var id = (string)JObject.Parse(handlerData)["ID"];
                    var handler = layer.ItemHandlers.FirstOrDefault(h => h.UniqueId == id);
                    if (handler != null)
                        handler.Data = handlerData;
                }
            }
        }

        /// <summary>
        /// One layer: whether it shows, how it renders, and its handlers' data in order.
        /// </summary>
        public class LayerData
        {
            public bool Visible { get; set; }

            public RenderingType RenderingType { get; set; }

            public string[] HandlerDataTypes { get; set; }

            public string[] HandlerData { get; set; }
        }
    }
}

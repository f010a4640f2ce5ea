using System.Collections.ObjectModel;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Model;

namespace Dalrivex.DesignAtoms.Canvas
{
    /// <summary>
    /// One layer of a canvas: item handlers drawn in order, with the rendering type of the
    /// container it was built from.
    /// </summary>
    public class Layer
    {
        private ICanvas _canvas;

        public Layer()
        {
            ItemHandlers = new ItemHandlerCollection(this);
            Visible = true;
            RenderingType = RenderingType.Normal;
        }

        public ItemHandlerCollection ItemHandlers { get; private set; }

        public bool Visible { get; set; }

        /// <summary>
        /// Grayscale and solid layers draw their items without opacity.
        /// </summary>
        public RenderingType RenderingType { get; set; }

        /// <summary>
        /// The one colour a texture or spot colour container prints in; null for full colour.
        /// </summary>
        public Model.Color.Color SingleOutputColor { get; set; }

        public ICanvas Canvas
        {
            get { return _canvas; }
            internal set { _canvas = value; }
        }
    }

    /// <summary>
    /// Layers of a canvas; a layer added here takes the canvas.
    /// </summary>
    public class LayerCollection : Collection<Layer>
    {
        private readonly ICanvas _canvas;

        public LayerCollection(ICanvas canvas)
        {
            _canvas = canvas;
        }

        protected override void InsertItem(int index, Layer item)
        {
            item.Canvas = _canvas;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, Layer item)
        {
            this[index].Canvas = null;
            item.Canvas = _canvas;
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Canvas = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var layer in this)
                layer.Canvas = null;
            base.ClearItems();
        }
    }

    /// <summary>
    /// Item handlers of a layer; a handler added here takes the layer.
    /// </summary>
    public class ItemHandlerCollection : Collection.Collection<ItemHandler>
    {
        private readonly Layer _layer;

        public ItemHandlerCollection(Layer layer)
        {
            _layer = layer;
        }

        protected override void InsertItem(int index, ItemHandler item)
        {
            item.Layer = _layer;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, ItemHandler item)
        {
            this[index].Layer = null;
            item.Layer = _layer;
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Layer = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var itemHandler in this)
                itemHandler.Layer = null;
            base.ClearItems();
        }
    }
}

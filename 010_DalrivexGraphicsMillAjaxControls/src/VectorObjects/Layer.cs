using System.Collections.ObjectModel;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    /// <summary>
    /// One layer of a canvas; objects added to it are placed on the layer's canvas.
    /// </summary>
    public class Layer
    {
        private ICanvas _canvas;

        public Layer()
        {
            VObjects = new VObjectCollection(this);
        }

        public VObjectCollection VObjects { get; private set; }

        public ICanvas Canvas
        {
            get { return _canvas; }
            internal set
            {
                _canvas = value;
                foreach (VObject vObject in VObjects)
                    vObject.Canvas = value;
            }
        }
    }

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
            foreach (Layer layer in this)
                layer.Canvas = null;
            base.ClearItems();
        }
    }

    public class VObjectCollection : Collection<VObject>
    {
        private readonly Layer _layer;

        public VObjectCollection(Layer layer)
        {
            _layer = layer;
        }

        protected override void InsertItem(int index, VObject item)
        {
            item.Canvas = _layer.Canvas;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, VObject item)
        {
            this[index].Canvas = null;
            item.Canvas = _layer.Canvas;
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Canvas = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (VObject vObject in this)
                vObject.Canvas = null;
            base.ClearItems();
        }
    }
}

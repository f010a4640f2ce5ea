using System;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    /// <summary>
    /// Serializable state of a canvas: the screen resolution and, layer by layer, each object's
    /// type name and JSON data.
    /// </summary>
    [Serializable]
    public class CanvasData
    {
        public float ScreenXDpi { get; set; }

        public string[][] VObjectTypes { get; set; }

        public string[][] VObjectData { get; set; }

        public CanvasData()
        {
        }

        public CanvasData(Canvas canvas) : this((CanvasSlim)canvas)
        {
        }

        public CanvasData(CanvasSlim canvas)
        {
            ScreenXDpi = canvas.ScreenXDpi;
            VObjectTypes = new string[canvas.Layers.Count][];
            VObjectData = new string[canvas.Layers.Count][];
            for (int i = 0; i < canvas.Layers.Count; i++)
            {
                VObjectCollection vObjects = canvas.Layers[i].VObjects;
                VObjectTypes[i] = new string[vObjects.Count];
                VObjectData[i] = new string[vObjects.Count];
                for (int j = 0; j < vObjects.Count; j++)
                {
                    VObjectTypes[i][j] = vObjects[j].GetType().FullName;
                    VObjectData[i][j] = vObjects[j].Data;
                }
            }
        }

        public void ApplyState(Canvas canvas)
        {
            ApplyState((CanvasSlim)canvas);
        }

        /// <summary>
        /// Replaces the canvas's layers with new objects built from the stored types and data.
        /// </summary>
        public void ApplyState(CanvasSlim canvas)
        {
            canvas.ScreenXDpi = ScreenXDpi;
            canvas.Layers.Clear();
            for (int i = 0; i < VObjectTypes.Length; i++)
            {
                Layer layer = new Layer();
                canvas.Layers.Add(layer);
                for (int j = 0; j < VObjectTypes[i].Length; j++)
                {
                    Type type = typeof(VObject).Assembly.GetType(VObjectTypes[i][j], true);
                    VObject vObject = (VObject)Activator.CreateInstance(type);
                    layer.VObjects.Add(vObject);
                    vObject.Data = VObjectData[i][j];
                }
            }
        }
    }
}

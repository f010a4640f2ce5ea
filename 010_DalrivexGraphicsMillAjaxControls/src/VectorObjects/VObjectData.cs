using Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Math;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    /// <summary>
    /// Compact data record of an object's state, sent to the browser as JSON; short property
    /// names keep the record small.
    /// </summary>
    public abstract class VObjectData
    {
        /// <summary>
        /// The transform.
        /// </summary>
        public Transform T { get; set; }

        /// <summary>
        /// The control points.
        /// </summary>
        public PointF[] P { get; set; }

        /// <summary>
        /// The permissions.
        /// </summary>
        public Permission Prm { get; set; }

        /// <summary>
        /// The preview file path.
        /// </summary>
        public string Prv { get; set; }

        protected VObjectData()
        {
        }

        protected VObjectData(VObject obj)
        {
            T = obj.Transform;
            P = obj.ControlPoints;
            Prm = obj.Permissions as Permission;
            Prv = obj.PreviewFileName;
        }

        public virtual void ApplyState(VObject obj)
        {
            obj.ControlPoints = P;
            obj.Transform = T;
            if (Prm != null)
                obj.Permissions = Prm;
            obj.PreviewFileName = Prv;
        }
    }

    public class BaseRectangleVObjectData : VObjectData
    {
        public BaseRectangleVObjectData()
        {
        }

        public BaseRectangleVObjectData(BaseRectangleVObject obj)
            : base(obj)
        {
        }
    }

    public class RectangleVObjectData : BaseRectangleVObjectData
    {
        /// <summary>
        /// Fill color in web form.
        /// </summary>
        public string FC { get; set; }

        /// <summary>
        /// Border color in web form.
        /// </summary>
        public string BC { get; set; }

        /// <summary>
        /// Border width in points.
        /// </summary>
        public float BW { get; set; }

        public RectangleVObjectData()
        {
        }

        public RectangleVObjectData(RectangleVObject obj)
            : base(obj)
        {
            FC = Common.ConvertToWebColor(obj.FillColor);
            BC = Common.ConvertToWebColor(obj.BorderColor);
            BW = obj.BorderWidth;
        }

        public override void ApplyState(VObject obj)
        {
            base.ApplyState(obj);
            RectangleVObject rectangle = (RectangleVObject)obj;
            rectangle.FillColor = Common.ParseWebColor(FC);
            rectangle.BorderColor = Common.ParseWebColor(BC);
            rectangle.BorderWidth = BW;
        }
    }
}

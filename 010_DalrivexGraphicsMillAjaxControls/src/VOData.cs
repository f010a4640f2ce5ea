/*
 * Flat transfer objects that copy a clip object's state into short-named properties and write it
 * back with ApplyState. ApplyState always runs the base class first and then sets its own fields.
 * TextVObjectData builds on the clip data and adds text, font and style settings, with the color
 * carried as a web color string.
 */
using System.Web.Services.Protocols;
using Dalrivex.GraphicsMill.AjaxControls.VectorObjects;
using Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Math;
namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    public class ClipVObjectData : RectangleVObjectData
    {
        public bool MkOClip { get; set; }
        public bool ClOSC { get; set; }
        public float[] Cl { get; set; }
        public Permission ClPrm { get; set; }
        public ClipVObjectData()
            : base()
        {
        }
        public ClipVObjectData(ClipVObject obj)
            : base(obj)
        {
            MkOClip = obj.MaskRegionOutOfClip;
            ClOSC = obj.ClipOnStopChange;
            // The cast assumes the object's permission is a Permission, which is the constructor's
            // default type.
            ClPrm = (Permission)obj.ClipPermissions;
            RotatedRectangleF rect = obj.Clip;
            // Same five-value order as the SVG clip attribute: center X, center Y, width, height,
            // angle. Null means no clip.
            Cl = rect != null ? new float[] { rect.CenterX, rect.CenterY, rect.Width, rect.Height, rect.Angle } : null;
        }
        public override void ApplyState(VObject obj)
        {
            base.ApplyState(obj);
            ClipVObject clipVo = (ClipVObject)obj;
            clipVo.MaskRegionOutOfClip = MkOClip;
            clipVo.ClipOnStopChange = ClOSC;
            // Goes through the setter, so OnChanged fires only when the reference differs.
            clipVo.ClipPermissions = ClPrm;
            // Rebuilds from indices 0 to 4. A null array clears the clip.
            clipVo.Clip = Cl != null ? new RotatedRectangleF(Cl[0], Cl[1], Cl[2], Cl[3], Cl[4]) : null;
        }
    }
    public class TextVObjectData : ClipVObjectData
    {
        public TextAlignment A { get; set; }
        public bool B { get; set; }
        public bool I { get; set; }
        public bool U { get; set; }
        public string Txt { get; set; }
        public string TC { get; set; }
        public float FS { get; set; }
        public string FN { get; set; }
        public TextVObjectData()
            : base()
        {
        }
        public TextVObjectData(TextVObject obj)
            : base(obj)
        {
            Txt = obj.Text;
            // Stored as a web color string and parsed back with Common.ParseWebColor in
            // ApplyState.
            TC = Common.ConvertToWebColor(obj.TextColor);
            FN = obj.FontName;
            FS = obj.FontSize;
            B = obj.Bold;
            I = obj.Italic;
            U = obj.Underline;
            A = obj.Alignment;
            T = obj.Transform;
            P = obj.ControlPoints;
        }
        public override void ApplyState(VObject obj)
        {
            base.ApplyState(obj);
            TextVObject textVo = (TextVObject)obj;
            textVo.Text = Txt;
            textVo.TextColor = Common.ParseWebColor(TC);
            textVo.FontName = FN;
            textVo.FontSize = FS;
            textVo.Bold = B;
            textVo.Italic = I;
            textVo.Underline = U;
            textVo.Alignment = A;
        }
    }
}

/*
 * Snapshot of a PSD image object's state that stores its original private cache file name next to
 * the base image data and writes it back when the state is applied.
 */
namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    public class PsdImageVObjectData : ImageVObjectData
    {
        public  PsdImageVObjectData()
        {
        }

        public PsdImageVObjectData(PsdImageVObject obj) :
            base(obj)
        {
            OPvtFN = obj.OriginalPrivateCacheFileName;
        }

        public string OPvtFN { get; set; }

        public override void ApplyState(VObject obj)
        {
            PsdImageVObject s = obj as PsdImageVObject;

            // Objects of other types skip this field but still receive the base state.
            if (s != null)
                s.OriginalPrivateCacheFileName = OPvtFN;
            base.ApplyState(obj);
        }

    }
}

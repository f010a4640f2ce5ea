using System;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    /// <summary>
    /// What the user may do with an object (or its clip) in the editor.
    /// </summary>
    public interface IPermission
    {
        bool AllowArbitraryResize { get; set; }

        bool AllowProportionalResize { get; set; }

        object Clone();
    }

    [Serializable]
    public class Permission : IPermission
    {
        /// <summary>
        /// Everything allowed; the JSON serializer needs this constructor.
        /// </summary>
        public Permission() : this(true)
        {
        }

        public Permission(bool allowAll)
        {
            AllowArbitraryResize = allowAll;
            AllowProportionalResize = allowAll;
        }

        public bool AllowArbitraryResize { get; set; }

        public bool AllowProportionalResize { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}

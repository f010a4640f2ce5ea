/*
 * Formats the L and A channels as text under the label GrayColor, with GC.KeepAlive holding the
 * instance until both properties are read.
 */
using System.Runtime.CompilerServices;
using System;
using System.Reflection;

namespace Dalrivex.GraphicsMill
{
    [DefaultMember("Item")]
    public sealed partial class GrayscaleColor : Color
    {
        public override string ToString()
        {
            string result = "GrayColor ["
                + "L=" + this.L.ToString() + ", "
                + "A=" + this.A.ToString()
                + "]";
            System.GC.KeepAlive(this);
            return result;
        }
    }
}

/*
 * Formats the L and A channels as text under the label Gray16Color rather than the class name,
 * keeping the instance reachable until both are read.
 */
using System.Runtime.CompilerServices;
using System;
using System.Reflection;

namespace Dalrivex.GraphicsMill
{
    [DefaultMember("Item")]
    public sealed partial class Grayscale16Color : Color
    {
        public override string ToString()
        {
            string result = "Gray16Color ["
                + "L=" + this.L.ToString() + ", "
                + "A=" + this.A.ToString()
                + "]";
            System.GC.KeepAlive(this);
            return result;
        }
    }
}

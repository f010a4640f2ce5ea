/*
 * Formats the Lab16 channels as text, printing A and B as lowercase a and b and alpha as Alpha so
 * the two stay apart; GC.KeepAlive holds the instance until all are read.
 */
using System.Runtime.CompilerServices;
using System;
using System.Reflection;

namespace Dalrivex.GraphicsMill
{
    [DefaultMember("Item")]
    public sealed partial class Lab16Color : Color
    {
        public override string ToString()
        {
            string result = "Lab16Color ["
                + "L=" + this.L.ToString() + ", "
                + "a=" + this.A.ToString() + ", "
                + "b=" + this.B.ToString() + ", "
                + "Alpha=" + this.Alpha.ToString()
                + "]";
            System.GC.KeepAlive(this);
            return result;
        }
    }
}

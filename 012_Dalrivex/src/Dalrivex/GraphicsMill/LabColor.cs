/*
 * Formats a Lab color as bracketed text listing its L, a, b and Alpha values in that order,
 * separated by commas.
 */
using System;
using System.Drawing;
using System.Reflection;

namespace Dalrivex.GraphicsMill {
  [DefaultMember("Item")]
  public sealed partial class LabColor : Color {
    public sealed override String ToString() {
      String tempString;
      tempString = "LabColor [";
      tempString = tempString + ("L=" + this.L.ToString()) + ", ";
      tempString = tempString + ("a=" + this.A.ToString()) + ", ";
      tempString = tempString + ("b=" + this.B.ToString()) + ", ";
      tempString = tempString + ("Alpha=" + this.Alpha.ToString());
      tempString = tempString + "]";
      // Keeps the instance reachable until all four values have been read.
      GC.KeepAlive(this);
      return tempString;
    }
  }
}

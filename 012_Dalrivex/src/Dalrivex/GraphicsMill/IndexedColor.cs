/*
 * Formats an indexed color as bracketed text that shows only its Index value.
 */
using System;
using System.Reflection;

namespace Dalrivex.GraphicsMill {
  [DefaultMember("Item")]
  public sealed partial class IndexedColor : Color {
    public sealed override String ToString() {
      String tempString;
      tempString = "IndexedColor [";
      tempString = tempString + ("Index=" + this.Index.ToString());
      tempString = tempString + "]";
      // Keeps this instance reachable until Index has been read and the text is built.
      GC.KeepAlive(this);
      return tempString;
    }
  }
}

/*
 * Holds a spot color as an ink plus a byte tint and a byte alpha, all read-only; its text form,
 * equality and hashing all take the ink into account.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill {
  [DefaultMember("Item")]
  public sealed partial class SpotColor : Color {
internal Ink _ink;
internal Byte _tint;
internal Byte _alpha;
public Ink Ink { 
get { return this._ink; }}
public Byte Tint { 
get { return this._tint; }}
public Byte Alpha { 
get { return this._alpha; }}
    public sealed override String ToString() {
      String tempString;
      tempString = "SpotColor [";
      // Shows the ink by its name; a tint of 128 and an alpha of 255 give "SpotColor [Name=...,
      // Tint=128, Alpha=255]".
      tempString = tempString + ("Name=" + this._ink.Name.ToString()) + ", ";
      tempString = tempString + ("Tint=" + this._tint.ToString()) + ", ";
      tempString = tempString + ("Alpha=" + this._alpha.ToString());
      tempString = tempString + "]";
      GC.KeepAlive(this);
      return tempString;
    }

    public sealed override Int32 GetHashCode() {
      Int32 hash = 0;
      // XORs the ink's hash with the value of ToInt32(), so both feed the result.
      hash = hash ^ (this._ink.GetHashCode());
      hash = hash ^ (this.ToInt32());
      return hash;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public sealed override Boolean Equals(Object obj) {
      Boolean res = false;
      // Two colors are equal only when the base comparison accepts obj and both inks compare
      // equal.
      if(base.Equals(obj)) {
        if(this._ink.Equals(((SpotColor) obj)._ink)) {
          res = true;
        }
      } else {
        res = false;
      }

      GC.KeepAlive(this);
      return res;
    }


  }
}

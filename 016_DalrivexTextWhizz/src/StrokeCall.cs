/*
 * Declares a fixed 32-byte struct whose only field is one long.
 */
using System.Runtime.InteropServices;

namespace Dalrivex.TextWhizz
{
   /// <summary>
   /// Size pads the struct to 32 bytes, beyond its single 8-byte field.
   /// </summary>
   [StructLayout(LayoutKind.Sequential, Size = 32)]
   unsafe internal struct StrokeCall
    {
        /// <summary>
        /// Being a long, this field gives the struct eight-byte natural alignment.
        /// </summary>
        private long alignment;
    }
}

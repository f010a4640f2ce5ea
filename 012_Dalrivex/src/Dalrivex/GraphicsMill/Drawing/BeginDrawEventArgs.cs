/*
 * Event data with no members; its internal constructor lets only this assembly create instances.
 */
using System;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    public sealed class BeginDrawEventArgs : EventArgs
    {
        internal BeginDrawEventArgs()
        {
        }
    }
}

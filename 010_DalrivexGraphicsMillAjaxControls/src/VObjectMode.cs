/*
 * Declares a two-member enum numbered from 1, so the default value 0 matches neither member.
 */
using Dalrivex.GraphicsMill;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    public enum VObjectMode { 
        Creating = 1, 
        Created = 2
    }
}

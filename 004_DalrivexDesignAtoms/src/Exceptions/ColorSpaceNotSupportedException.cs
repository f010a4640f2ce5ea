/*
 * A NotSupportedException subtype raised with a message for an unsupported color space.
 */
using System;

namespace Dalrivex.DesignAtoms.Exceptions
{
    public class ColorSpaceNotSupportedException : NotSupportedException
    {
        public ColorSpaceNotSupportedException(string message) : base(message)
        {
            
        }
    }
}

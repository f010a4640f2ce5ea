/*
 * A plain message-only exception for viewer controller errors.
 */
using System;

namespace Dalrivex.DesignAtoms.Exceptions
{
    public class ViewerControllerException : Exception
    {
        public ViewerControllerException(string message) : base(message)
        {
        }
    }
}

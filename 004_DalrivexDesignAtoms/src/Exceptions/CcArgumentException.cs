/*
 * An ArgumentException that also records an optional item name; the parameter name goes to the
 * base class.
 */
using System;

namespace Dalrivex.DesignAtoms.Exceptions
{
    public class CcArgumentException : ArgumentException
    {
        public string ItemName;

        public CcArgumentException(string message, string paramName, string itemName = null) : base(message, paramName)
        {
            ItemName = itemName;
        }
    }
}

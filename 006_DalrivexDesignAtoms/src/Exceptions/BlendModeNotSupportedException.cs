/*
 * NotSupportedException subtype whose only constructor passes a message to the base.
 */
namespace Dalrivex.DesignAtoms.Exceptions
{
    public class BlendModeNotSupportedException : System.NotSupportedException
    {
        public BlendModeNotSupportedException(string message) : base(message)
        {
        }
    }
}

namespace Dalrivex.GraphicsMill
{
    internal class Validator
    {
        /// <summary>
        /// The private constructor keeps this class from being instantiated.
        /// </summary>
        private Validator()
        {
        }
    }
}

/*
 * Attaches a frame name to an error raised while parsing a template frame.
 */
using System;

namespace Dalrivex.DesignAtoms.Exceptions
{
    public class TemplateParserFrameException : Exception
    {
        public string FrameName
        {
            get; set;
        }

        /// <summary>
        /// Reuses the inner exception's message, so innerException must not be null.
        /// </summary>
        public TemplateParserFrameException(string frameName, System.Exception innerException) : base(innerException.Message, innerException)
        {
            FrameName = frameName;
        }
    }
}

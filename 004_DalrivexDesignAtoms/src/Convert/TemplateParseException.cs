using System;

namespace Dalrivex.DesignAtoms.Convert
{
    public class TemplateParseException : Exception
    {
        public string DesignName { get; set; }
        /// <summary>
        /// This hides Exception.InnerException, and the base constructor never receives the inner
        /// error, so code holding this as a plain Exception sees a null InnerException.
        /// </summary>
        public Exception InnerException { get; set; }

        public TemplateParseException(string message) : base(message)
        {
        }
        
        public TemplateParseException(string message, string designName) : base(message)
        {
            DesignName = designName;
        }

        /// <summary>
        /// The inner error is kept only in the property above.
        /// </summary>
        public TemplateParseException(string message, string designName, Exception innerException) : base(message)
        {
            DesignName = designName;
            InnerException = innerException;
        }
    }
}

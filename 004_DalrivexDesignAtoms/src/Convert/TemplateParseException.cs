using System;

namespace Dalrivex.DesignAtoms.Convert
{
    public class TemplateParseException : Exception
    {
        public string DesignName { get; set; }
        /// <summary>
        /// This hides Exception.InnerException; the base constructor also receives the inner
        /// error, so code holding this as a plain Exception sees the same InnerException.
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
        /// The inner error is kept in the property above and passed to the base constructor.
        /// </summary>
        public TemplateParseException(string message, string designName, Exception innerException) : base(message, innerException)
        {
            DesignName = designName;
            InnerException = innerException;
        }
    }
}

/*
 * An AggregateException that gathers several converter errors; the template names are set after
 * construction.
 */
using System;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.Exceptions
{
    public class TemplateConvertorException : AggregateException
    {
        public IEnumerable<string> TemplateNames { get; set; }

        public TemplateConvertorException(IEnumerable<Exception> innerExceptions) : base(innerExceptions)
        {
        }
    }
}

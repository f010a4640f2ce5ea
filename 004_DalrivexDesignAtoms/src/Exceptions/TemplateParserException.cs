/*
 * An AggregateException that gathers several parser errors; the template names are set after
 * construction.
 */
using System;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.Exceptions
{
    public class TemplateParserException : AggregateException
    {
        public IEnumerable<string> TemplateNames { get; set; }

        public TemplateParserException(IEnumerable<System.Exception> innerExceptions) : base(innerExceptions)
        {
        }
    }
}

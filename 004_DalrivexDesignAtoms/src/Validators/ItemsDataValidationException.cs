/*
 * Thrown when validation finds an error; it carries every collected result, including those
 * without errors.
 */
using System;

namespace Dalrivex.DesignAtoms.Validators
{
    public class ItemsDataValidationException : Exception
    {
        public ValidationResult[] ValidationResults;

        public ItemsDataValidationException(ValidationResult[] validationResults)
        {
            ValidationResults = validationResults;
        }
    }
}

/*
 * Base validation result with an error flag and an optional message; the parameterless constructor
 * leaves Error false and ErrorMessage null.
 */
namespace Dalrivex.DesignAtoms.Validators
{
    public class ValidationResult
    {
        public bool Error;
        public string ErrorMessage;

        public ValidationResult()
        {

        }

        public ValidationResult(bool error, string errorMessage = null)
        {
            Error = error;
            ErrorMessage = errorMessage;
        }
    }
}

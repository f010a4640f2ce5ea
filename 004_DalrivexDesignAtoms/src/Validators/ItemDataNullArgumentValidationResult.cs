/*
 * Validation result for a null argument on an item; it records which argument it concerns
 * alongside the base item name and type.
 */
using Dalrivex.DesignAtoms.Model.Items;

namespace Dalrivex.DesignAtoms.Validators
{
	public class ItemDataNullArgumentValidationResult : ItemDataValidationResult
	{
		public string ArgumentName;

		public ItemDataNullArgumentValidationResult(BaseItem item, string argumentName, bool error, string errorMessage = null) : base(item, error, errorMessage)
		{
			Error = error;
			ErrorMessage = errorMessage;
			ArgumentName = argumentName;			
		}
	}
}

/*
 * Result type for barcode data checks; both constructors pass straight to ItemDataValidationResult
 * and add no fields, so only the type tells it apart.
 */
using Dalrivex.DesignAtoms.Model.Items;

namespace Dalrivex.DesignAtoms.Validators
{
    public class BarcodeDataValidationResult : ItemDataValidationResult
    {
        public BarcodeDataValidationResult(string itemName, bool error, string errorMessage) : base(itemName, error, errorMessage)
        {

        }

        public BarcodeDataValidationResult(BaseItem item, bool error, string errorMessage) : base(item, error, errorMessage)
        {
        }
    }
}

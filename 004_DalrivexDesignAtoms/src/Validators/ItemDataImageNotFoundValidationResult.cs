/*
 * Validation result for an image path that could not be found; it keeps the path and builds its
 * message itself.
 */
using Dalrivex.DesignAtoms.Model.Items;

namespace Dalrivex.DesignAtoms.Validators
{
    public class ItemDataImageNotFoundValidationResult : ItemDataValidationResult
    {
        public string ImagePath;

        public ItemDataImageNotFoundValidationResult(string itemName, string imagePath, bool error) : base(itemName, error)
        {
            ImagePath = imagePath;
            // The message is set only for errors; a non-error result keeps the base's null
            // message. For the path logo.png the message reads "Image not found: logo.png".
            if (error)
            {
                ErrorMessage = "Image not found: " + imagePath;
            }
        }

        public ItemDataImageNotFoundValidationResult(BaseItem item, string imagePath, bool error) : base(item, error)
        {
            ImagePath = imagePath;
            if (error)
            {
                ErrorMessage = "Image not found: " + imagePath;
            }
        }
    }
}

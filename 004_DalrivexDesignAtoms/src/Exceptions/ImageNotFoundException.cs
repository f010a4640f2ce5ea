using System;
using System.Net.Http;

namespace Dalrivex.DesignAtoms.Exceptions
{
    /// <summary>
    /// base exception
    /// </summary>
    public class ImageNotFoundException : ApplicationException
    {
        /// <summary>
        /// Gets the item name
        /// </summary>
        public string ItemName
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the image path
        /// </summary>
        public string ImagePath
        {
            get;
            private set;
        }

        /// <summary>
        /// Image not found exception
        /// </summary>
        /// <param name="imagePath">The image path</param>
        public ImageNotFoundException(string itemName, string imagePath)
            : this(itemName, imagePath, $"Image not found: {imagePath}", null)
        {
            
        }

        /// <summary>
        /// Image not found exception
        /// </summary>
        public ImageNotFoundException(string itemName, string imagePath, string message, Exception innerException)
            : base(message, innerException)
        {
            ItemName = itemName;
            ImagePath = imagePath;
        }
    }

    /// <summary>
    /// Represents exception when image linked in itemdata is not found.
    /// </summary>
    public class ItemDataImageNotFoundException : ImageNotFoundException
    {
        /// <summary>
        /// Image not found in itemdata exception
        /// </summary>
        /// <param name="itemName">The item name</param>
        /// <param name="imagePath">The image path</param>
        public ItemDataImageNotFoundException(string itemName, string imagePath)
            : base(itemName, imagePath)
        {
        }

        /// <summary>
        /// Image not found in itemdata exception
        /// </summary>
        /// <param name="itemName">The item name</param>
        /// <param name="imagePath">The image path</param>
        public ItemDataImageNotFoundException(string itemName, string message, string imagePath)
            : base(itemName, imagePath, message, null)
        {
        }
    }

    /// <summary>
    /// Represents exception when external  image linked in itemdata is not found.
    /// </summary>
    public class ExternalImageNotFoundException : ImageNotFoundException
    {
        /// <summary>
        /// External image not found exception
        /// </summary>
        /// <param name="itemName">The item name</param>
        /// <param name="imagePath">The image path</param>
        public ExternalImageNotFoundException(string itemName, string imagePath) :
            base(itemName, imagePath)
        {
        }

        /// <summary>
        /// External image not found exception
        /// </summary>
        public ExternalImageNotFoundException(string itemName, string imagePath, string message, Exception innerException)
            : base(itemName, imagePath, message, innerException)
        {
        }
    }
}

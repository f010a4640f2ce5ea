/*
 * Supplies a description attribute whose text is looked up by resource name in the Messages
 * resources of the Uploader assembly, the first time Description is read.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Resources;
using Dalrivex.ImageUploader;

namespace Dalrivex.ImageUploader
{
    [AttributeUsage(AttributeTargets.All, Inherited = true ,AllowMultiple = false)]
    sealed class ResDescriptionAttribute : DescriptionAttribute
    {
        string _descriptionResourceName;
        bool _resourceLoaded = false;

        public ResDescriptionAttribute(string descriptionResourceName)
        {
            _descriptionResourceName = descriptionResourceName;
        }

        public override string Description
        {
            get
            {
                if (!_resourceLoaded)
                {
                    // The flag is set before the lookup, so the resource is read at most once per
                    // attribute instance, even if the lookup throws.
                    _resourceLoaded = true;

                    ResourceManager rm = new ResourceManager("Dalrivex.ImageUploader.Resources.Messages", typeof(Uploader).Assembly);
                    DescriptionValue = rm.GetString(_descriptionResourceName);
                }
                return base.Description;
            }
        }
    }
}

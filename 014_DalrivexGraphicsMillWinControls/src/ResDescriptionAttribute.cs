using System;
using System.ComponentModel;
using System.Resources;

namespace Dalrivex.GraphicsMill.WinControls
{
    /// <summary>
    /// Shows a resource string as the design-time description; the key passed in is looked up only
    /// when Description is first read.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = true, AllowMultiple = false)]
    internal sealed class ResDescriptionAttribute : DescriptionAttribute
    {
        private readonly string _descriptionResourceName;
        private bool _resourceLoaded;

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
                    _resourceLoaded = true;

                    ResourceManager rm = new ResourceManager("Dalrivex.GraphicsMill.WinControls.Resources.Messages", typeof(ResDescriptionAttribute).Assembly);
                    DescriptionValue = rm.GetString(_descriptionResourceName);
                }
                return base.Description;
            }
        }
    }
}

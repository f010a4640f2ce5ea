using System;

namespace Dalrivex.DesignAtoms.Convert.TemplateStorage
{
    /// <summary>
    /// Lists all kinds of images that can be taken from the template storage.
    /// </summary>
    public enum TemplateImageType
    {
        Design,

        /// <summary>
        /// Still listed, but marked obsolete; avoid in new code.
        /// </summary>
        [Obsolete]
        DesignConfig,

        Mockup,

        [Obsolete]
        MockupConfig,

        Source
    }
}

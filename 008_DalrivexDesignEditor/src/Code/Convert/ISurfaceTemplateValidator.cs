/*
 * Contract for checking a single template, with a flag saying whether IDML input is supported, and
 * for turning a set of templates into byte arrays for a given user.
 */
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Convert;

namespace Dalrivex.DesignEditor.Code.Convert
{
    public interface ISurfaceTemplateValidator
    {
        void Validate(BaseTemplate template, bool idmlSupported);
        IEnumerable<byte[]> GetBytes(IEnumerable<BaseTemplate> templates, ITemplateConfigShortcutsService templateConfigShortcutsService, string userId);
    }
}

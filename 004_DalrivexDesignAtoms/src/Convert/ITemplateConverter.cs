/*
 * Converts design sources into a ConvertResult. The source can be one design file, several design
 * files, a list of product templates or a multipage template. For each source, five Convert
 * overloads add arguments in a fixed order. They are a nullable raster DPI, then a callback from
 * an int to a name, then template config shortcuts as a stream or as a parsed object.
 * ConvertSurfaceToGroupItem turns one surface into a group item instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;

namespace Dalrivex.DesignAtoms.Convert
{
    /// <summary>
    /// Interface defining the Template Converter.
    /// </summary>
    public interface ITemplateConverter
    {
        ConvertResult Convert(string designFileName);
        /// <summary>
        /// rasterDpi is nullable, so null can be passed when no raster DPI is wanted.
        /// </summary>
        ConvertResult Convert(string designFileName, float? rasterDpi);
        /// <summary>
        /// requestNameCallback maps an int to a string name.
        /// </summary>
        ConvertResult Convert(string designFileName, float? rasterDpi, Func<int, string> requestNameCallback);
        /// <summary>
        /// The last two overloads differ only in how the shortcuts arrive: a raw stream or a parsed
        /// TemplateConfigShortcuts.
        /// </summary>
        ConvertResult Convert(string designFileName, float? rasterDpi, Func<int, string> requestNameCallback, Stream templateConfigShortcuts);
        ConvertResult Convert(string designFileName, float? rasterDpi, Func<int, string> requestNameCallback, TemplateConfigShortcuts templateConfigShortcuts);

        /// <summary>
        /// The file name list overloads repeat the single-file ladder for several files at once.
        /// </summary>
        ConvertResult Convert(IEnumerable<string> designFileNames);
        ConvertResult Convert(IEnumerable<string> designFileNames, float? rasterDpi);
        ConvertResult Convert(IEnumerable<string> designFileNames, float? rasterDpi, Func<int, string> requestNameCallback);
        ConvertResult Convert(IEnumerable<string> designFileNames, float? rasterDpi, Func<int, string> requestNameCallback, Stream templateConfigShortcuts);
        ConvertResult Convert(IEnumerable<string> designFileNames, float? rasterDpi, Func<int, string> requestNameCallback, TemplateConfigShortcuts templateConfigShortcuts);

        /// <summary>
        /// Product templates and the multipage template skip file reading and start from model
        /// objects.
        /// </summary>
        ConvertResult Convert(IEnumerable<BaseTemplate> productTemplates);
        ConvertResult Convert(IEnumerable<BaseTemplate> productTemplates, float? rasterDpi);
        ConvertResult Convert(IEnumerable<BaseTemplate> productTemplates, float? rasterDpi, Func<int, string> requestNameCallback);
        ConvertResult Convert(IEnumerable<BaseTemplate> productTemplates, float? rasterDpi, Func<int, string> requestNameCallback, Stream templateConfigShortcuts);
        ConvertResult Convert(IEnumerable<BaseTemplate> productTemplates, float? rasterDpi, Func<int, string> requestNameCallback, TemplateConfigShortcuts templateConfigShortcuts);

        ConvertResult Convert(MultipageTemplate multiPageTemplate);
        ConvertResult Convert(MultipageTemplate multiPageTemplate, float? rasterDpi);
        ConvertResult Convert(MultipageTemplate multiPageTemplate, float? rasterDpi, Func<int, string> requestNameCallback);
        ConvertResult Convert(MultipageTemplate multiPageTemplate, float? rasterDpi, Func<int, string> requestNameCallback, Stream templateConfigShortcuts);
        ConvertResult Convert(MultipageTemplate multiPageTemplate, float? rasterDpi, Func<int, string> requestNameCallback, TemplateConfigShortcuts templateConfigShortcuts);
        
        GroupItem ConvertSurfaceToGroupItem(Surface surface);
    }
}

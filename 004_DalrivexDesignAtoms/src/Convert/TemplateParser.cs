/*
 * Turns IDML files, design files or surface template definitions into conversion results by
 * passing each input to the injected template converter. The single-surface and group-item methods
 * first run a full product conversion, then keep only the first surface and carry over the name
 * lists from that result.
 */
using System.Linq;

// ReSharper disable once CheckNamespace
namespace Dalrivex.DesignAtoms.Convert;

public class TemplateParser : ITemplateParser
{
    private readonly ITemplateConverter _templateConverter;

    public TemplateParser(ITemplateConverter templateConverter)
    {
        _templateConverter = templateConverter;
    }

    /// <summary>
    /// The IDML file is wrapped in a MultipageTemplate, so it follows the multipage conversion path
    /// rather than the single-file one.
    /// </summary>
    public ConvertResult FromIdml(string filename)
    {
        return _templateConverter.Convert(new MultipageTemplate
        {
            Filename = filename,
        });
    }

    public ConvertResult FromFiles(string[] filenames)
    {
        return _templateConverter.Convert(filenames);
    }

    /// <summary>
    /// The two designs are passed in front, back order as a two-element array, so they reach the
    /// converter in the same order as FromFiles(string[]).
    /// </summary>
    public ConvertResult FromFiles(string frontDesignFilename, string backDesignFilename)
    {
        return _templateConverter.Convert(new[] { frontDesignFilename, backDesignFilename });
    }

    public ConvertResult FromFile(string filename)
    {
        return _templateConverter.Convert(filename);
    }

    public ConvertResult FromDefinition(SurfaceTemplate[] definition)
    {
        return _templateConverter.Convert(definition);
    }

    /// <summary>
    /// Only the first surface of the converted product is kept. If the product has no surfaces,
    /// FirstOrDefault gives null, and that null is what the result holds.
    /// </summary>
    public SurfaceConvertResult SurfaceFromDefinition(SurfaceTemplate definition)
    {
        var d = FromDefinition(new[] {definition});
        var surface = d.Product.Surfaces.FirstOrDefault();
        return new SurfaceConvertResult(surface, d.MissingFonts, d.DesignImages, d.MissingLinkImages);
    }

    /// <summary>
    /// The file becomes a full product first. Only its first surface is turned into a group item,
    /// and any further surfaces are dropped. A null surface is passed to the converter as is.
    /// </summary>
    public GroupItemConvertResult ToGroupItem(string filename)
    {
        var d = FromFile(filename);
        var surface = d.Product.Surfaces.FirstOrDefault();
        var groupItem = _templateConverter.ConvertSurfaceToGroupItem(surface);
        return new GroupItemConvertResult(groupItem, d.MissingFonts, d.DesignImages, d.MissingLinkImages);
    }

    public GroupItemConvertResult ToGroupItem(SurfaceTemplate definition)
    {
        var d = FromDefinition(new[] { definition });
        var surface = d.Product.Surfaces.FirstOrDefault();
        var groupItem = _templateConverter.ConvertSurfaceToGroupItem(surface);
        return new GroupItemConvertResult(groupItem, d.MissingFonts, d.DesignImages, d.MissingLinkImages);
    }
}

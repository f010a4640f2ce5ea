/*
 * Two plain result holders. Each pairs a single converted surface or group item with the
 * missing-font, design-image and missing-link-image name lists taken from a full conversion.
 */
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;

// ReSharper disable once CheckNamespace
namespace Dalrivex.DesignAtoms.Convert;

public class SurfaceConvertResult
{
    /// <summary>
    /// The lists are stored as given, with no null check, so any of them may be null if the source
    /// result's lists were null.
    /// </summary>
    public SurfaceConvertResult(Surface surface, List<string> missingFonts, List<string> designImages, List<string> missingLinkImages)
    {
        Surface = surface;
        MissingFonts = missingFonts;
        DesignImages = designImages;
        MissingLinkImages = missingLinkImages;
    }
    public Surface Surface { get; set; }

    public List<string> MissingFonts { get; set; }

    public List<string> DesignImages { get; set; }

    public List<string> MissingLinkImages { get; set; }
}
public class GroupItemConvertResult
{
    public GroupItemConvertResult(GroupItem groupItem, List<string> missingFonts, List<string> designImages, List<string> missingLinkImages)
    {
        GroupItem = groupItem;
        MissingFonts = missingFonts;
        DesignImages = designImages;
        MissingLinkImages = missingLinkImages;
    }

    public GroupItem GroupItem { get; set; }

    public List<string> MissingFonts { get; set; }

    public List<string> DesignImages { get; set; }

    public List<string> MissingLinkImages { get; set; }
}

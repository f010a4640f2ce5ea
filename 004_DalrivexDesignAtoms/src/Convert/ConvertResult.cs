/*
 * Holds the results of a template conversion: the built product plus three lists of names, for
 * missing fonts, design images and missing link images. The font list can merge another list while
 * leaving out names it already holds.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrivex.DesignAtoms.Model;

// ReSharper disable once CheckNamespace
namespace Dalrivex.DesignAtoms.Convert;

public class ConvertResult
{
    /// <summary>
    /// The two image collections are optional and default to null, so readers of DesignImages and
    /// MissingLinkImages must allow for null.
    /// </summary>
    public ConvertResult(
        Product product,
        MissingFontsCollection missingFonts,
        DesignImagesCollection designImages = null,
        MissingLinkImagesCollection missingLinkImages = null)
    {
        Product = product;
        MissingFonts = missingFonts;
        DesignImages = designImages;
        MissingLinkImages = missingLinkImages;
    }

    public Product Product { get; set; }

    public MissingFontsCollection MissingFonts { get; set; }

    public DesignImagesCollection DesignImages { get; set; }

    public MissingLinkImagesCollection MissingLinkImages { get; set; }
}

public class MissingFontsCollection : List<string>
{
    public MissingFontsCollection()
    {

    }

    public MissingFontsCollection(IEnumerable<string> list)
    {
        AddRange(list);
    }

    /// <summary>
    /// A null argument is ignored. Names already in this list are skipped by List.Contains, which
    /// uses ordinal, case-sensitive string equality, so "Arial" and "arial" are both kept.
    /// </summary>
    public void AddUnique(MissingFontsCollection other)
    {
        if (other == null)
        {
            return;
        }

        var collection = (other as IEnumerable<string>).Where(font => !Contains(font));
        AddRange(collection);
    }
}

public class DesignImagesCollection : List<string>
{
    public DesignImagesCollection()
    {

    }
}

public class MissingLinkImagesCollection : List<string>
{
    public MissingLinkImagesCollection()
    {

    }
}

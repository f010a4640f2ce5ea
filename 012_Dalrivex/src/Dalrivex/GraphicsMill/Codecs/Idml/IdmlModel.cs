using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RectangleF = System.Drawing.RectangleF;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.GraphicsMill.Codecs.Idml
{
    /// <summary>The character settings of a piece of IDML text.</summary>
    public abstract class TextSettings : ITextSettings
    {
        public float HorizontalScale { get; internal set; } = 1f;
        public float VerticalScale { get; internal set; } = 1f;
        public float FontSize { get; internal set; }
        public float Leading { get; internal set; }
        public float AutoLeading { get; internal set; } = 1.2f;
        public float Tracking { get; internal set; }
        public bool Underline { get; internal set; }
        public float BaselineShift { get; internal set; }
        public float Skew { get; internal set; }
        public Capitalization Capitalization { get; internal set; }
        public DigitType DigitType { get; internal set; }
        public string FontFamily { get; internal set; }
        public string FontStyle { get; internal set; }
        public string PostscriptName { get; internal set; }
        public ReadOnlyCollection<OpenTypeFeature> OpenTypeFeatures { get; internal set; } = new List<OpenTypeFeature>().AsReadOnly();
        public bool IsNonprintingEnabled { get; internal set; }
        public bool IsOverprintFillEnabled { get; internal set; }
        public bool IsOverprintStrokeEnabled { get; internal set; }
        public bool IsOverprintGapEnabled { get; internal set; }
        public bool StrikeThrough { get; internal set; }

        /// <summary>Gets the brush the text is filled with, or null when it has no fill.</summary>
        public Brush Brush { get; internal set; }

        /// <summary>Gets the pen the text is stroked with, or null when it has no stroke.</summary>
        public Pen Pen { get; internal set; }
    }

    /// <summary>A run of text with one set of character settings.</summary>
    public sealed class Span : TextSettings
    {
        public string Text { get; internal set; }
    }

    /// <summary>A paragraph of an IDML story: its spans and paragraph settings.</summary>
    public class Paragraph : TextSettings
    {
        private readonly List<Span> _spans = new List<Span>();

        public ReadOnlyCollection<Span> Spans
        {
            get { return _spans.AsReadOnly(); }
        }

        /// <summary>Gets the text of the paragraph, its spans joined.</summary>
        public string FormattedText
        {
            get { return string.Concat(_spans.ConvertAll(s => s.Text)); }
        }

        public Justification Justification { get; internal set; }
        public float FirstLineIndent { get; internal set; }
        public float LeftIndent { get; internal set; }
        public float RightIndent { get; internal set; }
        public float SpaceBeforeParagraph { get; internal set; }
        public float SpaceAfterParagraph { get; internal set; }

        /// <summary>Gets the space before the paragraph; the same value as SpaceBeforeParagraph.</summary>
        public float SpaceBefore { get { return SpaceBeforeParagraph; } }

        /// <summary>Gets the space after the paragraph; the same value as SpaceAfterParagraph.</summary>
        public float SpaceAfter { get { return SpaceAfterParagraph; } }
    }

    /// <summary>A paragraph that is an item of a bulleted or numbered list.</summary>
    public sealed class List : Paragraph
    {
    }

    /// <summary>A story of an IDML document: its paragraphs.</summary>
    public sealed class TextStory
    {
        private readonly List<Paragraph> _paragraphs = new List<Paragraph>();

        public string Id { get; internal set; }

        public ReadOnlyCollection<Paragraph> Paragraphs
        {
            get { return _paragraphs.AsReadOnly(); }
        }
    }

    /// <summary>A page item of a spread.</summary>
    public class SpreadItem
    {
        public string Name { get; internal set; }

        public SpreadItem Parent { get; internal set; }

        /// <summary>Gets the bounds of the item on its spread, in points.</summary>
        public RectangleF Bounds { get; internal set; }

        /// <summary>Gets the layer the item lies on, or null when the document names none.</summary>
        public Layer Layer { get; internal set; }

        /// <summary>Gets the outline of the item, or null when it has none.</summary>
        public Path Path { get; internal set; }

        /// <summary>Gets the fill colour, or null when the item is not filled.</summary>
        public Color FillColor { get; internal set; }

        /// <summary>Gets the stroke colour, or null when the item is not stroked.</summary>
        public Color StrokeColor { get; internal set; }

        /// <summary>Gets the stroke width in points.</summary>
        public float StrokeWidth { get; internal set; }

        /// <summary>Gets the opacity of the item, from 0 to 1.</summary>
        public float Opacity { get; internal set; } = 1f;

        private readonly List<SpreadItem> _items = new List<SpreadItem>();

        /// <summary>Gets the items grouped in this one.</summary>
        public ReadOnlyCollection<SpreadItem> Items
        {
            get { return _items.AsReadOnly(); }
        }
    }

    /// <summary>A text frame: a page item that shows a story.</summary>
    public sealed class TextFrame : SpreadItem
    {
        /// <summary>Gets the story the frame shows, or null when it shows none.</summary>
        public TextStory Story { get; internal set; }
    }

    /// <summary>A graphic placed in a frame: an image linked to or embedded in the document.</summary>
    public sealed class GraphicItem : SpreadItem
    {
        internal string LinkResourceUri { get; set; }

        /// <summary>Gets the URI of the linked file, or null when the graphic is embedded.</summary>
        public string GetFileName()
        {
            return string.IsNullOrEmpty(LinkResourceUri) ? null : LinkResourceUri;
        }
    }

    /// <summary>A page of a spread: its trim, bleed and slug boxes in spread coordinates, in points.</summary>
    public sealed class Page
    {
        /// <summary>Gets the trim box of the page.</summary>
        public RectangleF Bounds { get; internal set; }

        /// <summary>Gets the bleed box: the trim box grown by the document's bleed.</summary>
        public RectangleF BleedBox { get; internal set; }

        /// <summary>Gets the slug box: the trim box grown by the document's slug.</summary>
        public RectangleF SlugBox { get; internal set; }
    }

    /// <summary>A spread of an IDML document: its pages and page items.</summary>
    public sealed class Spread : IDisposable
    {
        private readonly List<SpreadItem> _items = new List<SpreadItem>();
        private readonly List<Page> _pages = new List<Page>();

        public ReadOnlyCollection<Page> Pages
        {
            get { return _pages.AsReadOnly(); }
        }

        public ReadOnlyCollection<SpreadItem> Items
        {
            get { return _items.AsReadOnly(); }
        }

        public void Dispose()
        {
            _items.Clear();
        }
    }
}

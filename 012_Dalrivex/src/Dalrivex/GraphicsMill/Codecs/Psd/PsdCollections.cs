using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.GraphicsMill.Codecs.Psd
{
    /// <summary>The layers of a PSD file in file order, groups included.</summary>
    public sealed class PlainFrameCollection : ReadOnlyCollection<PsdFrame>, IDisposable
    {
        /// <summary>Disposes the items.</summary>
        public void Dispose()
        {
            foreach (PsdFrame item in this)
            {
                IDisposable disposable = item as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
        }

        internal PlainFrameCollection(IList<PsdFrame> frames)
            : base(frames)
        {
        }
    }

    /// <summary>The layers of a PSD file or of a layer group, nested by group.</summary>
    public sealed class GroupedFrameCollection : ReadOnlyCollection<PsdFrame>, IDisposable
    {
        /// <summary>Disposes the items.</summary>
        public void Dispose()
        {
            foreach (PsdFrame item in this)
            {
                IDisposable disposable = item as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
        }

        internal GroupedFrameCollection(IList<PsdFrame> frames)
            : base(frames)
        {
        }
    }

    /// <summary>The spot colour channels of a PSD file.</summary>
    public sealed class SpotChannelCollection : ReadOnlyCollection<PsdSpotChannel>, IDisposable
    {
        /// <summary>Disposes the items.</summary>
        public void Dispose()
        {
            foreach (PsdSpotChannel item in this)
            {
                IDisposable disposable = item as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
        }

        internal SpotChannelCollection(IList<PsdSpotChannel> channels)
            : base(channels)
        {
        }
    }

    /// <summary>The settings of a paragraph of a PSD text layer.</summary>
    public sealed class ParagraphSettings
    {
        public TextJustification Justification { get; set; }

        public float FirstLineIndent { get; set; }

        public float LeftIndent { get; set; }

        public float RightIndent { get; set; }

        public float SpaceBeforeParagraph { get; set; }

        public float SpaceAfterParagraph { get; set; }

        public TextDirection Direction { get; set; }

        public bool OverlapLines { get; set; }

        public float DesiredWordSpacing { get; set; } = 1f;
    }
}

using System;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.GmConverters;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Items;
using Xunit;
using GmFeature = Dalrivex.GraphicsMill.AdvancedDrawing.OpenTypeFeature;
using GmFeatureTag = Dalrivex.GraphicsMill.AdvancedDrawing.OpenTypeFeatureTag;
using GmMatrix = Dalrivex.GraphicsMill.Transforms.Matrix;
using IdmlJustification = Dalrivex.GraphicsMill.Codecs.Idml.Justification;
using PsdJustification = Dalrivex.GraphicsMill.Codecs.Psd.TextJustification;

namespace Dalrivex.DesignAtoms.Tests
{
    public class ImportGmConvertersTests
    {
        [Fact]
        public void LibraryMatrixBecomesModelMatrixAndBack()
        {
            var gm = GmMatrix.CreateRotate(90);
            gm.Translate(10, 20);

            var model = gm.ToModel();
            var back = model.ToGm();

            Assert.Equal(gm.Elements, model.Elements);
            Assert.Equal(gm.Elements, back.Elements);
            Assert.NotSame(gm.Elements, back.Elements);
        }

        [Fact]
        public void LibraryOpenTypeFeatureKeepsTagAndValue()
        {
            var feature = new GmFeature(GmFeatureTag.Small_Caps, 0).ToModel();

            Assert.Equal(OpenTypeFeatureTag.Small_Caps, feature.Tag);
            Assert.Equal(0, feature.Value);
        }

        [Fact]
        public void LibraryCmykColorSpaceMapsToModelAndItsAlphaFormat()
        {
            var colorSpace = Dalrivex.GraphicsMill.ColorSpace.Cmyk.ToModel();

            Assert.Equal(ColorSpace.Cmyk, colorSpace);
            Assert.Equal(PixelFormat.Format40bppAcmyk, colorSpace.GetDefaultPixelFormat());
        }

        [Fact]
        public void ModelPixelFormatQueriesAreAnsweredByTheLibrary()
        {
            Assert.Equal(ColorSpace.Cmyk, PixelFormat.Format32bppCmyk.GetColorSpace());
            Assert.Equal(PixelFormat.Format40bppAcmyk, PixelFormat.Format32bppCmyk.AddAlpha());
            Assert.Equal(PixelFormat.Format24bppRgb, PixelFormat.Format32bppArgb.DiscardAlpha());
        }

        [Fact]
        public void LayeredAndPackageJustificationsBecomeModelAlignments()
        {
            Assert.Equal(TextAlignment.JustifyLastLineRight, JustificationConverter.ConvertJustificationFromPsd(PsdJustification.JustifyLastRight));
            Assert.Equal(TextAlignment.Justify, JustificationConverter.ConvertJustificationFromIdml(IdmlJustification.FullyJustified));
            Assert.Throws<NotImplementedException>(() => JustificationConverter.ConvertJustificationFromIdml(IdmlJustification.ToBindingSide));
        }
    }
}

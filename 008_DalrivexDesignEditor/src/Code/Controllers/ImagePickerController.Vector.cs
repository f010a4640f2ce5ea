using System.Linq;
using Autofac;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.ImageProcessing.GraphicsContainerProcessing;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Items;
using GraphicsContainer = Dalrivex.GraphicsMill.AdvancedDrawing.GraphicsContainer;
using Dalrivex.GraphicsMill.Codecs;
using IGmColorConverter = Dalrivex.DesignAtoms.ColorManagement.IGmColorConverter;

namespace Dalrivex.DesignEditor.Code.Controllers
{
    public partial class ImagePickerController
    {
        /// <summary>
        /// One shape item holding every path of the SVG, with the first stroke and solid fill found.
        /// </summary>
        public static ShapeItem CreateShapeItemFromSvg(SvgReader reader)
        {
            using (var container = reader.GetContent())
                return CreateShapeItem(container);
        }

        /// <summary>
        /// A group of shape items, one for each filled or stroked path of the SVG.
        /// </summary>
        public static GroupItem CreateGroupItemFromSvg(SvgReader reader)
        {
            using (var container = reader.GetContent())
                return CreateGroupItem(container);
        }

        /// <summary>
        /// One shape item holding every path of the PDF page.
        /// </summary>
        public static ShapeItem CreateShapeItemFromPdf(PdfReader reader, int pageIndex)
        {
            using (var container = reader.Frames[pageIndex].GetContent())
                return CreateShapeItem(container);
        }

        /// <summary>
        /// A group of shape items, one for each filled or stroked path of the PDF page.
        /// </summary>
        public static GroupItem CreateGroupItemFromPdf(PdfReader reader, int pageIndex)
        {
            using (var container = reader.Frames[pageIndex].GetContent())
                return CreateGroupItem(container);
        }

        private static ShapeItem CreateShapeItem(GraphicsContainer container)
        {
            using (var result = new GraphicsContainerShapeExtractor(true).ProcessContainerItems(container))
            {
                var shapeData = result.ShapeData.FirstOrDefault();
                return shapeData == null ? new ShapeItem() : ToShapeItem(shapeData);
            }
        }

        private static GroupItem CreateGroupItem(GraphicsContainer container)
        {
            using (var result = new GraphicsContainerShapeExtractor(false).ProcessContainerItems(container))
                return new GroupItem(result.ShapeData.Select(ToShapeItem).ToList<Item>());
        }

        /// <summary>
        /// A shape without a stroke gets no border; one without a fill is transparent inside.
        /// </summary>
        private static ShapeItem ToShapeItem(ShapeData shapeData)
        {
            var colorConverter = Injector.Instance.Resolve<IGmColorConverter>();
            return new ShapeItem(shapeData.Path.ToModel())
            {
                BorderWidth = shapeData.Pen?.Width ?? 0,
                BorderColor = colorConverter.FromGmColor(shapeData.Pen?.Color) ?? RgbColors.Transparent,
                FillColor = colorConverter.FromGmColor(shapeData.GetBrushColor()) ?? RgbColors.Transparent
            };
        }
    }
}

namespace Dalrivex.DesignAtoms.Model
{
    using System.Collections.Generic;

    using Dalrivex.DesignAtoms.Configuration;
    using Dalrivex.DesignAtoms.Model.Items;
    using Dalrivex.DesignAtoms.Rendering;

    /// <summary>
    /// Produces the items that make up a watermark for a canvas of the given width and height,
    /// shaped for the given canvas type.
    /// </summary>
    public interface IWatermarkItemsBuilder
    {
        /// <summary>
        /// Returns list of <see cref="Item"/>s or an after applying <see cref="WatermarkConfig"/> instance.
        /// </summary>
        IEnumerable<Item> GetWatermarkItems(float width, float height,
            WatermarkConfig watermarkConfig, CanvasType canvasType, bool upscaleEnabled = true);

        /// <summary>
        /// Создает и возвращает новый экземпляр <see cref="ImageItem.ImageSource"/>, проинициализированный
        /// тестовым изображением, которое соответствует логике формирования изображений в <see cref="IWatermarkItemsBuilder"/>.
        /// </summary>
        /// <param name="upScale">
        /// Множитель, на который были увеличены размеры тестового изображения (и предполагаемая зона наложения водяного знака) для 
        /// сглаживания накладываемого водяного знака. Установите это значение в <c>1.0</c>, если сглаживание не применялось. 
        /// Кроме того, данное значение должно соответствовать настройке <see cref="WatermarkOptions.UpSample"/>.
        /// </param>
        ImageItem.ImageSource CreateStubWatermarkImage(float upScale);
    }
}

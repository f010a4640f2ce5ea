using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Storage.FileCache;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    /// <summary>
    /// Обработчик объекта "Эллипс".
    /// </summary>
    public class EllipseItemHandler : ShapeItemHandler
    {
        /// <summary>
        /// Инициализация новый экземпляр класса
        /// </summary>
        /// <param name="configuration">Конфигурация.</param>
        /// <param name="fileCache">Объект для работы с кэшем.</param>
        /// <param name="colorManagement">Работа с цветовыми профилями.</param>
        /// <param name="ccLogger">Используемый логгер.</param>
        /// <param name="gmColorConverter">Конвертер цветов в цвета GM.</param>
        /// <param name="item">Объект описывающий эллипс.</param>
        public EllipseItemHandler(IConfiguration configuration, IFileCache fileCache, IColorManagement colorManagement,
            ILogger ccLogger, IGmColorConverter gmColorConverter, EllipseItem item)
            : base(configuration, fileCache, colorManagement, ccLogger, gmColorConverter, item)
        {
        }

        /// <summary>
        /// Adds only the typed item access. Drawing comes from ShapeItemHandler.
        /// </summary>
        public EllipseItem Item => base.Item as EllipseItem;
    }
}

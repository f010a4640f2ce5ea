namespace Dalrivex.DesignAtoms.Serialization.Json.Product
{
    using Dalrivex.DesignAtoms.Model.Color;

    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Интерфейс для работы с GraphicsMill цветом, сохраненным в <see cref="JObject"/>.
    /// </summary>
    public interface IGmColorSerializer
    {
        /// <summary>
        /// Десериализация <see cref="Color"/> из <see cref="JObject"/>.
        /// Есть какие-то различия между десериализацией от <see cref="IColorSerializer"/>.
        /// Стоит использовать для импорта, работы совместимости.
        /// </summary>
        Color DeserializeGmColor(JObject gmColor);

        /// <summary>
        /// Проверка объекта на возможность десериализации из <see cref="JObject"/>. 
        /// </summary>
        bool CanDeserializeGmColor(JObject gmColor);
    }
}

/*
 * Disposable colour-management contract that stores and looks up colour profiles by id. It holds
 * CMYK, RGB and grayscale profiles paired with file ids and maps any colour to an RGB preview.
 */
using System;
using Dalrivex.GraphicsMill;

namespace Dalrivex.DesignAtoms.Common
{
    public interface IColorManagement: IDisposable
    {
        void AddColorProfile(string id, ColorProfile colorProfile);
        ColorProfile GetColorProfile(string id);

        ColorProfile CmykColorProfile { get; set; }
        string CmykColorProfileFileId { get; set; }
        ColorProfile RgbColorProfile { get; set; }
        string RgbColorProfileFileId { get; set; }
        ColorProfile GrayscaleColorProfile { get; set; }
        string GrayscaleColorProfileFileId { get; set; }

        /// <summary>
        /// Nullable, so a target colour space may be left unset.
        /// </summary>
        ColorSpace? TargetColorSpace { get; set; }

        ColorProfile LoadColorProfile(string profileName);

        RgbColor GetPreviewColor(Color color);
    }
}

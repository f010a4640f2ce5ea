/*
 * Holds one RGB color profile id, set by the constructor and changeable afterwards.
 */
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;

namespace Dalrivex.DesignEditor.Code.Configuration.UiConfig
{
    public class ColorManagementConfig
    {
        public ColorManagementConfig(string rgbColorProfileId)
        {
             RgbColorProfileId = rgbColorProfileId;
        }

        public string RgbColorProfileId { get; set; } 
    }
}

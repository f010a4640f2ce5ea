/*
 * Integer and string settings for list layout plus a numbering format; nothing here sets defaults
 * or checks ranges.
 */
namespace Dalrivex.DesignEditor.Code.Configuration.UiConfig
{
    public class ListSettingsConfig
    {
        public int MaxLevel { get; set; }

        public int FirstLineIndent { get; set; }

        public int ListIndent { get; set; }

        public int LevelIndent { get; set; }

        public int TabOffset { get; set; }

        public string BulletChar { get; set; }

        public NumberingFormatType NumberingFormat { get; set; }
    }

}

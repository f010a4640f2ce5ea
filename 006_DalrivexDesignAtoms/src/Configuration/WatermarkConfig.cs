/*
 * Holds watermark settings: optional text, an optional image and visibility flags, which default
 * to canvas off and proof off. Each nested config supplies value-based Equals, a deep Clone and a
 * GetBytes fingerprint. The outer GetBytes joins these fingerprints in a fixed order, and any part
 * that is null adds nothing. The image part is resolved against WatermarkFolderPath, which uses
 * the per-instance path when one is set and otherwise the static default. Because the folder path
 * is JsonIgnore, only the three parts travel through JSON.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Model.Utils;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Configuration
{
    public class WatermarkConfig
    {
        /// <summary>
        /// Static fallback shared by every instance whose own folder path is null; changing it
        /// affects all such instances at once.
        /// </summary>
        public static string DefaultWatermarkFolderPath;
        /// <summary>
        /// Null means "use DefaultWatermarkFolderPath". Clone copies this field rather than the
        /// getter, so a clone without its own path keeps following the static default.
        /// </summary>
        private string _watermarkFolderPath = null;

        public WatermarkTextConfig Text { get; set; }
        public WatermarkImageConfig Image { get; set; }
        [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
        public WatermarkVisibilityConfig Visibility { get; set; } = new WatermarkVisibilityConfig { Canvas = false, Proof = false };

        /// <summary>
        /// The nested initializer sets Proof on the Visibility object already created by the
        /// property initializer, so Canvas stays false. Text is "watermark" at font size 35 with
        /// scale 0.28, and Image stays null.
        /// </summary>
        public static WatermarkConfig GetObsoleteDefaultConfig()
        {
            return new WatermarkConfig
            {
                Visibility =
                {
                    Proof = true
                },
                Text = new WatermarkTextConfig
                {
                    Text = "watermark",
                    FontSettings = new FontSettings {Size = 35},
                    Scale = 0.28F
                }
            };
        }

        public class WatermarkTextConfig
        {
            public string Text { get; set; }
            public FontSettings FontSettings { get; set; } = new FontSettings();
            public float Scale { get; set; } = 0.28F;
            public float Opacity { get; set; } = 0.1F;

            /// <summary>
            /// Byte order is the UTF-8 bytes of Text followed by the PostScript name (a null
            /// FontSettings leaves only Text), then size, faux bold and faux italic when
            /// FontSettings exists, then scale and opacity as 4-byte floats. No separators or
            /// lengths are written between the pieces.
            /// </summary>
            public byte[] GetBytes()
            {
                var result = new List<byte>();
                result.AddRange(Encoding.UTF8.GetBytes(Text + FontSettings?.PostScriptName));
                if (FontSettings != null)
                {
                    result.AddRange(BitConverter.GetBytes(FontSettings.Size));
                    result.AddRange(BitConverter.GetBytes(FontSettings.FauxBold));
                    result.AddRange(BitConverter.GetBytes(FontSettings.FauxItalic));
                }
                result.AddRange(BitConverter.GetBytes(Scale));
                result.AddRange(BitConverter.GetBytes(Opacity));
                return result.ToArray();
            }

            /// <summary>
            /// Float fields go through Model.Math.Utils.EqualsOfFloatNumbers instead of ==. Font
            /// settings are compared with a two-argument Equals.
            /// </summary>
            protected bool Equals(WatermarkTextConfig other)
            {
                return Text == other.Text &&
                       FontSettings.Equals(FontSettings, other.FontSettings) &&
                       Model.Math.Utils.EqualsOfFloatNumbers(Scale, other.Scale) &&
                       Model.Math.Utils.EqualsOfFloatNumbers(Opacity, other.Opacity);
            }

            /// <summary>
            /// The exact runtime type must match, so an instance of a subclass never equals a base
            /// instance.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj))
                    return false;
                if (ReferenceEquals(this, obj))
                    return true;
                if (obj.GetType() != GetType())
                    return false;
                return Equals((WatermarkTextConfig) obj);
            }

            /// <summary>
            /// FontSettings gets its own Clone, so edits to the copy's font do not reach the
            /// source. A null font stays null.
            /// </summary>
            public WatermarkTextConfig Clone()
            {
                return new WatermarkTextConfig()
                {
                    Text = this.Text,
                    FontSettings = this.FontSettings?.Clone(),
                    Scale = this.Scale,
                    Opacity = this.Opacity
                };
            }
        }

        public class WatermarkImageConfig
        {
            public string Name { get; set; }
            public string StaticStorageId { get; set; }
            public string StorageId { get; set; }
            public bool Repeat { get; set; } = true;
            public float Opacity { get; set; } = 0.1F;

            /// <summary>
            /// Writes Repeat as one byte, Opacity as four bytes, then whatever id md5Util returns
            /// for the path Combine(imageFolderPath, Name). Name and the storage ids enter only
            /// through that id.
            /// </summary>
            public byte[] GetBytes(string imageFolderPath, IMd5Util md5Util)
            {
                var imagePath = System.IO.Path.Combine(imageFolderPath, Name);
                var result = new List<byte>();
                result.AddRange(BitConverter.GetBytes(Repeat));
                result.AddRange(BitConverter.GetBytes(Opacity));
                result.AddRange(md5Util.GetFileId(imagePath));
                return result.ToArray();
            }

            /// <summary>
            /// Unlike GetBytes, equality also compares StaticStorageId and StorageId, so two
            /// configs can give equal bytes yet be unequal.
            /// </summary>
            protected bool Equals(WatermarkImageConfig other)
            {
                return Name == other.Name && StaticStorageId == other.StaticStorageId &&
                       StorageId == other.StorageId && Repeat == other.Repeat &&
                       Model.Math.Utils.EqualsOfFloatNumbers(Opacity, other.Opacity);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj))
                    return false;
                if (ReferenceEquals(this, obj))
                    return true;
                if (obj.GetType() != GetType())
                    return false;
                return Equals((WatermarkImageConfig) obj);
            }

            public WatermarkImageConfig Clone()
            {
                return new WatermarkImageConfig()
                {
                    Name = this.Name,
                    StaticStorageId = this.StaticStorageId,
                    StorageId = this.StorageId,
                    Repeat = this.Repeat,
                    Opacity = this.Opacity
                };
            }
        }

        public class WatermarkVisibilityConfig
        {
            public bool Canvas { get; set; }
            public bool Proof { get; set; }

            /// <summary>
            /// Two one-byte booleans, canvas first and proof second.
            /// </summary>
            public byte[] GetBytes()
            {
                var result = new List<byte>();
                result.AddRange(BitConverter.GetBytes(Canvas));
                result.AddRange(BitConverter.GetBytes(Proof));
                return result.ToArray();
            }

            protected bool Equals(WatermarkVisibilityConfig other)
            {
                return Canvas == other.Canvas && Proof == other.Proof;
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj))
                    return false;
                if (ReferenceEquals(this, obj))
                    return true;
                if (obj.GetType() != GetType())
                    return false;
                return Equals((WatermarkVisibilityConfig) obj);
            }

            public WatermarkVisibilityConfig Clone()
            {
                return new WatermarkVisibilityConfig()
                {
                    Canvas = this.Canvas,
                    Proof = this.Proof
                };
            }
        }

        /// <summary>
        /// The two-argument Equals here is object.Equals: it is true when both sides are null or
        /// the same reference, and otherwise it calls the first side's override.
        /// </summary>
        protected bool Equals(WatermarkConfig other)
        {
            return Equals(Visibility, other.Visibility) &&
                   Equals(Text, other.Text) &&
                   Equals(Image, other.Image);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;
            return Equals((WatermarkConfig) obj);
        }

        /// <summary>
        /// Getter falls back to the static default whenever no instance path was assigned. Setting
        /// null restores that fallback.
        /// </summary>
        [JsonIgnore]
        public string WatermarkFolderPath
        {
            get { return _watermarkFolderPath ?? DefaultWatermarkFolderPath; }
            set { _watermarkFolderPath = value; }
        }

        /// <summary>
        /// Text bytes come first, then image bytes, then visibility bytes. The image step reads
        /// through md5Util using the resolved folder path.
        /// </summary>
        public byte[] GetBytes(IMd5Util md5Util)
        {
            List<byte> result = new List<byte>();
            if (Text != null)
                result.AddRange(Text.GetBytes());
            if (Image != null)
                result.AddRange(Image.GetBytes(WatermarkFolderPath, md5Util));
            if (Visibility != null)
                result.AddRange(Visibility.GetBytes());
            return result.ToArray();
        }

        /// <summary>
        /// Each part is cloned only when present, so null parts stay null in the copy.
        /// </summary>
        public WatermarkConfig Clone()
        {
            return new WatermarkConfig()
            {
                Text = this.Text?.Clone(),
                Image = this.Image?.Clone(),
                Visibility = this.Visibility?.Clone(),
                _watermarkFolderPath = this._watermarkFolderPath,
            };
        }
    }
}

/*
 * Holds the font choice for text: PostScript name, family, style, size, faux bold and italic,
 * all-caps, and a list of OpenType features kept unique by tag. Settings move between instances
 * through the copy constructor, CopyTo and CopyFrom, which carry every setting except Family and
 * Style; Clone adds those two back. Equals and GetHashCode treat the features as a set, so their
 * order and repeated entries do not matter. GetBytes turns the same state into a byte sequence,
 * with the features sorted by tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dalrivex.DesignAtoms.Serialization.Json.Product;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Model.Items
{
    public class FontSettings : IFontSettings
    {
        /// <summary>
        /// Features are serialized one at a time through OpenTypeFeatureConverter. The list is
        /// get-only, so code changes its entries in place rather than assigning a new list.
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(OpenTypeFeatureConverter))]
        public IList<OpenTypeFeature> OpenTypeFeatures { get; } = new List<OpenTypeFeature>();

        public FontSettings()
        {
            // A new instance starts at size 10, and every other property keeps its type default,
            // such as null names and false flags.
            Size = 10;
        }

        /// <summary>
        /// Family and Style are not read here; Clone sets them after this constructor runs.
        /// </summary>
        public FontSettings(IFontSettings fontSettings)
        {
            this.PostScriptName = fontSettings.PostScriptName;
            this.Size = fontSettings.Size;
            this.FauxBold = fontSettings.FauxBold;
            this.FauxItalic = fontSettings.FauxItalic;
            this.AllCaps = fontSettings.AllCaps;

            // Because each feature goes through SetTypeOpenFeature, a source list holding two
            // features with the same tag yields one entry, the later one.
            foreach (var openTypeFeature in fontSettings.OpenTypeFeatures)
            {
                SetTypeOpenFeature(openTypeFeature);
            }
        }

        public string PostScriptName { get; set; }

        public string Family { get; set; }

        public string Style { get; set; }

        public float Size { get; set; }

        public bool FauxBold { get; set; }

        public bool FauxItalic { get; set; }

        public bool AllCaps { get; set; }

        public void SetTypeOpenFeature(OpenTypeFeature feature)
        {
            // Removes the first feature with the same tag and appends the new one, so a replaced
            // feature moves to the end of the list.
            var oldFeature = OpenTypeFeatures.FirstOrDefault(f => f.Tag == feature.Tag);
            OpenTypeFeatures.Remove(oldFeature);
            OpenTypeFeatures.Add(feature);
        }

        public void CopyTo(IFontSettings settings)
        {
            settings.Size = this.Size;
            settings.FauxBold = this.FauxBold;
            settings.FauxItalic = this.FauxItalic;
            settings.PostScriptName = this.PostScriptName;
            settings.AllCaps = this.AllCaps;

            // Clearing first makes the target's feature list an exact copy in the same order,
            // duplicates included, rather than a merge.
            settings.OpenTypeFeatures.Clear();
            foreach (var openTypeFeature in this.OpenTypeFeatures)
            {
                settings.OpenTypeFeatures.Add(openTypeFeature);
            }
        }

        public void CopyFrom(IFontSettings settings)
        {
            this.Size = settings.Size;
            this.FauxBold = settings.FauxBold;
            this.FauxItalic = settings.FauxItalic;
            this.PostScriptName = settings.PostScriptName;
            this.AllCaps = settings.AllCaps;

            this.OpenTypeFeatures.Clear();
            foreach (var openTypeFeature in settings.OpenTypeFeatures)
            {
                this.OpenTypeFeatures.Add(openTypeFeature);
            }
        }

        public IEnumerable<byte> GetBytes()
        {
            // Layout is the UTF-8 name bytes (nothing when the name is null), 4 bytes of Size, one
            // byte for each of the three flags, then all tags, then all values, all in
            // BitConverter's machine byte order.
            var bytes = new List<byte>();

            if (this.PostScriptName != null)
                bytes.AddRange(Encoding.UTF8.GetBytes(this.PostScriptName));
            bytes.AddRange(BitConverter.GetBytes(this.Size));
            bytes.AddRange(BitConverter.GetBytes(this.FauxBold));
            bytes.AddRange(BitConverter.GetBytes(this.FauxItalic));
            bytes.AddRange(BitConverter.GetBytes(this.AllCaps));

            // Sorting by tag makes the output independent of the order features were added. The
            // tag block and the value block use the same order, so the nth value belongs to the
            // nth tag.
            var orderedFeatures = this.OpenTypeFeatures.OrderBy(f => f.Tag);

            bytes.AddRange(orderedFeatures.SelectMany(f => BitConverter.GetBytes((int)f.Tag)));
            bytes.AddRange(orderedFeatures.SelectMany(f => BitConverter.GetBytes(f.Value)));

            return bytes;
        }

        protected bool Equals(FontSettings other)
        {
            // Features compare as sets: [a, b] equals [b, a], and a list with a duplicate equals
            // the same list without it.
            return
                string.Equals(PostScriptName, other.PostScriptName)
                && string.Equals(Family, other.Family)
                && string.Equals(Style, other.Style)
                && Size.Equals(other.Size) && FauxBold == other.FauxBold && FauxItalic == other.FauxItalic
                && AllCaps == other.AllCaps
                && new HashSet<OpenTypeFeature>(OpenTypeFeatures).SetEquals(other.OpenTypeFeatures)
                ;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires an exact type match, so an instance of a subclass never equals a
            // FontSettings.
            if (obj.GetType() != GetType()) return false;
            return Equals((FontSettings) obj);
        }

        public static bool Equals(FontSettings a, FontSettings b)
        {
            // Two nulls count as equal; exactly one null does not.
            if (a == null && b == null)
                return true;
            if (a == null || b == null)
                return false;

            return a.Equals(b);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (PostScriptName?.GetHashCode() ?? 0) * 397;
                hashCode = ((hashCode ^ Family?.GetHashCode()) ?? 0) * 397;
                hashCode = ((hashCode ^ Style?.GetHashCode()) ?? 0) * 397;
                hashCode = (hashCode ^ Size.GetHashCode()) * 397;
                hashCode = (hashCode ^ FauxBold.GetHashCode()) * 397;
                hashCode = (hashCode ^ FauxItalic.GetHashCode()) * 397;
                hashCode = (hashCode ^ AllCaps.GetHashCode()) * 397;
                // XOR over the distinct features mirrors the set comparison in Equals, so any
                // order of the same features gives the same hash.
                hashCode = hashCode ^ OpenTypeFeatures.Distinct().Aggregate(0, (hash, feature) => hash ^ feature.GetHashCode());
                return hashCode;
            }
        }

        public FontSettings Clone()
        {
            return new FontSettings(this) {Family = this.Family, Style = this.Style};
        }
    }
}

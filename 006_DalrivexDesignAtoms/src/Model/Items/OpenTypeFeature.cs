namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// An OpenType feature of a font with its value (1 switches an on/off feature on).
    /// </summary>
    public struct OpenTypeFeature
    {
        public OpenTypeFeature(OpenTypeFeatureTag tag, int value = 1)
        {
            Tag = tag;
            Value = value;
        }

        public OpenTypeFeatureTag Tag { get; }

        public int Value { get; }

        public override string ToString()
        {
            return $"{Tag}={Value}";
        }
    }
}

namespace Dalrivex.DesignAtoms.Model.Color
{
    /// <summary>
    /// A colour of the design model: channel values of one colour space, an alpha (0 is
    /// transparent, 255 opaque) and, for device colours, the id of a colour profile. The imaging
    /// library's colours are separate; ColorManagement.GmColorConverter converts between them.
    /// </summary>
    public abstract class Color
    {
        protected Color(byte alpha, string profile = null)
        {
            Alpha = alpha;
            Profile = profile;
        }

        public abstract ColorSpace ColorSpace { get; }

        public byte Alpha { get; }

        /// <summary>
        /// Id of the colour profile the channels are defined in, or null for the default profile
        /// of the colour space. Spot colours have none of their own.
        /// </summary>
        public string Profile { get; set; }

        /// <summary>
        /// Whether the channels hold 16 bits each. The model's colours hold 8 bits per channel, so
        /// this is always false.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool IsExtended => false;

        /// <summary>
        /// The channels and alpha packed into one number, for example 0xAARRGGBB for RGB.
        /// </summary>
        public abstract int ToInt32();
    }
}

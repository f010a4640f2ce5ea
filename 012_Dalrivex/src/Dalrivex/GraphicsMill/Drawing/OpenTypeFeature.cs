/*
 * Pairs an OpenType feature tag with an integer value, both fixed at construction.
 */
namespace Dalrivex.GraphicsMill.AdvancedDrawing {
    public struct OpenTypeFeature {
        private OpenTypeFeatureTag _tag;
        private int _value;

        public OpenTypeFeature(OpenTypeFeatureTag tag, int value) {
            _tag = tag;
            _value = value;
        }

        /// <summary>
        /// Sets the value to 1, as Text does when it turns on its default features; a
        /// default-initialized struct has value 0 instead.
        /// </summary>
        public OpenTypeFeature(OpenTypeFeatureTag tag) {
            _tag = tag;
            _value = 1;
        }

        public OpenTypeFeatureTag Tag {
            get { return _tag; }
        }

        public int Value {
            get { return _value; }
        }
    }
}

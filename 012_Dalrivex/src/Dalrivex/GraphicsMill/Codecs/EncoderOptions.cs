/*
 * Holds settings shared by encoders. Left and Top are set by the two-argument constructor or the
 * virtual setters. MediaFormat can be read publicly but is written only through the internal
 * _MediaFormat, which uses the same field. The parameterless constructor leaves all three values
 * at zero.
 */
namespace Dalrivex.GraphicsMill.Codecs 
{
    public abstract class EncoderOptions : IEncoderOptions
    {

        protected EncoderOptions(int left, int top)
        {
            this.m_intLeft = left;
            this.m_intTop = top;
        }

        protected EncoderOptions()
        {
        }

        public virtual int Left
        {
            get
            {
                return this.m_intLeft;
            }
            set
            {
                this.m_intLeft = value;
            }
        }

        public virtual int Top
        {
            get
            {
                return this.m_intTop;
            }
            set
            {
                this.m_intTop = value;
            }
        }

        public virtual long MediaFormat
        {
            get
            {
                return this.m_intMediaFormat;
            }
        }

		/// <summary>
		/// In this base class ToFrame returns null, so callers get a frame only from an override.
		/// </summary>
		public virtual Frame ToFrame() { return null; }

        private protected int m_intLeft;

        private protected int m_intTop;

        private protected long m_intMediaFormat;

        internal long _MediaFormat
        {
            get
            {
                return this.m_intMediaFormat;
            }
            set
            {
                this.m_intMediaFormat = value;
            }
        }

    }

}

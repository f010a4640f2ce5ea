using NativeLayouts;

namespace Dalrivex.GraphicsMill.Drawing {
    /// <summary>
    /// Provides a common access to various text fill types.
    /// </summary>   
    public abstract class TextFrame {
        /// <summary>
        /// Private protected keeps new frame types inside this assembly.
        /// </summary>
        private protected TextFrame() {
        }

        /// <summary>
        /// Each frame type supplies its own native description; the parameter is not read in this
        /// declaration.
        /// </summary>
        internal unsafe abstract TextFrameNative* GetIfwTextFrames(TextFrameNative* unused);
    }
}

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
	/// <summary>
	/// Only types in this assembly can derive, since the constructor is private protected.
	/// </summary>
	public abstract class TextFrame
	{
		private protected TextFrame()
		{
		}

		#region Implementation
		/// <summary>
		/// Each subclass supplies its native frames when given p0.
		/// </summary>
		internal virtual unsafe std.NativeTextFramesHandle *GetIfwTextFrames(std.NativeTextFramesHandle* p0)
		{
			// The engine block refers to this frame; the text layout reads the frame itself.
			ImagingFramework.Blocks.Set(p0, this);
			return p0;
		}
		#endregion
	}
}

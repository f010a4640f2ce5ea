using System;

namespace Dalrivex.GraphicsMill
{
    /// <summary>
    /// Provides information about progress.
    /// </summary>
    public sealed class ProgressEventArgs : EventArgs
	{
        /// <summary>
        /// The value is set once in the constructor, and the public Progress property only reads
        /// it.
        /// </summary>
        private float _progress;

		internal ProgressEventArgs(float progress) : base()
		{
			_progress = progress;
		}

		/// <summary>
		/// Returns value that determines a progress.
		/// </summary>
		public float Progress
		{
			get
			{
				return _progress;
			}
		}
    }
}

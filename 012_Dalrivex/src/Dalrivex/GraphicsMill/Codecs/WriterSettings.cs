/*
 * Stores the file format given at construction and exposes it read-only. Only this assembly can
 * derive from the class.
 */
namespace Dalrivex.GraphicsMill.Codecs
{
	public abstract class WriterSettings
	{
		private FileFormat _format;

		public FileFormat Format
		{
			get
			{
				return this._format;
			}
		}

		internal WriterSettings(FileFormat format)
		{
			this._format = format;
		}
	}
}

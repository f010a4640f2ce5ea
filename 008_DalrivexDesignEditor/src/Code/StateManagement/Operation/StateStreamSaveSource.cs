/*
 * Save input wrapping a raw state stream and whether it is already in optimized form, with
 * ToString reporting length and flag.
 */
using System.IO;
using System.Text;

namespace Dalrivex.DesignEditor.Code.StateManagement.Operation
{
	public class StateStreamSaveSource : SaveStateSource
	{
		private long _streamLength;

		public Stream Stream
		{
			get;
			private set;
		}

		public bool Optimized
		{
			get;
			private set;
		}

		public StateStreamSaveSource(string userId, string stateId, Stream stream, bool optimized)
			: base(userId, stateId)
		{
			Stream = stream;
			Optimized = optimized;
			// The length is read once here, so a null or non-seekable stream throws at
			// construction, and ToString keeps showing this length after the stream is read.
			_streamLength = stream.Length;
		}

		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(base.ToString());
			stringBuilder.Append($" stream length: {_streamLength}");
			stringBuilder.Append($" optimized: {Optimized}");
			return stringBuilder.ToString();
		}
	}
}

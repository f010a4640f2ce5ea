using System;
using System.IO;

namespace Dalrivex.DesignAtoms.Model.CustomData
{
    /// <summary>
    /// A piece of custom data stored with a state, either a string ("string") or binary data
    /// ("stream").
    /// </summary>
    public abstract class BaseStateData
    {
        public abstract string GetDataType();

        /// <summary>
        /// A new stream over the data; the caller disposes it.
        /// </summary>
        public abstract Stream GetDataStream();

        /// <summary>
        /// Reads data of the named type from the stream; the stream is copied, so it may be
        /// disposed afterwards.
        /// </summary>
        public static BaseStateData Create(string dataType, Stream stream)
        {
            if (string.Equals(dataType, StringStateData.DataType, StringComparison.InvariantCultureIgnoreCase))
            {
                using (var reader = new StreamReader(stream))
                {
                    return new StringStateData(reader.ReadToEnd());
                }
            }

            if (string.Equals(dataType, StreamStateData.DataType, StringComparison.InvariantCultureIgnoreCase))
            {
                var copy = new MemoryStream();
                stream.CopyTo(copy);
                copy.Position = 0;
                return new StreamStateData(copy);
            }

            throw new NotSupportedException($"Custom state data of type '{dataType}' is not supported.");
        }
    }
}

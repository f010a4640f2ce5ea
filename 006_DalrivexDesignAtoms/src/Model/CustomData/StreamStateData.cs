using System.IO;

namespace Dalrivex.DesignAtoms.Model.CustomData
{
    public class StreamStateData : BaseStateData
    {
        internal const string DataType = "stream";

        private readonly byte[] _data;

        public StreamStateData(Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                _data = copy.ToArray();
            }
        }

        public override string GetDataType()
        {
            return DataType;
        }

        public override Stream GetDataStream()
        {
            return new MemoryStream(_data, false);
        }
    }
}

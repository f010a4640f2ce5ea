using System.IO;
using System.Text;

namespace Dalrivex.DesignAtoms.Model.CustomData
{
    public class StringStateData : BaseStateData
    {
        internal const string DataType = "string";

        private readonly string _data;

        public StringStateData(string data)
        {
            _data = data;
        }

        public string GetData()
        {
            return _data;
        }

        public override string GetDataType()
        {
            return DataType;
        }

        public override Stream GetDataStream()
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(_data ?? string.Empty));
        }
    }
}

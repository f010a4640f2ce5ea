/*
 * Holds a Type and an Int32 value count as a plain mutable pair. The setters store any value
 * without checks, including null or a negative count.
 */
using System;

namespace Dalrivex.GraphicsMill.Codecs
{
    public class ExifItemInfo
    {
        private Type _type;
        private Int32 _valueCount;

        public Type Type
        {
            get
            {
                return _type;
            }

            set
            {
                _type = value;
            }
        }

        public Int32 ValueCount
        {
            get
            {
                return _valueCount;
            }

            set
            {
                _valueCount = value;
            }
        }
    }
}

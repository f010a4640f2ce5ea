using System;
using System.IO;
using System.Text;

namespace Dalrivex.GraphicsMill
{
    /// <summary>
    /// An ICC colour profile held as its bytes. The header and the description tag are read from
    /// the bytes; colour transforms through the profile are done by a colour management engine.
    /// </summary>
    [Serializable]
    public sealed class ColorProfile : IDisposable, ICloneable
    {
        private byte[] _data;

        public ColorProfile(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            if (data.Length < 132 || data[36] != (byte)'a' || data[37] != (byte)'c' || data[38] != (byte)'s' || data[39] != (byte)'p')
                throw new CMOpenProfileException();
            _data = (byte[])data.Clone();
        }

        public ColorProfile(Stream stream)
            : this(ReadAll(stream))
        {
        }

        public ColorProfile(string fileName)
            : this(File.ReadAllBytes(fileName))
        {
        }

        private static byte[] ReadAll(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            MemoryStream memory = new MemoryStream();
            stream.CopyTo(memory);
            return memory.ToArray();
        }

        private uint ReadUInt32(int offset)
        {
            return (uint)(_data[offset] << 24 | _data[offset + 1] << 16 | _data[offset + 2] << 8 | _data[offset + 3]);
        }

        /// <summary>Gets the colour space of the profile's device side.</summary>
        public ColorSpace ColorSpace
        {
            get
            {
                switch (Encoding.ASCII.GetString(_data, 16, 4))
                {
                    case "RGB ": return ColorSpace.Rgb;
                    case "CMYK": return ColorSpace.Cmyk;
                    case "GRAY": return ColorSpace.Grayscale;
                    case "Lab ": return ColorSpace.Lab;
                    default: return ColorSpace.Unknown;
                }
            }
        }

        /// <summary>Gets the device class of the profile.</summary>
        public ColorProfileClass DeviceClass
        {
            get
            {
                int value = (int)ReadUInt32(12);
                return Enum.IsDefined(typeof(ColorProfileClass), value) ? (ColorProfileClass)value : ColorProfileClass.Unknown;
            }
        }

        /// <summary>Gets the text of the profile's description tag.</summary>
        public string Description
        {
            get
            {
                uint count = ReadUInt32(128);
                for (int i = 0; i < count && 132 + i * 12 + 12 <= _data.Length; i++)
                {
                    int entry = 132 + i * 12;
                    if (Encoding.ASCII.GetString(_data, entry, 4) != "desc")
                        continue;
                    int offset = (int)ReadUInt32(entry + 4);
                    string type = Encoding.ASCII.GetString(_data, offset, 4);
                    if (type == "desc")
                    {
                        int length = (int)ReadUInt32(offset + 8);
                        return Encoding.ASCII.GetString(_data, offset + 12, Math.Max(0, length - 1));
                    }
                    if (type == "mluc")
                    {
                        int recordLength = (int)ReadUInt32(offset + 20);
                        int recordOffset = (int)ReadUInt32(offset + 24);
                        return Encoding.BigEndianUnicode.GetString(_data, offset + recordOffset, recordLength);
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>Gets the bytes of the profile.</summary>
        public byte[] ToArray()
        {
            return (byte[])_data.Clone();
        }

        /// <summary>Gets a stream over the bytes of the profile.</summary>
        public Stream GetStream()
        {
            return new MemoryStream(_data, false);
        }

        public void Save(Stream stream)
        {
            stream.Write(_data, 0, _data.Length);
        }

        public void Save(string fileName)
        {
            File.WriteAllBytes(fileName, _data);
        }

        /// <summary>Creates an sRGB display profile: header, description and the sRGB white point.</summary>
        public static ColorProfile FromSrgb()
        {
            const string description = "sRGB IEC61966-2.1";
            MemoryStream m = new MemoryStream();
            BinaryWriter w = new BinaryWriter(m);
            Action<uint> be = v => { w.Write((byte)(v >> 24)); w.Write((byte)(v >> 16)); w.Write((byte)(v >> 8)); w.Write((byte)v); };
            Action<string> tag = s => w.Write(Encoding.ASCII.GetBytes(s));

            int descOffset = 128 + 4 + 2 * 12;
            int descLength = 12 + description.Length + 1 + 8 + 67;
            int wtptOffset = descOffset + ((descLength + 3) & ~3);
            int size = wtptOffset + 20;

            be((uint)size); tag("none"); be(0x02100000); tag("mntr"); tag("RGB "); tag("XYZ ");
            w.Write(new byte[12]); tag("acsp"); tag("MSFT"); be(0); be(0); be(0); be(0); be(0); be(0);
            be(0); be(0x0000F6D6); be(0x00010000); be(0x0000D32D); be(0);
            w.Write(new byte[128 - (int)m.Position]);
            be(2);
            tag("desc"); be((uint)descOffset); be((uint)descLength);
            tag("wtpt"); be((uint)wtptOffset); be(20);
            tag("desc"); be(0); be((uint)description.Length + 1); w.Write(Encoding.ASCII.GetBytes(description)); w.Write((byte)0);
            w.Write(new byte[8 + 67]);
            w.Write(new byte[wtptOffset - (int)m.Position]);
            tag("XYZ "); be(0); be(0x0000F351); be(0x00010000); be(0x000116CC);
            w.Flush();
            return new ColorProfile(m.ToArray());
        }

        public object Clone()
        {
            return new ColorProfile(_data);
        }

        public void Dispose()
        {
        }

        public static bool operator ==(ColorProfile a, ColorProfile b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if ((object)a == null || (object)b == null)
                return false;
            return a.Equals(b);
        }

        public static bool operator !=(ColorProfile a, ColorProfile b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            ColorProfile other = obj as ColorProfile;
            if ((object)other == null || other._data.Length != _data.Length)
                return false;
            for (int i = 0; i < _data.Length; i++)
                if (_data[i] != other._data[i])
                    return false;
            return true;
        }

        public override int GetHashCode()
        {
            int hash = _data.Length;
            for (int i = 0; i < _data.Length; i += 7)
                hash = hash * 31 + _data[i];
            return hash;
        }
    }
}

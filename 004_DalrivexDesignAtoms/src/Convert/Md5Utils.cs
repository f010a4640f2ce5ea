/*
 * Turns files, values and objects into byte sequences and MD5 digests, mostly shown as
 * 32-character upper-case hex strings used as ids and cache names. A file id is built from the
 * path, length and last write time, not from the content. ComputeObjectsHash and
 * ComputeObjectsCacheName pack their arguments into bytes that ComputeFileIdString hashes, and the
 * GetBytes overloads serialize geometry or digest a stream. All members are static and keep no
 * state, except the instance GetFileId, which exposes ComputeFileId through IMd5Util.
 */
namespace Dalrivex.DesignAtoms.Convert
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using Newtonsoft.Json;
    using Dalrivex.DesignAtoms.Model.Utils;

    public class Md5Utils : IMd5Util
    {
        public byte[] GetFileId(string imagePath)
        {
            return ComputeFileId(imagePath);
        }

        /// <summary>
        /// A null or empty name, or a path with no file, gives an empty array. The result changes
        /// when the file is resized or its timestamp moves, not when content is rewritten at the
        /// same length and timestamp.
        /// </summary>
        public static byte[] ComputeFileId(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return new byte[0];
            }

            var fileInfo = new FileInfo(fileName);
            return ComputeObjectsHash(fileName, fileInfo.Length, fileInfo.LastWriteTime);
        }

        /// <summary>
        /// Concatenates raw bytes with no separators or type tags, so ("ab", "c") and ("a", "bc")
        /// give the same result. Int 5 and long 5 also match, since ints are widened to 8 bytes. A
        /// null or any other type throws NotImplementedException.
        /// </summary>
        public static byte[] ComputeObjectsHash(params object[] objects)
        {
            var bytes = new List<byte>();

            foreach (object o in objects)
            {
                if (o is string)
                {
                    bytes.AddRange(Encoding.UTF8.GetBytes((string)o));
                }
                else if (o is int || o is long)
                {
                    bytes.AddRange(BitConverter.GetBytes(System.Convert.ToInt64(o)));
                }
                else if (o is DateTime)
                {
                    // ToBinary folds the DateTimeKind into the 8 bytes, so changing Kind changes
                    // the id.
                    bytes.AddRange(BitConverter.GetBytes(((DateTime)o).ToBinary()));
                }
                else if (o is byte[])
                {
                    bytes.AddRange((byte[])o);
                }
                else
                {
                    throw new NotImplementedException();
                }
            }

            return bytes.ToArray();
        }

        /// <summary>
        /// Runs the blocks through one MD5 instance in order and finishes with the last, so the
        /// digest equals MD5 of all blocks joined together. An empty list throws ArgumentException,
        /// and a single block goes straight to TransformFinalBlock.
        /// </summary>
        public static byte[] CalculateMD5ByteArray(IList<byte[]> multiBlockData)
        {
            if (!multiBlockData.Any())
            {
                throw new ArgumentException("multiBlockData is empty!");
            }

            using (var md5 = MD5.Create())
            {
                for (int i = 0; i < multiBlockData.Count; i++)
                {
                    var block = multiBlockData[i];
                    if (i == multiBlockData.Count - 1)
                    {
                        md5.TransformFinalBlock(block, 0, block.Length);
                    }
                    else
                    {
                        // Passing the block as its own output buffer works because TransformBlock
                        // copies the input to the output unchanged.
                        md5.TransformBlock(block, 0, block.Length, block, 0);
                    }
                }

                return md5.Hash;
            }
        }

        /// <summary>
        /// Hashes the ComputeFileId bytes, not the file content, and strips the dashes from
        /// BitConverter.ToString to give upper-case hex. A missing file still gives a 32-character
        /// string: the hash of no bytes.
        /// </summary>
        public static string ComputeFileIdString(string fileName)
        {
            using (var md5 = MD5.Create())
            {
                byte[] bytes = ComputeFileId(fileName);
                md5.TransformFinalBlock(bytes, 0, bytes.Length);
                return BitConverter.ToString(md5.Hash).Replace("-", string.Empty);
            }
        }

        public static string ComputeFileIdString(byte[] bytes)
        {
            using (var md5 = MD5.Create())
            {
                md5.TransformFinalBlock(bytes, 0, bytes.Length);
                return BitConverter.ToString(md5.Hash).Replace("-", string.Empty);
            }
        }

        public static string ComputeStringId(string str)
        {
            return ComputeFileIdString(Encoding.UTF8.GetBytes(str));
        }

        /// <summary>
        /// A null adds four zero bytes. Strings, floats, DateTimeOffsets and ints add only the four
        /// bytes of their GetHashCode, so int 0 and null contribute the same bytes. Types must
        /// match exactly, so a long or double throws NotImplementedException, while byte arrays go
        /// in raw. The postfix is appended after the 32 hex characters.
        /// </summary>
        public static string ComputeObjectsCacheName(object[] objects, string postfix)
        {
            if (objects == null)
            {
                throw new ArgumentNullException(nameof(objects));
            }

            if (objects.Length == 0)
            {
                throw new ArgumentException("Objects argument must have at least one value", nameof(objects));
            }

            var itemBytes = new List<byte>();

            foreach (object o in objects)
            {
                if (o == null)
                {
                    itemBytes.AddRange(BitConverter.GetBytes(0));
                    continue;
                }

                Type type = o.GetType();
                if (type == typeof(string))
                {
                    var value = (string)o;
                    itemBytes.AddRange(BitConverter.GetBytes(value.GetHashCode()));
                }
                else if (type == typeof(float))
                {
                    var value = (float)o;
                    itemBytes.AddRange(BitConverter.GetBytes(value.GetHashCode()));
                }
                else if (type == typeof(DateTimeOffset))
                {
                    var value = (DateTimeOffset)o;
                    itemBytes.AddRange(BitConverter.GetBytes(value.GetHashCode()));
                }
                else if (type == typeof(int))
                {
                    var value = (int)o;
                    itemBytes.AddRange(BitConverter.GetBytes(value.GetHashCode()));
                }
                else if (type == typeof(byte[]))
                {
                    itemBytes.AddRange((byte[])o);
                }
                else
                {
                    throw new NotImplementedException();
                }
            }

            return ComputeFileIdString(itemBytes.ToArray()) + postfix;
        }

        /// <summary>
        /// Reads the whole file from its start and closes the stream on return.
        /// </summary>
        public static string CalculateMD5(FileInfo file)
        {
            using (var stream = file.OpenRead())
            {
                return CalculateMD5(stream);
            }
        }

        /// <summary>
        /// Produces upper-case hex through ByteToChar, the same format ComputeFileIdString gives.
        /// </summary>
        public static string CalculateMD5(byte[] data)
        {
            using (var md5 = MD5.Create())
            {
                return new string(ByteToChar(md5.ComputeHash(data)));
            }
        }

        /// <summary>
        /// The digest follows Json.NET's serialization of obj, so renaming, reordering or adding
        /// serialized members changes it.
        /// </summary>
        public static string GetMd5(object obj)
        {
            var json = JsonConvert.SerializeObject(obj);
            var bytes = new List<byte>(Encoding.UTF8.GetByteCount(json));
            bytes.AddRange(Encoding.UTF8.GetBytes(json));
            return Md5Utils.CalculateMD5(bytes.ToArray());
        }

        public static string CalculateMD5(Stream stream)
        {
            return new string(ByteToChar(GetBytes(stream).ToArray()));
        }

        /// <summary>
        /// Hashes from the current position to the end and returns the 16-byte digest. A seekable
        /// stream is moved back to where it started; a non-seekable one is left consumed.
        /// </summary>
        public static IEnumerable<byte> GetBytes(Stream stream)
        {
            var initialPosition = stream.CanSeek ? stream.Position : -1;
            using (var md5 = MD5.Create())
            {
                var data = md5.ComputeHash(stream);
                if (stream.CanSeek && initialPosition >= 0)
                {
                    stream.Position = initialPosition;
                }

                return data;
            }
        }

        /// <summary>
        /// Writes X, Y, Width and Height as four 4-byte floats in machine byte order, 16 bytes in
        /// all, and null gives an empty array. The point and size overloads below follow the same
        /// pattern with 8 bytes.
        /// </summary>
        public static IEnumerable<byte> GetBytes(RectangleF? rectangle)
        {
            var bytes = new List<byte>();

            if (rectangle != null)
            {
                var rect = rectangle.Value;
                bytes.AddRange(BitConverter.GetBytes(rect.X));
                bytes.AddRange(BitConverter.GetBytes(rect.Y));
                bytes.AddRange(BitConverter.GetBytes(rect.Width));
                bytes.AddRange(BitConverter.GetBytes(rect.Height));
            }

            return bytes.ToArray();
        }

        public static IEnumerable<byte> GetBytes(PointF? point)
        {
            var bytes = new List<byte>();

            if (point != null)
            {
                var p = point.Value;
                bytes.AddRange(BitConverter.GetBytes(p.X));
                bytes.AddRange(BitConverter.GetBytes(p.Y));
            }

            return bytes.ToArray();
        }

        public static IEnumerable<byte> GetBytes(SizeF? size)
        {
            var bytes = new List<byte>();

            if (size != null)
            {
                var s = size.Value;
                bytes.AddRange(BitConverter.GetBytes(s.Width));
                bytes.AddRange(BitConverter.GetBytes(s.Height));
            }

            return bytes.ToArray();
        }

        /// <summary>
        /// Writes the high nibble first. Values 0 to 9 add 0x30 to reach '0' to '9', and values 10
        /// to 15 add 0x37 to reach 'A' to 'F', so byte 0x3F becomes "3F".
        /// </summary>
        private static char[] ByteToChar(byte[] bytes)
        {
            var chars = new char[bytes.Length * 2];
            byte b;
            for (var bx = 0; bx < bytes.Length; ++bx)
            {
                b = ((byte)(bytes[bx] >> 4));
                chars[bx * 2] = (char)(b > 9 ? b + 0x37 : b + 0x30);
                b = ((byte)(bytes[bx] & 0x0F));
                chars[bx * 2 + 1] = (char)(b > 9 ? b + 0x37 : b + 0x30);
            }
            return chars;
        }
    }
}

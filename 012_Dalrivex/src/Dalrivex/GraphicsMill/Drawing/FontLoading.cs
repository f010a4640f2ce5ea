using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    public sealed partial class CustomFontRegistry
    {
        /// <summary>Gets whether the registry holds a font of the PostScript name.</summary>
        public bool Contains(string postscriptName)
        {
            return FontList.Exists(f => string.Equals(f.PostscriptName, postscriptName, StringComparison.Ordinal));
        }

        /// <summary>Adds the fonts of a font file (TrueType, OpenType or a collection of them).</summary>
        public ReadOnlyCollection<FontAddResult> Add(string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            return Add(File.ReadAllBytes(fileName));
        }

        /// <summary>Adds the fonts of font data read from the stream.</summary>
        public ReadOnlyCollection<FontAddResult> Add(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            using (MemoryStream buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return Add(buffer.ToArray());
            }
        }

        private ReadOnlyCollection<FontAddResult> Add(byte[] data)
        {
            CheckIfDisposed();
            List<FontAddResult> results = new List<FontAddResult>();
            List<FontInfo> fonts = FontList;
            foreach (FontInfo face in SfntNames.Read(data))
            {
                FontInfo existing = fonts.Find(f => string.Equals(f.PostscriptName, face.PostscriptName, StringComparison.Ordinal));
                if (existing != null && _postscriptNameCollisionPolicy == PostscriptNameCollisionPolicy.Skip)
                {
                    results.Add(new FontAddResult(face.PostscriptName, FontAddStatus.AlreadyExists, existing.PostscriptName));
                    continue;
                }
                if (existing != null)
                    fonts.Remove(existing);
                fonts.Add(face);
                PrivateFonts.Add(face.PostscriptName, face.Family, data);
                results.Add(new FontAddResult(face.PostscriptName, FontAddStatus.Added, null));
            }
            if (results.Count == 0)
                throw new FontException("The data is not a TrueType or OpenType font.");
            ResetFamilies();
            return results.AsReadOnly();
        }
    }

    public partial class FontRegistry
    {
        /// <summary>Gets the list of fonts the registry holds, without filling it from the installed fonts.</summary>
        internal List<FontInfo> FontList
        {
            get { return _fonts ?? (_fonts = new List<FontInfo>()); }
        }

        /// <summary>Makes the family list be built again on its next read.</summary>
        internal void ResetFamilies()
        {
            _fontFamilies = null;
        }
    }

    /// <summary>The font families System.Drawing draws the fonts added to custom registries with, by PostScript name.</summary>
    internal static class PrivateFonts
    {
        private static readonly PrivateFontCollection s_collection = new PrivateFontCollection();
        private static readonly Dictionary<string, FontFamily> s_families = new Dictionary<string, FontFamily>(StringComparer.OrdinalIgnoreCase);

        public static void Add(string postscriptName, string family, byte[] data)
        {
            lock (s_families)
            {
                if (s_families.ContainsKey(postscriptName))
                    return;
                IntPtr memory = Marshal.AllocCoTaskMem(data.Length);
                Marshal.Copy(data, 0, memory, data.Length);
                try
                {
                    s_collection.AddMemoryFont(memory, data.Length);
                }
                catch (Exception)
                {
                    Marshal.FreeCoTaskMem(memory);
                    return;
                }
                // libgdiplus does not list the families in the order they were added: the family of the font's own name table is taken.
                FontFamily added = Array.Find(s_collection.Families, f => string.Equals(f.Name, family, StringComparison.OrdinalIgnoreCase));
                if (added != null)
                    s_families[postscriptName] = added;
            }
        }

        public static FontFamily Find(string postscriptName)
        {
            if (string.IsNullOrEmpty(postscriptName))
                return null;
            lock (s_families)
            {
                FontFamily family;
                return s_families.TryGetValue(postscriptName, out family) ? family : null;
            }
        }
    }

    /// <summary>Reads the names of the faces of TrueType and OpenType font data from their 'name' tables.</summary>
    internal static class SfntNames
    {
        public static List<FontInfo> Read(byte[] data)
        {
            List<FontInfo> faces = new List<FontInfo>();
            if (data.Length < 12)
                return faces;
            if (Tag(data, 0) == "ttcf")
            {
                int count = (int)U32(data, 8);
                for (int i = 0; i < count && 16 + i * 4 <= data.Length; i++)
                    AddFace(data, (int)U32(data, 12 + i * 4), faces);
            }
            else
            {
                AddFace(data, 0, faces);
            }
            return faces;
        }

        private static void AddFace(byte[] data, int offset, List<FontInfo> faces)
        {
            if (offset < 0 || offset + 12 > data.Length)
                return;
            int tables = U16(data, offset + 4);
            for (int i = 0; i < tables; i++)
            {
                int record = offset + 12 + i * 16;
                if (record + 16 > data.Length)
                    return;
                if (Tag(data, record) != "name")
                    continue;
                int table = (int)U32(data, record + 8);
                string[] names = ReadNames(data, table);
                string postscriptName = names[6] ?? (names[4] ?? names[1] ?? string.Empty).Replace(" ", string.Empty);
                if (string.IsNullOrEmpty(postscriptName))
                    return;
                faces.Add(new FontInfo(postscriptName, names[1] ?? postscriptName, names[2] ?? "Regular", names[4] ?? postscriptName, new ReadOnlyCollection<string>(new List<string>())));
                return;
            }
        }

        /// <summary>Gets the names of the ids 0 to 6; Windows Unicode names are preferred to Macintosh Roman ones.</summary>
        private static string[] ReadNames(byte[] data, int table)
        {
            string[] names = new string[7];
            bool[] fromWindows = new bool[7];
            if (table + 6 > data.Length)
                return names;
            int count = U16(data, table + 2);
            int strings = table + U16(data, table + 4);
            for (int i = 0; i < count; i++)
            {
                int record = table + 6 + i * 12;
                if (record + 12 > data.Length)
                    break;
                int platform = U16(data, record), encoding = U16(data, record + 2), id = U16(data, record + 6);
                int length = U16(data, record + 8), start = strings + U16(data, record + 10);
                if (id > 6 || start + length > data.Length)
                    continue;
                if (platform == 3 && (encoding == 1 || encoding == 0 || encoding == 10))
                {
                    names[id] = Encoding.BigEndianUnicode.GetString(data, start, length);
                    fromWindows[id] = true;
                }
                else if (platform == 1 && encoding == 0 && !fromWindows[id])
                {
                    names[id] = Encoding.ASCII.GetString(data, start, length);
                }
            }
            return names;
        }

        private static string Tag(byte[] data, int offset)
        {
            return Encoding.ASCII.GetString(data, offset, 4);
        }

        private static int U16(byte[] data, int offset)
        {
            return data[offset] << 8 | data[offset + 1];
        }

        private static uint U32(byte[] data, int offset)
        {
            return (uint)(data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3]);
        }
    }
}

// Stand-in for the native imaging engine, which is not served: reads and writes the EXIF block (APP1) of JPEG data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ImagingFramework
{
	/// <summary>
	/// The EXIF block of JPEG data: a TIFF structure whose directories hold the tags of the image
	/// (directory 0), EXIF (2), GPS (3) and interoperability (4). A tag is handed on as its
	/// directory and id (directory &lt;&lt; 16 | id), its TIFF type and its value bytes in little-endian
	/// order. The thumbnail directory (1) is neither read nor written.
	/// </summary>
	public static class ExifSegment
	{
		private const int ExifPointer = 0x8769, GpsPointer = 0x8825, InteropPointer = 0xA005;
		private static readonly byte[] Header = Encoding.ASCII.GetBytes("Exif\0\0");

		/// <summary>Gets the tags of the EXIF block of the JPEG data; none when it has no block.</summary>
		public static List<Tuple<int, short, byte[]>> Read(byte[] jpeg)
		{
			List<Tuple<int, short, byte[]>> tags = new List<Tuple<int, short, byte[]>>();
			int start, length;
			if (!Find(jpeg, out start, out length))
				return tags;
			byte[] tiff = new byte[length - 8];
			Array.Copy(jpeg, start + 10, tiff, 0, tiff.Length);
			if (tiff.Length < 8)
				return tags;
			bool big = tiff[0] == 'M';
			ReadDirectory(tiff, big, (int)U32(tiff, 4, big), 0, tags, 0);
			return tags;
		}

		private static void ReadDirectory(byte[] tiff, bool big, int offset, int directory, List<Tuple<int, short, byte[]>> tags, int depth)
		{
			if (offset < 8 || offset + 2 > tiff.Length || depth > 2)
				return;
			int count = U16(tiff, offset, big);
			for (int i = 0; i < count; i++)
			{
				int entry = offset + 2 + i * 12;
				if (entry + 12 > tiff.Length)
					return;
				int id = U16(tiff, entry, big), type = U16(tiff, entry + 2, big);
				long items = U32(tiff, entry + 4, big);
				if (id == ExifPointer || id == GpsPointer || id == InteropPointer)
				{
					ReadDirectory(tiff, big, (int)U32(tiff, entry + 8, big), id == ExifPointer ? 2 : id == GpsPointer ? 3 : 4, tags, depth + 1);
					continue;
				}
				int size = Size(type);
				long bytes = items * size;
				if (size == 0 || bytes > tiff.Length)
					continue;
				int at = bytes <= 4 ? entry + 8 : (int)U32(tiff, entry + 8, big);
				if (at < 0 || at + bytes > tiff.Length)
					continue;
				byte[] value = new byte[bytes];
				Array.Copy(tiff, at, value, 0, value.Length);
				if (big)
				{
					int part = type == 5 || type == 10 ? 4 : size;
					for (int p = 0; p + part <= value.Length; p += part)
						Array.Reverse(value, p, part);
				}
				tags.Add(Tuple.Create(directory << 16 | id, (short)type, value));
			}
		}

		/// <summary>Writes the JPEG data with an EXIF block of the tags after its start (and JFIF) marker, in place of an EXIF block it has.</summary>
		public static void Write(byte[] jpeg, IList<Tuple<int, short, byte[]>> tags, Stream output)
		{
			byte[] block = Build(tags);
			int position = 2;
			while (position + 4 <= jpeg.Length && jpeg[position] == 0xFF && jpeg[position + 1] == 0xE0)
				position += 2 + (jpeg[position + 2] << 8 | jpeg[position + 3]);
			output.Write(jpeg, 0, position);
			if (block.Length + 2 <= 0xFFFF)
			{
				output.WriteByte(0xFF);
				output.WriteByte(0xE1);
				output.WriteByte((byte)((block.Length + 2) >> 8));
				output.WriteByte((byte)(block.Length + 2));
				output.Write(block, 0, block.Length);
			}
			int start, length;
			if (Find(jpeg, out start, out length) && start >= position)
			{
				output.Write(jpeg, position, start - position);
				position = start + 2 + length;
			}
			output.Write(jpeg, position, jpeg.Length - position);
		}

		/// <summary>Builds the EXIF header and the little-endian TIFF structure of the tags.</summary>
		private static byte[] Build(IList<Tuple<int, short, byte[]>> tags)
		{
			SortedDictionary<int, SortedDictionary<int, Tuple<int, short, byte[]>>> directories = new SortedDictionary<int, SortedDictionary<int, Tuple<int, short, byte[]>>>();
			foreach (int directory in new[] { 0, 2, 3, 4 })
				directories[directory] = new SortedDictionary<int, Tuple<int, short, byte[]>>();
			foreach (Tuple<int, short, byte[]> tag in tags)
			{
				SortedDictionary<int, Tuple<int, short, byte[]>> directory;
				if (directories.TryGetValue(tag.Item1 >> 16, out directory) && Size(tag.Item2) > 0)
					directory[tag.Item1 & 0xFFFF] = tag;
			}
			// Pointer entries lead from the image directory to the EXIF and GPS ones, and from EXIF to interoperability.
			if (directories[4].Count > 0)
				directories[2][InteropPointer] = Tuple.Create(InteropPointer, (short)4, new byte[4]);
			if (directories[2].Count > 0)
				directories[0][ExifPointer] = Tuple.Create(ExifPointer, (short)4, new byte[4]);
			if (directories[3].Count > 0)
				directories[0][GpsPointer] = Tuple.Create(GpsPointer, (short)4, new byte[4]);
			Dictionary<int, int> offsets = new Dictionary<int, int>();
			int next = 8;
			foreach (KeyValuePair<int, SortedDictionary<int, Tuple<int, short, byte[]>>> directory in directories)
			{
				if (directory.Value.Count == 0 && directory.Key != 0)
					continue;
				offsets[directory.Key] = next;
				next += 2 + directory.Value.Count * 12 + 4;
				foreach (Tuple<int, short, byte[]> tag in directory.Value.Values)
					if (tag.Item3.Length > 4)
						next += tag.Item3.Length + (tag.Item3.Length & 1);
			}
			byte[] tiff = new byte[next];
			tiff[0] = tiff[1] = (byte)'I';
			tiff[2] = 42;
			PutU32(tiff, 4, 8);
			foreach (KeyValuePair<int, int> placed in offsets)
			{
				SortedDictionary<int, Tuple<int, short, byte[]>> directory = directories[placed.Key];
				int at = placed.Value, data = at + 2 + directory.Count * 12 + 4;
				PutU16(tiff, at, directory.Count);
				int entry = at + 2;
				foreach (KeyValuePair<int, Tuple<int, short, byte[]>> tag in directory)
				{
					byte[] value = tag.Value.Item3;
					if (tag.Key == ExifPointer || tag.Key == GpsPointer || tag.Key == InteropPointer)
						value = BitConverter.GetBytes((uint)offsets[tag.Key == ExifPointer ? 2 : tag.Key == GpsPointer ? 3 : 4]);
					PutU16(tiff, entry, tag.Key);
					PutU16(tiff, entry + 2, tag.Value.Item2);
					PutU32(tiff, entry + 4, (uint)(value.Length / Size(tag.Value.Item2)));
					if (value.Length <= 4)
					{
						Array.Copy(value, 0, tiff, entry + 8, value.Length);
					}
					else
					{
						PutU32(tiff, entry + 8, (uint)data);
						Array.Copy(value, 0, tiff, data, value.Length);
						data += value.Length + (value.Length & 1);
					}
					entry += 12;
				}
			}
			byte[] block = new byte[Header.Length + tiff.Length];
			Header.CopyTo(block, 0);
			tiff.CopyTo(block, Header.Length);
			return block;
		}

		/// <summary>Finds the APP1 segment with the EXIF header before the image data: where its marker starts and the length its header gives.</summary>
		private static bool Find(byte[] jpeg, out int start, out int length)
		{
			start = length = 0;
			int position = 2;
			while (position + 4 <= jpeg.Length && jpeg[position] == 0xFF && jpeg[position + 1] != 0xDA)
			{
				int segment = jpeg[position + 2] << 8 | jpeg[position + 3];
				if (jpeg[position + 1] == 0xE1 && segment >= 16 && position + 2 + segment <= jpeg.Length)
				{
					bool exif = true;
					for (int i = 0; i < Header.Length; i++)
						exif &= jpeg[position + 4 + i] == Header[i];
					if (exif)
					{
						start = position;
						length = segment;
						return true;
					}
				}
				position += 2 + segment;
			}
			return false;
		}

		/// <summary>Gets the size of one value of a TIFF type, or 0 for an unknown type.</summary>
		private static int Size(int type)
		{
			switch (type)
			{
				case 1: case 2: case 6: case 7: return 1;
				case 3: case 8: return 2;
				case 4: case 9: case 11: return 4;
				case 5: case 10: case 12: return 8;
				default: return 0;
			}
		}

		private static int U16(byte[] data, int at, bool big)
		{
			return big ? data[at] << 8 | data[at + 1] : data[at + 1] << 8 | data[at];
		}

		private static long U32(byte[] data, int at, bool big)
		{
			return big ? (long)(uint)(data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3])
				: (uint)(data[at + 3] << 24 | data[at + 2] << 16 | data[at + 1] << 8 | data[at]);
		}

		private static void PutU16(byte[] data, int at, int value)
		{
			data[at] = (byte)value;
			data[at + 1] = (byte)(value >> 8);
		}

		private static void PutU32(byte[] data, int at, uint value)
		{
			BitConverter.GetBytes(value).CopyTo(data, at);
		}
	}
}

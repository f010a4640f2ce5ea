using System;
using System.IO;
using System.Text;


namespace Dalrivex.GraphicsMill.Codecs
{
    /// <summary>Recognizes image formats and creates the readers and writers of the library.</summary>
    public static class CodecsRegistry
    {
        /// <summary>Opens a file for reading; a file that cannot be opened fails with MediaProviderException.</summary>
        internal static Stream OpenRead(string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            try
            {
                return new System.IO.FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (IOException e)
            {
                throw new MediaProviderException(e.Message, e);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new MediaProviderException(e.Message, e);
            }
        }

        /// <summary>Recognizes the format from the first bytes of the stream; the position is kept.</summary>
        public static FileFormat RecognizeFormat(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            long position = stream.Position;
            byte[] head = new byte[64];
            int read = 0, n;
            while (read < head.Length && (n = stream.Read(head, read, head.Length - read)) > 0)
                read += n;
            stream.Position = position;

            string ascii = Encoding.ASCII.GetString(head, 0, read);
            if (read >= 8 && head[0] == 0x89 && ascii.Substring(1, 3) == "PNG")
                return FileFormat.Png;
            if (read >= 3 && head[0] == 0xFF && head[1] == 0xD8 && head[2] == 0xFF)
                return FileFormat.Jpeg;
            if (ascii.StartsWith("GIF8"))
                return FileFormat.Gif;
            if (ascii.StartsWith("BM"))
                return FileFormat.Bmp;
            if (ascii.StartsWith("II*\0") || ascii.StartsWith("MM\0*"))
                return FileFormat.Tiff;
            if (ascii.StartsWith("8BPS"))
                return FileFormat.Psd;
            if (ascii.StartsWith("%PDF"))
                return FileFormat.Pdf;
            if (ascii.StartsWith("%!PS") || (read >= 4 && head[0] == 0xC5 && head[1] == 0xD0 && head[2] == 0xD3 && head[3] == 0xC6))
                return FileFormat.Eps;
            if (ascii.StartsWith("RIFF") && read >= 12 && ascii.Substring(8, 4) == "WEBP")
                return FileFormat.WebP;
            if (ascii.StartsWith("PK") && ascii.Contains("mimetype") && ascii.Contains("indesign"))
                return FileFormat.Idml;
            string text = ascii.TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
            if (text.StartsWith("<svg") || (text.StartsWith("<?xml") && ReadsSvg(stream)))
                return FileFormat.Svg;
            return FileFormat.Unknown;
        }

        private static bool ReadsSvg(Stream stream)
        {
            long position = stream.Position;
            byte[] buffer = new byte[4096];
            int read = stream.Read(buffer, 0, buffer.Length);
            stream.Position = position;
            return Encoding.UTF8.GetString(buffer, 0, read).Contains("<svg");
        }

        /// <summary>Deduces the format from the extension of a file name.</summary>
        public static FileFormat DeduceFormat(string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".jpg": case ".jpeg": case ".jpe": case ".jfif": return FileFormat.Jpeg;
                case ".png": return FileFormat.Png;
                case ".bmp": case ".dib": return FileFormat.Bmp;
                case ".gif": return FileFormat.Gif;
                case ".tif": case ".tiff": return FileFormat.Tiff;
                case ".psd": return FileFormat.Psd;
                case ".pdf": return FileFormat.Pdf;
                case ".eps": return FileFormat.Eps;
                case ".webp": return FileFormat.WebP;
                case ".tga": return FileFormat.Tga;
                case ".svg": return FileFormat.Svg;
                case ".idml": return FileFormat.Idml;
                case ".ai": return FileFormat.Ai;
                default: return FileFormat.Unknown;
            }
        }

        public static ImageReader CreateReader(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            ImageReader reader = CreateReader(RecognizeFormat(stream), stream);
            if (reader == null)
                throw new MediaUnsupportedException();
            return reader;
        }

        public static ImageReader CreateReader(string fileName)
        {
            Stream stream = OpenRead(fileName);
            try
            {
                FileFormat format = RecognizeFormat(stream);
                if (format == FileFormat.Unknown)
                    format = DeduceFormat(fileName);
                stream.Dispose();
                ImageReader reader = CreateReader(format, fileName);
                if (reader == null)
                    throw new MediaUnsupportedException();
                return reader;
            }
            finally
            {
                stream.Dispose();
            }
        }

        /// <summary>Creates the reader of a format for a stream, or null for a format without a reader.</summary>
        internal static ImageReader CreateReader(FileFormat format, Stream stream)
        {
            ImageReader reader;
            switch (format)
            {
                case FileFormat.Png: reader = new PngReader(stream); break;
                case FileFormat.Jpeg: reader = new JpegReader(stream); break;
                case FileFormat.Gif: reader = new GifReader(stream); break;
                case FileFormat.Bmp: reader = new BmpReader(stream); break;
                case FileFormat.Tiff: reader = new TiffReader(stream); break;
                case FileFormat.Pdf: reader = new PdfReader(stream); break;
                case FileFormat.Svg: reader = new SvgReader(stream, AdvancedDrawing.FontRegistry.Installed); break;
                case FileFormat.Psd: reader = new Psd.PsdReader(stream); break;
                case FileFormat.Eps: reader = new EpsReader(stream); break;
                case FileFormat.WebP: reader = new WebPReader(stream); break;
                case FileFormat.Tga: reader = new TgaReader(stream); break;
                case FileFormat.Idml: reader = new Idml.IdmlReader(stream, AdvancedDrawing.FontRegistry.Installed); break;
                default: return null;
            }
            reader.FileFormat = format;
            return reader;
        }

        /// <summary>Creates the reader of a format for a file, or null for a format without a reader.</summary>
        internal static ImageReader CreateReader(FileFormat format, string fileName)
        {
            ImageReader reader;
            switch (format)
            {
                case FileFormat.Png: reader = new PngReader(fileName); break;
                case FileFormat.Jpeg: reader = new JpegReader(fileName); break;
                case FileFormat.Gif: reader = new GifReader(fileName); break;
                case FileFormat.Bmp: reader = new BmpReader(fileName); break;
                case FileFormat.Tiff: reader = new TiffReader(fileName); break;
                case FileFormat.Pdf: reader = new PdfReader(fileName); break;
                case FileFormat.Svg: reader = new SvgReader(fileName, AdvancedDrawing.FontRegistry.Installed); break;
                case FileFormat.Psd: reader = new Psd.PsdReader(fileName); break;
                case FileFormat.Eps: reader = new EpsReader(fileName); break;
                case FileFormat.WebP: reader = new WebPReader(fileName); break;
                case FileFormat.Tga: reader = new TgaReader(fileName); break;
                case FileFormat.Idml: reader = new Idml.IdmlReader(fileName, AdvancedDrawing.FontRegistry.Installed); break;
                default: return null;
            }
            reader.FileFormat = format;
            return reader;
        }

        public static ImageWriter CreateWriter(FileFormat format, Stream stream)
        {
            switch (format)
            {
                case FileFormat.Png: return new PngWriter(stream);
                case FileFormat.Jpeg: return new JpegWriter(stream);
                case FileFormat.Gif: return new GifWriter(stream);
                case FileFormat.Bmp: return new BmpWriter(stream);
                case FileFormat.Tiff: return new TiffWriter(stream);
                case FileFormat.Pdf: return new PdfWriter(stream);
                default: throw new MediaUnsupportedException();
            }
        }

        public static ImageWriter CreateWriter(FileFormat format, string fileName)
        {
            switch (format)
            {
                case FileFormat.Png: return new PngWriter(fileName);
                case FileFormat.Jpeg: return new JpegWriter(fileName);
                case FileFormat.Gif: return new GifWriter(fileName);
                case FileFormat.Bmp: return new BmpWriter(fileName);
                case FileFormat.Tiff: return new TiffWriter(fileName);
                case FileFormat.Pdf: return new PdfWriter(fileName);
                default: throw new MediaUnsupportedException();
            }
        }
    }
}

using System;
using System.IO;
using System.Linq;
using Dalrivex.GraphicsMill.Codecs.Psd;
using Dalrivex.GraphicsMill.Templates;
using ImageMagick;

namespace PsdTemplatesExample
{
    /// <summary>
    /// Part 015 in use: fonts resolved through FontResolver (a folder of fonts, then the Google Fonts
    /// and FontSquirrel sources at the font server address), and a PSD template rendered to PNG by
    /// PsdProcessor. A PSD path that does not exist first gets a sample of two raster layers.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string[] options = args.Where(a => a.StartsWith("--font-server=")).ToArray();
            args = args.Except(options).ToArray();
            if (args.Length < 3)
            {
                Console.WriteLine("Usage: PsdTemplatesExample.exe PSD OUT.png FONT_FOLDER [FONT_NAME...] [--font-server=URL]");
                return 1;
            }
            // The sample is written before System.Drawing loads libgdiplus: Magick.NET's engine,
            // loaded the ordinary way after it, would clash with the system GLib.
            if (!File.Exists(args[0]))
                WriteSample(args[0]);
            if (options.Length > 0)
                FontSourceSettings.FontServerAddress = options[0].Substring("--font-server=".Length);

            var resolver = new FontResolver(Path.Combine(Path.GetTempPath(), "PsdTemplatesExample-fonts"));
            resolver.AddSource(new FileSystemSource(args[2]));
            resolver.AddSource(new GoogleFontSource("example-key"));
            resolver.AddSource(new SquirrelFontSource());
            foreach (string fontName in args.Skip(3))
                Console.WriteLine("Font {0}: {1}", fontName, resolver.Find(fontName) ? "found" : "not found");

            var processor = new PsdProcessor(resolver)
            {
                // Raster layers are drawn here, each at its offset; the other layers go to
                // PsdProcessor.
                FrameCallback = (p, frame) => frame.Type == FrameType.RasterImage ? frame.ToGraphicsContainer(p.FontResolver.FontRegistry) : p.ProcessFrame(frame)
            };
            Console.WriteLine("Missing fonts: {0}", string.Join(", ", processor.GetMissingFonts(args[0])));
            processor.Render(args[0], args[1]);
            Console.WriteLine("Rendered {0} to {1}", args[0], args[1]);
            return 0;
        }

        /// <summary>Writes a 120x80 PSD: a red layer "Red" at (10, 10) and a half-transparent blue layer "Blue" at (60, 30).</summary>
        private static void WriteSample(string path)
        {
            using (var layers = new MagickImageCollection())
            {
                var red = new MagickImage(MagickColors.Red, 60, 40) { Label = "Red", Page = new MagickGeometry(10, 10, 60, 40) };
                var blue = new MagickImage(new MagickColor("#0000FF80"), 50, 40) { Label = "Blue", Page = new MagickGeometry(60, 30, 50, 40) };
                var merged = new MagickImage(MagickColors.Transparent, 120, 80);
                merged.Composite(red, 10, 10, CompositeOperator.Over);
                merged.Composite(blue, 60, 30, CompositeOperator.Over);
                layers.AddRange(new[] { merged, red, blue });
                layers.Write(path, MagickFormat.Psd);
            }
            Console.WriteLine("Wrote a sample PSD of two layers to {0}", path);
        }
    }
}

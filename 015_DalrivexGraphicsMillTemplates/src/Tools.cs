/*
 * Static helpers for font files and drawing geometry. One helper loads each font file into a
 * temporary registry, keeps the file whose face has the wanted PostScript name and deletes the
 * rest. Another derives candidate family names from a PostScript name. A third copies the .ttf and
 * .otf entries of a zip stream into a cache folder. The last computes the axis-aligned bounds of a
 * rectangle after a matrix transform. The methods share no state.
 */
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Path = System.IO.Path;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;

namespace Dalrivex.GraphicsMill.Templates;

internal static class Tools
{
	/// <summary>
	/// Compares names case-insensitively. If several files match, the last one wins. Files that
	/// throw FontException are logged and neither matched nor deleted.
	/// </summary>
	public static bool DeleteUnmatchedFonts(IEnumerable<string> fontPathList, string psFontName, ref string matchFontPath)
	{
		// Reset first so a false return always leaves an empty path.
		matchFontPath = string.Empty;

		using var registry = new CustomFontRegistry();
		foreach (var fontPath in fontPathList)
		{
            try
            {
                var addedFonts = registry.Add(fontPath);

                if (addedFonts.Any(r => string.Equals(r.PostscriptName, psFontName, StringComparison.CurrentCultureIgnoreCase)))
                {
                    matchFontPath = fontPath;
                }
                else
                {
                    File.Delete(fontPath);
                }
            }
            catch (FontException ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

		return !string.IsNullOrEmpty(matchFontPath);
	}

	/// <summary>
	/// For example, "Arial-Bold" gives ["Arial"], and "HelveticaNeueBold" splits into Helvetica,
	/// Neue and Bold, giving ["HelveticaNeue", "Helvetica"].
	/// </summary>
	public static string[] ParseFamilyName(string psFontName)
	{
		//currently we support only following cases:
		//BaseName-Weight; BaseNameWeightSuffix; BaseNameSuffix; BaseNameSuffixWeight
		var regex = new Regex(@"^(\w+)-(\w+)$");
		var match = regex.Match(psFontName);

		if (match.Success)
		{
			// Only the part before the single hyphen is returned; two hyphens fail this pattern
			// because \w excludes '-'.
			return [match.Groups[1].Value];
		}
		else
		{
			var regexPieces = new Regex(@"([A-Z]+[^A-Z]+)");

			var pieces = regexPieces.Matches(psFontName).Cast<Match>().Select(match => match.Value).ToList();
			if (pieces.Count > 1)
			{
				var candidates = new List<string>();
				// The last piece is taken as the weight or suffix and is never a candidate;
				// candidates go from longest to shortest.
				pieces.RemoveAt(pieces.Count - 1);

				while (pieces.Count > 0)
				{
					candidates.Add(String.Join("", pieces));
					pieces.RemoveAt(pieces.Count - 1);
				}

				return candidates.ToArray();
			}

			// With fewer than two pieces, such as the all-capital "ARIAL", the name is returned
			// unchanged.
			return [psFontName];
		}
	}

	/// <summary>
	/// Writes the TrueType and OpenType files of a zip archive into the cache folder and returns
	/// their paths; folders inside the archive are flattened and a file already in the cache is
	/// kept as it is.
	/// </summary>
	public static IEnumerable<string> ExtractFontFilesFromZip(Stream zipStream, string cachePath)
	{
		var files = new List<string>();
		// Passing true leaves the caller's stream open after the archive is disposed.
		using var archive = new ZipArchive(zipStream, ZipArchiveMode.Read, true);
		foreach (var entry in archive.Entries)
		{
			var extension = Path.GetExtension(entry.Name).ToLowerInvariant();
			if (extension != ".ttf" && extension != ".otf")
				continue;

			// Using entry.Name drops folder paths, so same-named entries in different folders
			// share one path: only the first is written, and the path is listed twice.
			var filePath = Path.Combine(cachePath, entry.Name);
			if (!File.Exists(filePath))
				entry.ExtractToFile(filePath);
			files.Add(filePath);
		}

		return files;
	}

	/// <summary>
	/// Worked example: rotating (0,0,10,5) by 90° maps the corners to (0,0), (0,10), (-5,0) and
	/// (-5,10), so the result is (-5,0,5,10).
	/// </summary>
	public static RectangleF GetTransformedBounds(RectangleF sourceRect, Matrix m)
	{
		var points = new PointF[]
		{
			new(sourceRect.Left, sourceRect.Top),
			new(sourceRect.Right, sourceRect.Top),
			new(sourceRect.Left, sourceRect.Bottom),
			new(sourceRect.Right, sourceRect.Bottom)
		};

		using var matrix = m.Clone();
		matrix.TransformPoints(points);

		// Seeding the minimums and maximums with the first corner lets the loop start at index 1.
		var lowX = points[0].X;
		var lowY = points[0].Y;
		var topX = points[0].X;
		var topY = points[0].Y;

		for (int i = 1; i < points.Length; i++)
		{
			if (points[i].X < lowX)
			{
				lowX = points[i].X;
			}

			if (points[i].Y < lowY)
			{
				lowY = points[i].Y;
			}

			if (points[i].X > topX)
			{
				topX = points[i].X;
			}

			if (points[i].Y > topY)
			{
				topY = points[i].Y;
			}
		}

		return new RectangleF(lowX, lowY, topX - lowX, topY - lowY);
	}
}

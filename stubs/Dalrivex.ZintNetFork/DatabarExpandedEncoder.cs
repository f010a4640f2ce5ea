// Stand-in for the Dalrivex.ZintNetFork package (a fork of the ZintNet barcode library), which is not served: the GS1 DataBar Expanded encoder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Dalrivex.ZintNetFork
{
    /// <summary>
    /// Encodes GS1 element strings ("[01]09501101530003[10]ABC") as a single-row GS1 DataBar
    /// Expanded symbol (ISO/IEC 24724): general-purpose data compaction, 12-bit symbol characters
    /// with a check character, finder patterns in the sequence the symbol length prescribes.
    /// The result is the list of element widths in modules, starting with a space.
    /// </summary>
    public static class DatabarExpandedEncoder
    {
        private const int Fnc1 = -1;

        private static readonly int[] GroupSum = { 0, 348, 1388, 2948, 3988 };
        private static readonly int[] EvenTotalSubset = { 4, 20, 52, 104, 204 };
        private static readonly int[] OddModules = { 12, 10, 8, 6, 4 };
        private static readonly int[] EvenModules = { 5, 7, 9, 11, 13 };
        private static readonly int[] OddWidest = { 7, 5, 4, 3, 1 };

        private static readonly int[][] FinderPatterns =
        {
            new[] { 1, 8, 4, 1, 1 }, new[] { 3, 6, 4, 1, 1 }, new[] { 3, 4, 6, 1, 1 },
            new[] { 3, 2, 8, 1, 1 }, new[] { 2, 6, 5, 1, 1 }, new[] { 2, 2, 9, 1, 1 }
        };

        private static readonly int[][] FinderSequences =
        {
            new[] { 0, 0 }, new[] { 0, 1, 1 }, new[] { 0, 2, 1, 3 }, new[] { 0, 4, 1, 3, 2 },
            new[] { 0, 4, 1, 3, 3, 5 }, new[] { 0, 4, 1, 3, 4, 5, 5 }, new[] { 0, 0, 1, 1, 2, 2, 3, 3 },
            new[] { 0, 0, 1, 1, 2, 2, 3, 4, 4 }, new[] { 0, 0, 1, 1, 2, 2, 3, 4, 5, 5 }, new[] { 0, 0, 1, 1, 2, 3, 3, 4, 4, 5, 5 }
        };

        private static readonly int[][] Weights =
        {
            new[] { 1, 3, 9, 27, 81, 32, 96, 77 }, new[] { 20, 60, 180, 118, 143, 7, 21, 63 },
            new[] { 189, 145, 13, 39, 117, 140, 209, 205 }, new[] { 193, 157, 49, 147, 19, 57, 171, 91 },
            new[] { 62, 186, 136, 197, 169, 85, 44, 132 }, new[] { 185, 133, 188, 142, 4, 12, 36, 108 },
            new[] { 113, 128, 173, 97, 80, 29, 87, 50 }, new[] { 150, 28, 84, 41, 123, 158, 52, 156 },
            new[] { 46, 138, 203, 187, 139, 206, 196, 166 }, new[] { 76, 17, 51, 153, 37, 111, 122, 155 },
            new[] { 43, 129, 176, 106, 107, 110, 119, 146 }, new[] { 16, 48, 144, 10, 30, 90, 59, 177 },
            new[] { 109, 116, 137, 200, 178, 112, 125, 164 }, new[] { 70, 210, 208, 202, 184, 130, 179, 115 },
            new[] { 134, 191, 151, 31, 93, 68, 204, 190 }, new[] { 148, 22, 66, 198, 172, 94, 71, 2 },
            new[] { 6, 18, 54, 162, 64, 192, 154, 40 }, new[] { 120, 149, 25, 75, 14, 42, 126, 167 },
            new[] { 79, 26, 78, 23, 69, 207, 199, 175 }, new[] { 103, 98, 83, 38, 114, 131, 182, 124 },
            new[] { 161, 61, 183, 127, 170, 88, 53, 159 }, new[] { 55, 165, 73, 8, 24, 72, 5, 15 },
            new[] { 45, 135, 194, 160, 58, 174, 100, 89 }
        };

        /// <summary>
        /// Application identifiers (by their first two digits) whose data has a fixed length, so no
        /// FNC1 separator follows them; the value is the length of AI plus data.
        /// </summary>
        private static readonly Dictionary<string, int> FixedLengthAis = new Dictionary<string, int>
        {
            { "00", 20 }, { "01", 16 }, { "02", 16 }, { "03", 16 }, { "04", 18 }, { "11", 8 }, { "12", 8 },
            { "13", 8 }, { "14", 8 }, { "15", 8 }, { "16", 8 }, { "17", 8 }, { "18", 8 }, { "19", 8 },
            { "20", 4 }, { "31", 10 }, { "32", 10 }, { "33", 10 }, { "34", 10 }, { "35", 10 }, { "36", 10 }, { "41", 16 }
        };

        private const string AlphaSpecials = "*,-./";
        private const string IsoSpecials = "!\"%&'()*+,-./:;<=>?_ ";

        /// <summary>
        /// Human-readable text of the element string: "(AI)data" for each element.
        /// </summary>
        public static string GetText(string content)
        {
            return string.Concat(ParseElements(content).Select(e => "(" + e.Item1 + ")" + e.Item2));
        }

        public static int[] Encode(string content)
        {
            var data = new List<int>();
            var elements = ParseElements(content);
            for (int i = 0; i < elements.Count; i++)
            {
                var element = elements[i].Item1 + elements[i].Item2;
                data.AddRange(element.Select(c => (int)c));
                var fixedLength = FixedLengthAis.TryGetValue(elements[i].Item1.Substring(0, 2), out var length) && length == element.Length;
                if (!fixedLength && i < elements.Count - 1)
                    data.Add(Fnc1);
            }

            var bits = new StringBuilder();
            var mode = EncodeGeneralField(data, bits);
            var dataBits = bits.Length;

            var remainder = dataBits < 36 ? 36 - dataBits : (12 - dataBits % 12) % 12;
            var padding = new StringBuilder();
            if (data.Count > 0 && mode == Mode.Numeric && remainder > 0)
                padding.Append("0000");
            while (padding.Length < remainder)
                padding.Append("00100");
            bits.Append(padding.ToString(0, remainder));

            var dataChars = bits.Length / 12;
            if (dataChars > 21)
                throw new ArgumentException("The data is too long for a GS1 DataBar Expanded symbol.");

            bits[3] = (dataChars + 1) % 2 == 1 ? '1' : '0';
            bits[4] = dataChars + 1 > 14 ? '1' : '0';

            var values = new int[dataChars];
            for (int i = 0; i < dataChars; i++)
                values[i] = System.Convert.ToInt32(bits.ToString(i * 12, 12), 2);

            return BuildElements(values);
        }

        private enum Mode
        {
            Numeric,
            Alpha,
            Iso
        }

        /// <summary>
        /// The general-purpose field: digit pairs in numeric mode (7 bits each), other characters
        /// in alphanumeric mode, or in ISO 646 mode when alphanumeric cannot hold them.
        /// </summary>
        private static Mode EncodeGeneralField(List<int> data, StringBuilder bits)
        {
            // The header's linkage flag, method bits and length bits take the first places.
            bits.Length = 0;
            bits.Append("0").Append("00").Append("00");

            var mode = Mode.Numeric;
            int i = 0;
            while (i < data.Count)
            {
                var c = data[i];
                var isNumeric = IsDigit(c) || c == Fnc1;
                var next = i + 1 < data.Count ? data[i + 1] : (int?)null;

                if (mode == Mode.Numeric)
                {
                    if (isNumeric && next.HasValue && (IsDigit(next.Value) || next.Value == Fnc1) && !(c == Fnc1 && next.Value == Fnc1))
                    {
                        AppendBits(bits, 11 * NumericValue(c) + NumericValue(next.Value) + 8, 7);
                        i += 2;
                        continue;
                    }

                    if (isNumeric && !next.HasValue)
                    {
                        var free = Math.Max(36, (bits.Length + 11) / 12 * 12) - bits.Length;
                        if (IsDigit(c) && free >= 4 && free < 7)
                            AppendBits(bits, c - '0' + 1, 4);
                        else
                            AppendBits(bits, 11 * NumericValue(c) + 10 + 8, 7);
                        i++;
                        continue;
                    }

                    bits.Append("0000");
                    mode = Mode.Alpha;
                }

                if (mode != Mode.Numeric && isNumeric && next.HasValue && IsDigit(c) && IsDigit(next.Value) && RunLength(data, i) >= 4)
                {
                    bits.Append("000");
                    mode = Mode.Numeric;
                    continue;
                }

                if (mode == Mode.Alpha && !IsAlphaEncodable(c))
                {
                    bits.Append("00100");
                    mode = Mode.Iso;
                }
                else if (mode == Mode.Iso && IsAlphaEncodable(c) && !IsDigit(c) && c != Fnc1 && AlphaRun(data, i) >= 4)
                {
                    bits.Append("00100");
                    mode = Mode.Alpha;
                }

                if (mode == Mode.Alpha)
                    AppendAlpha(bits, c);
                else
                    AppendIso(bits, c);
                i++;
            }

            return mode;
        }

        private static void AppendAlpha(StringBuilder bits, int c)
        {
            if (IsDigit(c))
                AppendBits(bits, c - '0' + 5, 5);
            else if (c == Fnc1)
                AppendBits(bits, 15, 5);
            else if (c >= 'A' && c <= 'Z')
                AppendBits(bits, c - 'A' + 32, 6);
            else
                AppendBits(bits, AlphaSpecials.IndexOf((char)c) + 58, 6);
        }

        private static void AppendIso(StringBuilder bits, int c)
        {
            if (IsDigit(c))
                AppendBits(bits, c - '0' + 5, 5);
            else if (c == Fnc1)
                AppendBits(bits, 15, 5);
            else if (c >= 'A' && c <= 'Z')
                AppendBits(bits, c - 1, 7);
            else if (c >= 'a' && c <= 'z')
                AppendBits(bits, c - 7, 7);
            else
            {
                var index = IsoSpecials.IndexOf((char)c);
                if (index < 0)
                    throw new ArgumentException($"The character '{(char)c}' cannot be encoded in GS1 DataBar.");
                AppendBits(bits, index + 232, 8);
            }
        }

        private static bool IsDigit(int c) => c >= '0' && c <= '9';

        private static bool IsAlphaEncodable(int c) => IsDigit(c) || c == Fnc1 || (c >= 'A' && c <= 'Z') || AlphaSpecials.IndexOf((char)c) >= 0;

        private static int NumericValue(int c) => c == Fnc1 ? 10 : c - '0';

        private static int RunLength(List<int> data, int start)
        {
            int i = start;
            while (i < data.Count && (IsDigit(data[i]) || data[i] == Fnc1))
                i++;
            return i - start;
        }

        private static int AlphaRun(List<int> data, int start)
        {
            int i = start;
            while (i < data.Count && IsAlphaEncodable(data[i]))
                i++;
            return i - start;
        }

        private static void AppendBits(StringBuilder bits, int value, int length)
        {
            bits.Append(System.Convert.ToString(value, 2).PadLeft(length, '0'));
        }

        /// <summary>
        /// "[AI]data[AI]data" into (AI, data) pairs.
        /// </summary>
        private static List<Tuple<string, string>> ParseElements(string content)
        {
            var result = new List<Tuple<string, string>>();
            int i = 0;
            while (i < content.Length)
            {
                if (content[i] != '[')
                    throw new ArgumentException("GS1 data must be written as [AI]data, e.g. [01]09501101530003.");

                var close = content.IndexOf(']', i);
                if (close < 0)
                    throw new ArgumentException("An application identifier is not closed with ']'.");

                var ai = content.Substring(i + 1, close - i - 1);
                if (ai.Length < 2 || ai.Length > 4 || !ai.All(char.IsDigit))
                    throw new ArgumentException($"'{ai}' is not a valid application identifier.");

                var next = content.IndexOf('[', close);
                var value = next < 0 ? content.Substring(close + 1) : content.Substring(close + 1, next - close - 1);
                if (value.Length == 0)
                    throw new ArgumentException($"The application identifier ({ai}) has no data.");

                result.Add(Tuple.Create(ai, value));
                i = next < 0 ? content.Length : next;
            }

            if (result.Count == 0)
                throw new ArgumentException("No data to encode.");

            return result;
        }

        private static int[] BuildElements(int[] dataValues)
        {
            var dataChars = dataValues.Length;
            var widths = dataValues.Select(GetCharacterWidths).ToArray();

            var characters = dataChars + 1;
            var pairs = (characters + 1) / 2;
            var sequence = FinderSequences[pairs - 2];

            var checksum = 0;
            for (int i = 0; i < dataChars; i++)
            {
                var position = i + 1;
                var pair = position / 2;
                var leftChar = position % 2 == 0;
                var oddPattern = pair % 2 == 0;
                var row = 4 * sequence[pair] + (oddPattern ? 0 : 2) + (leftChar ? 0 : 1) - 1;
                for (int j = 0; j < 8; j++)
                    checksum += widths[i][j] * Weights[row][j];
            }

            var checkWidths = GetCharacterWidths(211 * (characters - 4) + checksum % 211);

            var elements = new List<int> { 1, 1 };
            for (int pair = 0; pair < pairs; pair++)
            {
                var left = pair == 0 ? checkWidths : widths[2 * pair - 1];
                elements.AddRange(left);

                var finder = FinderPatterns[sequence[pair]];
                elements.AddRange(pair % 2 == 0 ? finder : finder.Reverse());

                if (2 * pair < dataChars)
                    elements.AddRange(widths[2 * pair].Reverse());
            }

            elements.Add(1);
            elements.Add(1);
            return elements.ToArray();
        }

        /// <summary>
        /// The 8 element widths (odd elements at even places) of one 12-bit symbol character.
        /// </summary>
        private static int[] GetCharacterWidths(int value)
        {
            var group = 0;
            while (group < 4 && value >= GroupSum[group + 1])
                group++;

            var oddValue = (value - GroupSum[group]) / EvenTotalSubset[group];
            var evenValue = (value - GroupSum[group]) % EvenTotalSubset[group];
            var odd = GetWidths(oddValue, OddModules[group], 4, OddWidest[group], false);
            var even = GetWidths(evenValue, EvenModules[group], 4, 9 - OddWidest[group], true);

            var result = new int[8];
            for (int i = 0; i < 4; i++)
            {
                result[2 * i] = odd[i];
                result[2 * i + 1] = even[i];
            }

            return result;
        }

        /// <summary>
        /// The widths of the given value among all ways to split n modules into the elements, none
        /// wider than maxWidth and, unless noNarrow, at least one of one module.
        /// </summary>
        internal static int[] GetWidths(int value, int n, int elements, int maxWidth, bool noNarrow)
        {
            var widths = new int[elements];
            int narrowMask = 0;
            int bar;
            for (bar = 0; bar < elements - 1; bar++)
            {
                int elementWidth;
                int subValue;
                for (elementWidth = 1, narrowMask |= 1 << bar; ; elementWidth++, narrowMask &= ~(1 << bar))
                {
                    subValue = Combinations(n - elementWidth - 1, elements - bar - 2);
                    if (!noNarrow && narrowMask == 0 && n - elementWidth - (elements - bar - 1) >= elements - bar - 1)
                    {
                        subValue -= Combinations(n - elementWidth - (elements - bar), elements - bar - 2);
                    }

                    if (elements - bar - 1 > 1)
                    {
                        int lessValue = 0;
                        for (int widest = n - elementWidth - (elements - bar - 2); widest > maxWidth; widest--)
                        {
                            lessValue += Combinations(n - elementWidth - widest - 1, elements - bar - 3);
                        }

                        subValue -= lessValue * (elements - 1 - bar);
                    }
                    else if (n - elementWidth > maxWidth)
                    {
                        subValue--;
                    }

                    value -= subValue;
                    if (value < 0)
                        break;
                }

                value += subValue;
                n -= elementWidth;
                widths[bar] = elementWidth;
            }

            widths[bar] = n;
            return widths;
        }

        private static int Combinations(int n, int r)
        {
            if (r < 0 || n < r)
                return 0;

            long result = 1;
            for (int i = 1; i <= r; i++)
                result = result * (n - r + i) / i;
            return (int)result;
        }
    }
}

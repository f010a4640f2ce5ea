using System;
using System.Linq;
using System.Numerics;

namespace Dalrivex.DesignAtoms.Services.IMB
{
    /// <summary>
    /// Encodes USPS Intelligent Mail barcodes: a 20-digit tracking code followed by a routing code
    /// of 0, 5, 9 or 11 digits becomes 65 bars, each written as one letter: F (full), A (ascender),
    /// D (descender) or T (tracker).
    /// </summary>
    public static class Imb
    {
        private const int BarCount = 65;

        /// <summary>
        /// For each character A..J, the bar (1-based) that shows each of its 13 bits, least
        /// significant bit first, and whether the bit is shown by the bar's ascender (A) or
        /// descender (D).
        /// </summary>
        private static readonly int[][] _barPositions =
        {
            new[] { 2, 6, 13, 16, 21, 30, 34, 40, 45, 48, 52, 56, 62 },
            new[] { 22, 18, 39, 41, 11, 57, 54, 50, 7, 32, 2, 62, 26 },
            new[] { 40, 35, 57, 52, 49, 7, 24, 17, 3, 63, 29, 44, 12 },
            new[] { 47, 5, 35, 39, 30, 42, 15, 60, 20, 10, 65, 54, 23 },
            new[] { 20, 41, 46, 1, 8, 51, 29, 61, 34, 15, 25, 37, 58 },
            new[] { 51, 25, 19, 64, 56, 4, 44, 31, 28, 36, 47, 11, 6 },
            new[] { 33, 37, 21, 9, 17, 49, 59, 14, 64, 26, 42, 4, 53 },
            new[] { 60, 14, 1, 27, 38, 61, 10, 24, 50, 55, 19, 32, 45 },
            new[] { 27, 46, 65, 59, 31, 12, 16, 43, 55, 5, 9, 22, 36 },
            new[] { 63, 58, 53, 48, 43, 38, 33, 28, 23, 18, 13, 8, 3 }
        };

        private static readonly string[] _barTypes =
        {
            "ADADAADDDAAAD", "ADADADAAAADAD", "ADADADDAADADA", "AAADDADAADDDA", "DADADADDAAADA",
            "DDAADDAADDDDA", "DADDDDAADADAD", "DDDDAAAADADDA", "AAADDDADDDADA", "ADADADAADADAD"
        };

        private static readonly int[] _table5Of13 = CreateNOf13Table(5, 1287);
        private static readonly int[] _table2Of13 = CreateNOf13Table(2, 78);

        /// <summary>
        /// True for a string that is already a bar sequence: 65 letters of A, D, F and T.
        /// </summary>
        public static bool IsEncoded(string source)
        {
            return source != null && source.Length == BarCount && source.All(c => c == 'A' || c == 'D' || c == 'F' || c == 'T');
        }

        /// <summary>
        /// True for digits only, 20, 25, 29 or 31 of them, with the barcode identifier's second
        /// digit 0-4.
        /// </summary>
        public static bool Validate(string source)
        {
            if (source == null || !source.All(c => c >= '0' && c <= '9'))
                return false;

            if (source.Length != 20 && source.Length != 25 && source.Length != 29 && source.Length != 31)
                return false;

            return source[1] <= '4';
        }

        public static string Encode(string source)
        {
            if (!Validate(source))
                throw new ArgumentException($"'{source}' is wrong string for IMB barcode.", nameof(source));

            var value = GetRoutingValue(source.Substring(20));
            value = value * 10 + (source[0] - '0');
            value = value * 5 + (source[1] - '0');
            for (int i = 2; i < 20; i++)
            {
                value = value * 10 + (source[i] - '0');
            }

            var frameCheckSequence = GetFrameCheckSequence(value);

            var codewords = new int[10];
            codewords[9] = (int)(value % 636);
            value /= 636;
            for (int i = 8; i >= 1; i--)
            {
                codewords[i] = (int)(value % 1365);
                value /= 1365;
            }

            codewords[0] = (int)value;
            codewords[9] *= 2;
            if ((frameCheckSequence & 0x400) != 0)
            {
                codewords[0] += 659;
            }

            var characters = new int[10];
            for (int i = 0; i < 10; i++)
            {
                characters[i] = codewords[i] < 1287 ? _table5Of13[codewords[i]] : _table2Of13[codewords[i] - 1287];
                if ((frameCheckSequence & (1 << i)) != 0)
                {
                    characters[i] = ~characters[i] & 0x1FFF;
                }
            }

            var ascenders = new bool[BarCount];
            var descenders = new bool[BarCount];
            for (int character = 0; character < 10; character++)
            {
                for (int j = 0; j < 13; j++)
                {
                    if ((characters[character] & (1 << j)) == 0)
                        continue;

                    var bar = _barPositions[character][j] - 1;
                    if (_barTypes[character][j] == 'A')
                        ascenders[bar] = true;
                    else
                        descenders[bar] = true;
                }
            }

            var bars = new char[BarCount];
            for (int i = 0; i < BarCount; i++)
            {
                bars[i] = ascenders[i] ? (descenders[i] ? 'F' : 'A') : (descenders[i] ? 'D' : 'T');
            }

            return new string(bars);
        }

        private static BigInteger GetRoutingValue(string routing)
        {
            switch (routing.Length)
            {
                case 0: return BigInteger.Zero;
                case 5: return BigInteger.Parse(routing) + 1;
                case 9: return BigInteger.Parse(routing) + 100000 + 1;
                default: return BigInteger.Parse(routing) + 1000000000 + 100000 + 1;
            }
        }

        /// <summary>
        /// The 11-bit CRC (generator 0x0F35) over the 102-bit value, taken as 13 bytes, most
        /// significant first, of which the first holds 6 bits.
        /// </summary>
        private static int GetFrameCheckSequence(BigInteger value)
        {
            var bytes = new byte[13];
            for (int i = 12; i >= 0; i--)
            {
                bytes[i] = (byte)(value & 0xFF);
                value >>= 8;
            }

            const int generatorPolynomial = 0x0F35;
            int frameCheckSequence = 0x07FF;
            int data = bytes[0] << 5;
            for (int bit = 2; bit < 8; bit++)
            {
                frameCheckSequence = Step(frameCheckSequence, data, generatorPolynomial);
                data <<= 1;
            }

            for (int byteIndex = 1; byteIndex < 13; byteIndex++)
            {
                data = bytes[byteIndex] << 3;
                for (int bit = 0; bit < 8; bit++)
                {
                    frameCheckSequence = Step(frameCheckSequence, data, generatorPolynomial);
                    data <<= 1;
                }
            }

            return frameCheckSequence;
        }

        private static int Step(int frameCheckSequence, int data, int generatorPolynomial)
        {
            frameCheckSequence = ((frameCheckSequence ^ data) & 0x400) != 0
                ? (frameCheckSequence << 1) ^ generatorPolynomial
                : frameCheckSequence << 1;
            return frameCheckSequence & 0x7FF;
        }

        /// <summary>
        /// The 13-bit values with n bits set: each value and its bit-reverse fill the table in pairs
        /// from the start; values equal to their reverse fill it from the end.
        /// </summary>
        private static int[] CreateNOf13Table(int n, int length)
        {
            var table = new int[length];
            int lower = 0, upper = length - 1;
            for (int count = 0; count < 8192; count++)
            {
                if (CountBits(count) != n)
                    continue;

                int reverse = Reverse13(count);
                if (reverse < count)
                    continue;

                if (reverse == count)
                {
                    table[upper--] = count;
                }
                else
                {
                    table[lower++] = count;
                    table[lower++] = reverse;
                }
            }

            return table;
        }

        private static int CountBits(int value)
        {
            int count = 0;
            for (; value != 0; value >>= 1)
                count += value & 1;
            return count;
        }

        private static int Reverse13(int value)
        {
            int result = 0;
            for (int i = 0; i < 13; i++)
            {
                result = (result << 1) | ((value >> i) & 1);
            }

            return result;
        }
    }
}

using System;
using System.Text;
using System.Security.Cryptography;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    /// <summary>
    /// Table-driven CRC-32 using the reflected polynomial 0xEDB88320, with initial value and final
    /// XOR of 0xFFFFFFFF.
    /// </summary>
    static class CRC32
    {
        /// <summary>
        /// Calculates the CRC32 for an array of bytes.
        /// </summary>
        static public long Calc(byte[] data)
        {
            // The 256-entry table is rebuilt on every call.
            ulong[] table = new ulong[256];

            // This is the official polynomial used by CRC32 in PKZip.
            // Often times the polynomial is shown reversed as 0x04C11DB7.
            ulong dwPolynomial = 0xEDB88320;


            for (uint i = 0x00000000; i < 256; i++)
            {
                ulong dwCrc = i;
                for (ulong j = 8; j > 0; j--)
                {
                    if ((dwCrc & 1) == 1)
                    {
                        dwCrc = (dwCrc >> 1) ^ dwPolynomial;
                    }
                    else
                    {
                        dwCrc >>= 1;
                    }
                }
                table[i] = dwCrc;
            }

            ulong crc = 0xffffffff;
            // Bytes are fed from last to first, so the result matches the standard CRC-32 of the
            // reversed array, not of the array as given.
            for (int i = data.Length - 1; i >= 0; i--)
            {
                crc = (crc >> 8) ^ table[data[i] ^ (crc & 0xFF)];
            }

            // The result always fits in 32 bits, so it is non-negative in the long.
            return Convert.ToInt64(crc ^ 0xffffffff);
        }
        /// <summary>
        /// Calculates the CRC32 for a string.
        /// </summary>
        static public long Calc(string data)
        {
            // UTF-32 gives four bytes per character, so the checksum differs from one over a UTF-8
            // encoding of the same text.
            byte[] bytes = Encoding.UTF32.GetBytes(data);
            return Calc(bytes);
        }
    }
}

/*
 * Turns CMYK colors with 16-bit channels into readable text, and builds them from fractions
 * between 0 and 1. The four-argument factory forwards to the five-argument one, which checks every
 * argument before scaling any of them.
 */
using System.Runtime.CompilerServices;
using System;
using System.Reflection;

namespace Dalrivex.GraphicsMill
{
    [DefaultMember("Item")]
    public sealed partial class Cmyk16Color : Color
    {
        public override string ToString()
        {
            string result = "Cmyk16Color ["
                + "C=" + this.C.ToString() + ", "
                + "M=" + this.M.ToString() + ", "
                + "Y=" + this.Y.ToString() + ", "
                + "K=" + this.K.ToString() + ", "
                + "A=" + this.A.ToString()
                + "]";
            // Keeps this instance reachable until every channel property above has been read.
            System.GC.KeepAlive(this);
            return result;
        }

        public static Cmyk16Color FromPercentages(float c, float m, float y, float k)
        {
            // Alpha defaults to 1f, which the five-argument overload scales to the top channel
            // value 65535.
            return Cmyk16Color.FromPercentages(c, m, y, k, 1f);
        }

        public static Cmyk16Color FromPercentages(float c, float m, float y, float k, float a)
        {
            // The checks run in the order c, m, y, k, a, so the exception names the first
            // out-of-range argument; both 0 and 1 are accepted.
            if (!((double)c < 0) && !((double)c > 1))
            {
                if (!((double)m < 0) && !((double)m > 1))
                {
                    if (!((double)y < 0) && !((double)y > 1))
                    {
                        if (!((double)k < 0) && !((double)k > 1))
                        {
                            if (!((double)a < 0) && !((double)a > 1))
                            {
                                // Each fraction is multiplied by 65535 and truncated by the uint
                                // cast, so 0.5 gives 32767.5 and then 32767, and 1 gives 65535;
                                // the mask keeps the low 16 bits before narrowing.
                                return new Cmyk16Color(
                                        (ushort)((uint)(c * 65535d) & 65535u), 
                                        (ushort)((uint)(m * 65535d) & 65535u), 
                                        (ushort)((uint)(y * 65535d) & 65535u), 
                                        (ushort)((uint)(k * 65535d) & 65535u), 
                                        (ushort)((uint)(a * 65535d) & 65535u)
                                        );
                            }
                            else
                            {
                                throw new ArgumentOutOfRangeException("a");
                            }
                        }
                        else
                        {
                            throw new ArgumentOutOfRangeException("k");
                        }
                    }
                    else
                    {
                        throw new ArgumentOutOfRangeException("y");
                    }
                }
                else
                {
                    throw new ArgumentOutOfRangeException("m");
                }
            }
            else
            {
                throw new ArgumentOutOfRangeException("c");
            }
        }
    }
}

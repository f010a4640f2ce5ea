/*
 * Holds one data-application flag; its hash is 89 times 397, which is 35333, XOR the flag: 35332
 * when true, 35333 when false.
 */
namespace Dalrivex.DesignAtoms.Model
{
    public class VdpOptions
    {
        public bool ApplyDataToVariablesOnly { get; set; }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = 89 * 397;
                hashCode ^= ApplyDataToVariablesOnly.GetHashCode();
                return hashCode;
            }
        }
    }
}

// Stand-in for the Thought.vCards package, which is not served: a telephone number with its kinds.
using System;

namespace Thought.vCards
{
    [Flags]
    public enum vCardPhoneTypes
    {
        Default = 0,
        Cellular = 1,
        Fax = 2,
        Home = 4,
        Work = 8,
        Voice = 16
    }

    public class vCardPhone
    {
        public vCardPhone(string fullNumber, vCardPhoneTypes phoneType)
        {
            FullNumber = fullNumber;
            PhoneType = phoneType;
        }

        public string FullNumber { get; set; }

        public vCardPhoneTypes PhoneType { get; set; }
    }
}

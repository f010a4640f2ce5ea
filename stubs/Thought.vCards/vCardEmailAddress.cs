// Stand-in for the Thought.vCards package, which is not served: an Internet e-mail address of a card.
namespace Thought.vCards
{
    public class vCardEmailAddress
    {
        public vCardEmailAddress(string address)
        {
            Address = address;
        }

        public string Address { get; set; }
    }
}

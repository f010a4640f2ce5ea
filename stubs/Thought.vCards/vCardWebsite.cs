// Stand-in for the Thought.vCards package, which is not served: a web site address of a card.
namespace Thought.vCards
{
    public class vCardWebsite
    {
        public vCardWebsite(string url)
        {
            Url = url;
        }

        public string Url { get; set; }
    }
}

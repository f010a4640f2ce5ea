// Stand-in for the Thought.vCards package, which is not served: a vCard with the fields the design core fills.
using System.Collections.Generic;

namespace Thought.vCards
{
    /// <summary>
    /// A business card: name, organization, title, phones, e-mail addresses and web sites.
    /// </summary>
    public class vCard
    {
        public string FamilyName { get; set; }

        public string GivenName { get; set; }

        public string Organization { get; set; }

        public string Title { get; set; }

        public List<vCardWebsite> Websites { get; } = new List<vCardWebsite>();

        public List<vCardPhone> Phones { get; } = new List<vCardPhone>();

        public List<vCardEmailAddress> EmailAddresses { get; } = new List<vCardEmailAddress>();
    }
}

using System.Collections.Generic;

namespace Dalrivex.DesignEditor.Code.Model
{
    /// <summary>
    /// A saved state as the state assets source lists it: its id and the preview URL of each page.
    /// </summary>
    public class StateAssetInfo
    {
        public string StateId { get; set; }
        public string[] PreviewUrl { get; set; }
    }

    public class GetListResponse
    {
        /// <summary>
        /// True when no more states follow this page.
        /// </summary>
        public bool Complete { get; set; }

        public List<StateAssetInfo> Items { get; set; }
    }

    public class RenameResponse
    {
        public bool Complete { get; set; }
        public StateAssetInfo Item { get; set; }
    }
}

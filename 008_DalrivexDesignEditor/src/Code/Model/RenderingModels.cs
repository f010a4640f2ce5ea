using System.Collections.Generic;
using System.Drawing;
using Dalrivex.DesignAtoms.Model;

namespace Dalrivex.DesignEditor.Code.Model
{
    /// <summary>
    /// The body of a rendering request: the state (as an object or serialized), where it is
    /// stored, and the options of the call. Field names are those the client sends.
    /// </summary>
    public class RenderingData
    {
        public string methodName;
        public string userId;
        public string stateId;
        public SpState state;
        public string serializedState;
        public Dictionary<string, object> options;
        public string EditorUrl;

        public PreviewOptions PreviewOptions;
        public HiResOptions HiResOptions;
        public VdpOptions VdpOptions;
        public ItemsData ItemsData;
        public DataSet DataSet;
    }

    public class FinishProductDesignResult
    {
        public string stateId;
        public string userId;
        public IEnumerable<string> hiResOutputUrls;
        public IEnumerable<IEnumerable<string>> proofImageUrls;
        public string returnToEditUrl;
        public BoundsData boundsData;
    }

    /// <summary>
    /// The bounds of each surface's content.
    /// </summary>
    public class BoundsData
    {
        public IEnumerable<RectangleF> surfaces;
    }

    public class SaveProductResult
    {
        public string stateId;
        public string userId;
        public string returnToEditUrl;
    }

    public class GetProofImagesResult
    {
        public IEnumerable<IEnumerable<string>> proofImageUrls;
    }

    public class GetThumbnailsResult
    {
        public string[] thumbnailsUrls;
    }

    public class GetPsdThumbnailsData
    {
        public string[] psdTemplateNames;
        public int maxWidth;
        public int maxHeight;
    }

    public class GetPsdThumbnailsResult
    {
        public string[] thumbnailsImageUrls;
    }
}

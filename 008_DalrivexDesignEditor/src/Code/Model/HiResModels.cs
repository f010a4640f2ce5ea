using System;
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignEditor.Code.Serialization;
using Newtonsoft.Json;

namespace Dalrivex.DesignEditor.Code.Model
{
    /// <summary>
    /// How hi-res outputs are made: the rendering config that overrides the defaults, whether
    /// they are rendered at once, whether item data is stored in the state and whether proof
    /// images are rendered too.
    /// </summary>
    public class HiResOptions
    {
        public DesignAtoms.Configuration.RenderingConfig.RenderingConfig RenderingConfig { get; set; }
        public bool PregenerateHiRes { get; set; }
        public bool? StoreDataInState { get; set; }
        public bool? RenderProofImages { get; set; }

        /// <summary>
        /// As PreviewOptions.FromOptions: fills (and returns) the given instance, or a new one,
        /// from the request's option keys; a missing or null key leaves a value as it is.
        /// </summary>
        public static HiResOptions FromOptions(HiResOptions originalHiResOptions, Dictionary<string, object> dataOptions)
        {
            var hiResOptions = originalHiResOptions ?? new HiResOptions();
            if (dataOptions == null)
            {
                return hiResOptions;
            }

            if (dataOptions.ContainsKey("pregenerateHiRes") && dataOptions["pregenerateHiRes"] != null)
                hiResOptions.PregenerateHiRes = global::System.Convert.ToBoolean(dataOptions["pregenerateHiRes"]);

            if (dataOptions.ContainsKey("storeDataInState") && dataOptions["storeDataInState"] != null)
                hiResOptions.StoreDataInState = global::System.Convert.ToBoolean(dataOptions["storeDataInState"]);

            if (dataOptions.ContainsKey("renderProofImages") && dataOptions["renderProofImages"] != null)
                hiResOptions.RenderProofImages = global::System.Convert.ToBoolean(dataOptions["renderProofImages"]);

            return hiResOptions;
        }
    }

    /// <summary>
    /// A request to render the hi-res outputs of products built from definitions and data.
    /// </summary>
    public class GenerateHiResRequest
    {
        public HiResOptions HiResOptions { get; set; }
        public PreviewOptions PreviewOptions { get; set; }

        [JsonConverter(typeof(ProductDefinitionsCollectionConverter))]
        public ProductDefinitionsCollection ProductDefinitions { get; set; }

        public ProductThemeConfig ProductTheme { get; set; }
        public string ProductThemeName { get; set; }
        public ItemsData ItemsData { get; set; }
        public DataSet DataSet { get; set; }
        public string UserId { get; set; }
        public object ClientData { get; set; }
        public bool? StoreDataInState { get; set; }
        public bool? ApplyDataToVariablesOnly { get; set; }
    }

    public class HiResResponseItem
    {
        public string StateId { get; set; }
        public string[] HiResUrls { get; set; }
    }

    public class HiResResponseItemWithProof : HiResResponseItem
    {
        public IEnumerable<IEnumerable<string>> ProofImageUrls { get; set; }
    }

    /// <summary>
    /// One item for each product rendered.
    /// </summary>
    public class GenerateHiResResponse : List<HiResResponseItem>
    {
    }
}

/*
 * Bundles everything a preview-generation request carries: preview options, product definitions, a
 * theme config and its name, item data, a data set, a user id and untyped client data.
 */
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Model;
using Newtonsoft.Json;
using Dalrivex.DesignEditor.Code.Serialization;
using Dalrivex.DesignEditor.Code.IframeApiModel;

namespace Dalrivex.DesignEditor.Code.Model
{
    public class GeneratePreviewRequest
    {
        public PreviewOptions PreviewOptions { get; set; }

        /// <summary>
        /// Read and written by a dedicated converter instead of Json.NET's default list handling.
        /// </summary>
        [JsonConverter(typeof(ProductDefinitionsCollectionConverter))]
        public ProductDefinitionsCollection ProductDefinitions { get; set; }

        public ProductThemeConfig ProductTheme { get; set; }
        public string ProductThemeName { get; set; }
        public Dalrivex.DesignAtoms.Model.ItemsData ItemsData { get; set; }
        public Dalrivex.DesignAtoms.Model.DataSet DataSet { get; set; }
        public string UserId { get; set; }
        public object ClientData { get; set; }
        public bool ApplyDataToVariablesOnly { get; set; }
    }
}

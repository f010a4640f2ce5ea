using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Model;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    /// <summary>
    /// Turns VDP data sets, items data and options into JSON strings and back, through Json.NET
    /// with settings derived from the injected configuration.
    /// </summary>
    public class VdpDataSerializer : IVdpDataSerializer
    {
        private readonly IConfiguration _configuration;

        public VdpDataSerializer(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public string SerializeDataSet(DataSet dataSet)
        {
            return JsonConvert.SerializeObject(dataSet, GetJsonSerializerSettings());
        }

        public DataSet DeserializeDataSet(string dataSetJson)
        {
            return JsonConvert.DeserializeObject<DataSet>(dataSetJson, GetJsonSerializerSettings());
        }

        public string SerializeItemsData(ItemsData itemsData)
        {
            return JsonConvert.SerializeObject(itemsData, GetJsonSerializerSettings());
        }

        public ItemsData DeserializeItemsData(string dataSetJson)
        {
            return JsonConvert.DeserializeObject<ItemsData>(dataSetJson, GetJsonSerializerSettings());
        }

        public string SerializeVdpOptions(VdpOptions vdpOptions)
        {
            return JsonConvert.SerializeObject(vdpOptions, GetJsonSerializerSettings());
        }

        public VdpOptions DeserializeVdpOptions(string vdpOptionsJson)
        {
            return JsonConvert.DeserializeObject<VdpOptions>(vdpOptionsJson);
        }

        /// <summary>
        /// Builds the settings again on each call: the DefaultJsonSettings for the injected
        /// configuration, with ItemsDataRootItemsFixConverter appended. That converter therefore
        /// takes part in every read and write that uses these settings.
        /// </summary>
        private JsonSerializerSettings GetJsonSerializerSettings()
        {
            var settings = DefaultJsonSettings.Get(_configuration);
            settings.Converters.Add(new ItemsDataRootItemsFixConverter());

            return settings;
        }
    }
}

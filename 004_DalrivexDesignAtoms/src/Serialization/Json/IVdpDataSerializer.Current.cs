/*
 * Converts VDP options, data sets and items data to JSON strings and back, with one serialize and
 * deserialize pair per type.
 */
namespace Dalrivex.DesignAtoms.Serialization.Json
{
    using Dalrivex.DesignAtoms.Model;

    public interface IVdpDataSerializer
    {
        string SerializeVdpOptions(VdpOptions vdpOptions);

        VdpOptions DeserializeVdpOptions(string vdpOptionsJson);

        string SerializeDataSet(DataSet dataSet);

        DataSet DeserializeDataSet(string dataSetJson);

        string SerializeItemsData(ItemsData itemsData);

        ItemsData DeserializeItemsData(string dataSetJson);
    }
}

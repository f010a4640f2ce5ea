/*
 * Declares how VDP data sets, items data and VDP options are turned into strings and parsed back
 * from strings.
 */
using Dalrivex.DesignAtoms.Model;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public interface IVdpDataSerializer
    {
        string SerializeDataSet(DataSet dataSet);
        string SerializeItemsData(ItemsData itemsData);
        string SerializeVdpOptions(VdpOptions vdpOptions);
        DataSet DeserializeDataSet(string dataSet);
        ItemsData DeserializeItemsData(string itemsData);
        VdpOptions DeserializeVdpOptions(string itemsData);
    }
}

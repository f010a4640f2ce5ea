/*
 * Declares asynchronous validation of design items against variable data passed as a DataSet,
 * ItemsData or ItemDataCollection.
 */
namespace Dalrivex.DesignAtoms.Validators
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Dalrivex.DesignAtoms.Model;
    using Dalrivex.DesignAtoms.Model.Items;


    public interface IItemsDataValidator
    {
        Task Validate(IEnumerable<BaseItem> items, DataSet dataSet);

        Task Validate(IEnumerable<BaseItem> items, ItemsData itemsData);

        Task Validate(IEnumerable<BaseItem> items, ItemDataCollection itemsData);
    }
}

/*
 * Builds design states from either ItemsData or a DataSet, using product definitions, a user id, a
 * product theme and its name, a rendering config and the current HttpContext. Both data-driven
 * overloads also take flags for caching the states and for storing data in them, plus VdpOptions,
 * while GetStates takes no data source and no options. Each method returns, asynchronously, states
 * paired with their ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignEditor.Code.Model;

namespace Dalrivex.DesignEditor.Code.Services
{
    public interface IVdpStatesService
    {
        Task<IEnumerable<StateWithId>> GetVdpStates(ItemsData itemsData, ProductDefinitionsCollection productDefinitions, string userId, 
            ProductThemeConfig productTheme, string productThemeName, 
            RenderingConfig renderingConfig, HttpContext currentHttpContext, bool storeInCache, bool storeDataInState, VdpOptions options);

        Task<IEnumerable<StateWithId>> GetVdpStates(DataSet dataSet,
            ProductDefinitionsCollection productDefinitions, string userId,
            ProductThemeConfig productTheme, string productThemeName,
            RenderingConfig renderingConfig, HttpContext currentHttpContext, bool storeInCache, bool storeDataInState,
            VdpOptions options);

        Task<IEnumerable<StateWithId>> GetStates(ProductDefinitionsCollection productDefinitions, string userId,
            ProductThemeConfig productTheme, string productThemeName, RenderingConfig renderingConfig,
            HttpContext currentHttpContext, bool storeInCache);
    }
}

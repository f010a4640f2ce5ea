/*
 * Extends the base state with constructors that seed it from a product or from an existing state,
 * and narrows UiConfig to SpUiConfig. Both seeding constructors install a default SpUiConfig;
 * seeding from a state takes its product, rendering config and custom data but not its UI config.
 */
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignEditor.Code.Configuration.UiConfig;

namespace Dalrivex.DesignEditor.Code.Model
{
    public class SpState : State
    {
        public SpState() { }

        public SpState(Product product)
        {
            Product = product;
            RenderingConfig = RenderingConfig.GetDefault();
            UiConfig = SpUiConfig.GetDefault<SpUiConfig>();
        }

        public SpState(State state)
        {
            Product = state.Product;
            RenderingConfig = state.RenderingConfig;
            CustomData = state.CustomData;
            UiConfig = SpUiConfig.GetDefault<SpUiConfig>();
        }

        public new SpUiConfig UiConfig
        {
            get { return (SpUiConfig)base.UiConfig; }
            set { base.UiConfig = value; }
        }
    }
}

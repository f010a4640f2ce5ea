using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.DesignEditor.Code.StateManagement;

namespace Dalrivex.DesignEditor.Code.Services
{
    /// <summary>
    /// Turns a product of a request (a saved state's id, or a product definition) into the product
    /// the editor works on, with its settings and user.
    /// </summary>
    public class ProductDefinitionsService
    {
        private readonly ISpConfiguration _spConfiguration;
        private readonly IStatesService _statesService;
        private readonly EditorInitController _editorInitController;

        public ProductDefinitionsService(ISpConfiguration spConfiguration, IStatesService statesService, EditorInitController editorInitController)
        {
            _spConfiguration = spConfiguration;
            _statesService = statesService;
            _editorInitController = editorInitController;
        }

        /// <summary>
        /// A state id gives the state's product and settings. A product definition is parsed into
        /// templates, whose file names become paths in the design and mockup folders, and these are
        /// converted. Without a user id the request's default user is taken. Null when the item
        /// names neither.
        /// </summary>
        public async Task<EditorInitController.EditorInitData> ConvertToEditorInitData(ProductDefinitionsItem productDefinition, string userId, HttpContext httpContext)
        {
            if (productDefinition == null)
            {
                return null;
            }
            if (string.IsNullOrWhiteSpace(userId))
            {
                userId = EditorInitController.GetDefaultUserId(httpContext, _spConfiguration);
            }

            if (productDefinition.StateId != null)
            {
                var state = (await _statesService.LoadStateAsync(userId, productDefinition.StateId).ConfigureAwait(false)).State;
                return new EditorInitController.EditorInitData
                {
                    Product = state.Product,
                    RenderingConfig = state.RenderingConfig,
                    UiConfig = state.UiConfig,
                    UserId = userId
                };
            }

            if (productDefinition.ProductDefinition == null)
            {
                return null;
            }

            var parser = new FullPathProductDefinitionParser(_spConfiguration, _statesService);
            var parsed = await parser.Parse(productDefinition.ProductDefinition, userId).ConfigureAwait(false);
            var templates = parsed.Templates.Select(parser.ToFullPath).ToList();
            return await _editorInitController.GetInitDataByTemplates(templates, parsed.RenderingConfig, userId).ConfigureAwait(false);
        }

        /// <summary>
        /// The parser with its conversion of template file names to full paths opened up.
        /// </summary>
        private class FullPathProductDefinitionParser : ProductDefinitionParser
        {
            public FullPathProductDefinitionParser(ISpConfiguration spConfiguration, IStatesService statesService)
                : base(spConfiguration, statesService)
            {
            }

            public BaseTemplate ToFullPath(BaseTemplate template)
            {
                return FullPathConvert(template);
            }
        }
    }
}

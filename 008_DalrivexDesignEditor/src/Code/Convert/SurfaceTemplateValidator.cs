using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Convert.TemplateStorage;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.StateManagement;
using Dalrivex.DesignEditor.ServiceFactory;

namespace Dalrivex.DesignEditor.Code.Convert
{
    /// <summary>
    /// Checks that the files and states a product's templates name exist before they are
    /// converted, and gives each template's fingerprint for the product cache.
    /// </summary>
    public class SurfaceTemplateValidator : ISurfaceTemplateValidator
    {
        /// <summary>
        /// What one run has found out already: the hashes of the states it read.
        /// </summary>
        public class ValidatorContext
        {
            public Dictionary<string, byte[]> StateHashes { get; } = new Dictionary<string, byte[]>(StringComparer.Ordinal);
        }

        private readonly ITemplateStorage _templateStorage;
        private readonly IStateStorageFactory _stateStorageFactory;
        private readonly IExternalStateStorage _externalStateStorage;
        private readonly ISpConfiguration _spConfiguration;

        public SurfaceTemplateValidator(ITemplateStorage templateStorage, IStateStorageFactory stateStorageFactory,
            IExternalStateStorage externalStateStorage, ISpConfiguration spConfiguration)
        {
            _templateStorage = templateStorage;
            _stateStorageFactory = stateStorageFactory;
            _externalStateStorage = externalStateStorage;
            _spConfiguration = spConfiguration;
        }

        /// <summary>
        /// Throws SurfaceTemplate.TemplateFileNotFound for a design or mockup file the template
        /// storage lacks, and TemplateMediaUnsupportedException for an IDML design when IDML is not
        /// supported.
        /// </summary>
        public void Validate(BaseTemplate template, bool idmlSupported)
        {
            foreach (var design in SurfaceTemplateHelper.GetDesignFiles(template))
            {
                if (!idmlSupported && string.Equals(Path.GetExtension(design), ".idml", StringComparison.OrdinalIgnoreCase))
                {
                    throw new SurfaceTemplate.TemplateMediaUnsupportedException($"IDML templates are not supported: {design}");
                }
                if (!_templateStorage.IsExists(TemplateImageType.Design, design))
                {
                    throw new SurfaceTemplate.TemplateFileNotFound(design, "design");
                }
            }

            foreach (var mockup in SurfaceTemplateHelper.GetMockupFiles(template))
            {
                if (!_templateStorage.IsExists(TemplateImageType.Mockup, mockup))
                {
                    throw new SurfaceTemplate.TemplateFileNotFound(mockup, "mockup");
                }
            }
        }

        public IEnumerable<byte[]> GetBytes(IEnumerable<BaseTemplate> templates, ITemplateConfigShortcutsService templateConfigShortcutsService, string userId)
        {
            var context = new ValidatorContext();
            var stateStorage = string.IsNullOrEmpty(userId) ? _stateStorageFactory.CreatePublicStorage() : _stateStorageFactory.CreateUserStorage(userId);
            return templates.Select(template => SurfaceTemplateHelper.GetBytes(context, template, userId, _spConfiguration.MasterUserId,
                _templateStorage, stateStorage, _externalStateStorage, templateConfigShortcutsService).ToArray()).ToList();
        }
    }
}

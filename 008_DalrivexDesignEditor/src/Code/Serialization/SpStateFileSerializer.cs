using System.IO;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Serialization;
using Dalrivex.DesignAtoms.Serialization.Json.Product;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Storage;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignEditor.Code.Configuration.UiConfig;
using Dalrivex.DesignEditor.Code.Model;

namespace Dalrivex.DesignEditor.Code.Serialization
{
    /// <summary>
    /// The editor's state file serializer: states are read back as SpState with an SpUiConfig
    /// merged onto the editor's default UI config.
    /// </summary>
    public class SpStateFileSerializer : StateFileSerializer
    {
        public SpStateFileSerializer(ProductJsonConverter.Factory productConverterFactory, JsonColorConverter colorConverter, IMergeUtil mergeUtil,
            IFileCache fileCache)
            : base(productConverterFactory, colorConverter, mergeUtil, fileCache)
        {
        }

        public override State Deserialize(Stream stateStream, ISerializableStorage resourceStorage = null, bool optimizedState = false)
        {
            return Deserialize<SpState, SpUiConfig>(stateStream, resourceStorage, optimizedState, SpUiConfig.GetDefault<SpUiConfig>());
        }
    }
}

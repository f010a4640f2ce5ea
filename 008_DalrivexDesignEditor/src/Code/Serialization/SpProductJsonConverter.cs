using Autofac;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Common.Interfaces;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Serialization;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Storage.FileCache;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;

namespace Dalrivex.DesignEditor.Code.Serialization
{
    /// <summary>
    /// The editor's product converter: the core's, built with the file cache as run-time storage
    /// and the process's default JSON settings, which the editor sets up at start. Its one
    /// constructor keeps the container from filling the base constructor's optional storages and
    /// settings (the registered settings are themselves built from converters).
    /// </summary>
    public class SpProductJsonConverter : ProductJsonConverter
    {
        public SpProductJsonConverter(IConfiguration configuration, IFontService fontService, IFileCache fileCache,
            IImageLoader imageLoader, IColorManagement colorManagement, ILifetimeScope scope, ISvgReaderFactory svgReaderFactory)
            : base(configuration, fontService, fileCache, imageLoader, colorManagement, scope, svgReaderFactory)
        {
        }
    }
}

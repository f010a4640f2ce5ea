/*
 * Builds frame config handlers that share the injected merge utility and colour converter. If the
 * caller passes no shortcuts, the shortcuts are parsed from the text that the shortcuts service
 * returns.
 */
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Services;

// ReSharper disable once CheckNamespace
namespace Dalrivex.DesignAtoms.Convert;

public class FrameConfigHandlerFactory : IFrameConfigHandlerFactory
{
    private readonly IMergeUtil _mergeUtil;
    private readonly ITemplateConfigShortcutsService _templateConfigShortcutsService;
    private readonly IGmColorConverter _gmColorConverter;

    public FrameConfigHandlerFactory(
        ITemplateConfigShortcutsService templateConfigShortcutsService,
        IMergeUtil mergeUtil,
        IGmColorConverter gmColorConverter)
    {
        _mergeUtil = mergeUtil;
        _templateConfigShortcutsService = templateConfigShortcutsService;
        _gmColorConverter = gmColorConverter;
    }

    public IFrameConfigHandler Create(
        TemplateConfigShortcuts templateConfigShortcuts = null,
        TemplateConfig templateConfig = null)
    {
        // When no shortcuts are passed, the service text is fetched and parsed again on every
        // call. A null templateConfig is passed through to the handler unchanged.
        if (templateConfigShortcuts == null)
        {
            templateConfigShortcuts = TemplateConfigShortcuts.FromString(_templateConfigShortcutsService.Get());
        }

        return new FrameConfigHandler(_mergeUtil, _gmColorConverter, templateConfigShortcuts, templateConfig);
    }
}

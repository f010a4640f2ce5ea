using System;
using Dalrivex.AccountingService.Tracing.Producers.Producers;
using Dalrivex.DesignAtoms.Rendering;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Model;
using Dalrivex.MassTransit.Accounting;

namespace Dalrivex.DesignEditor.Code.Services.MassTransit
{
    /// <summary>
    /// Logs each rendering as the design core's notifier does and sends its record through the
    /// tracing producer; the ids come from the editor's rendering state when the render call has one,
    /// the tenant from the configured AssetStorageTenantId (0 when unset).
    /// </summary>
    public class TracingRenderingNotifier : RenderingNotifier
    {
        private readonly TracingProducer _producer;
        private readonly int _tenantId;

        public TracingRenderingNotifier(TracingProducer producer, ISpConfiguration configuration)
        {
            _producer = producer;
            _tenantId = configuration.AssetStorageTenantId ?? 0;
        }

        protected override void OnRenderingFinished(object state, RenderingStats stats)
        {
            var editorState = state as DesignEditorRenderingState;
            _producer.TraceRenderingInfoAsync(new RenderingInfo
            {
                TenantId = _tenantId,
                ProjectId = editorState?.ProjectId ?? 0,
                DesignId = editorState?.StateId,
                IsVdp = editorState?.IsVdp ?? false,
                TotalPrintFilesSizeInBytes = stats.Bytes,
                PrintFileCount = stats.Files,
                PrintFileDpi = (int)stats.Dpi,
                RenderingStartTime = stats.StartTime,
                RenderingSource = "DesignEditor",
                RenderedAreaInPoints = (int)stats.Area
            });
        }

        private class RenderingInfo : IRenderingInfo
        {
            public int TenantId { get; set; }
            public int ProjectId { get; set; }
            public string JobId { get; set; }
            public string DesignId { get; set; }
            public long TotalPrintFilesSizeInBytes { get; set; }
            public int PrintFileCount { get; set; }
            public int PrintFileDpi { get; set; }
            public DateTime RenderingStartTime { get; set; }
            public string RenderingSource { get; set; }
            public int RenderedAreaInPoints { get; set; }
            public bool IsVdp { get; set; }
        }
    }
}

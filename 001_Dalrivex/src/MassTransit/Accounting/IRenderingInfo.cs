/*
 * Message contract for one rendering job, giving its tenant, project, job and design identifiers,
 * print file statistics, start time and source.
 */
using System;

namespace Dalrivex.MassTransit.Accounting
{
    public interface IRenderingInfo
    {
        int TenantId { get; set; }

        int ProjectId { get; set; }

        string JobId { get; set; }

        string DesignId { get; set; }

        /// <summary>
        /// A long holds the combined byte size of all print files.
        /// </summary>
        long TotalPrintFilesSizeInBytes { get; set; } 

        int PrintFileCount { get; set; }

        int PrintFileDpi { get; set; }

        DateTime RenderingStartTime { get; set; }

        string RenderingSource { get; set; }

        int RenderedAreaInPoints { get; set; }

        bool IsVdp { get; set; }
    }
}

/*
 * Builds the list of rendering tasks for hi-res output and drops hidden containers from them. The
 * product is split per print area when separate output files are requested or any print area
 * renders to a non-PDF format. Otherwise one product-wide task is built. Both paths go through
 * RenderingTask and then FilterTasks, which rebuilds each task from its visible items and discards
 * any task left with none.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Configuration;
using Dalrivex.DesignAtoms.Services;

namespace Dalrivex.DesignAtoms.Rendering.RenderingTask
{
    internal class RenderingTaskFactory
    {
        public static List<RenderingTask> GetRenderingTasks(RenderingConfig renderingConfig,
            Product product, IMergeUtil mergeUtil)
        {
            // An unset option counts as false.
            var separateChannelContainers = renderingConfig.HiResOutputChannelContainersToSeparateFiles ?? false;
            List<RenderingTask> productTasks;
            if ((renderingConfig.HiResOutputToSeparateFiles ?? false) ||
                ProductHasNonPdfOutputPages(product, renderingConfig, mergeUtil))
            {
                productTasks = new List<RenderingTask>();
                foreach (var surface in product.Surfaces)
                {
                    foreach (var printArea in surface.PrintAreas)
                    {
                        var results = RenderingTask.FromPrintArea(printArea, separateChannelContainers);
                        productTasks.AddRange(results);
                    }
                }
            }
            else
            {
                productTasks = RenderingTask.FromProduct(product, separateChannelContainers);
            }

            productTasks = FilterTasks(productTasks);
            return productTasks;
        }

        /// <summary>
        /// Every task is rebuilt as a new RenderingTask, even when none of its items changed.
        /// </summary>
        private static List<RenderingTask> FilterTasks(List<RenderingTask> productTasks)
        {
            return productTasks
                .Select(task => FilterTaskItems(task.Items))
                .Where(resultTaskItems => resultTaskItems.Any())
                .Select(resultTaskItems => new RenderingTask(resultTaskItems))
                .ToList();
        }

        /// <summary>
        /// Builds an unseparated task for a single print area. If filtering removes every item,
        /// First throws InvalidOperationException.
        /// </summary>
        public static RenderingTask GetRenderingTask(PrintArea printArea)
        {
            var productTasks = RenderingTask.FromPrintArea(printArea, false).ToList();
            var result = FilterTasks(productTasks);
            if (result.Count() > 1)
            {
                throw new System.InvalidOperationException("PrintArea requires more than one rendering task.");
            }
            return result.First();
        }
        /// <summary>
        /// Null Containers means the whole print area, and the item is kept. If every container is
        /// visible, or the list is empty, the item is kept as is. A mix gives a new item with only
        /// the visible containers, starting with CanReleaseSurface false and TailSurfaces null. An
        /// item whose containers are all hidden is dropped.
        /// </summary>
        private static List<RenderingTaskItem> FilterTaskItems(List<RenderingTaskItem> taskItems)
        {
            var resultTaskItems = new List<RenderingTaskItem>();

            foreach (var taskItem in taskItems)
            {
                if (taskItem.Containers == null)
                {
                    resultTaskItems.Add(taskItem);
                }
                else
                {
                    bool hasVisibleContainers = false;
                    bool hasInvisibleContainers = false;
                    // The scan stops once both kinds have been seen, because the outcome is then
                    // fixed.
                    foreach (var c in taskItem.Containers)
                    {
                        if (!hasVisibleContainers && c.Visible)
                            hasVisibleContainers = true;
                        if (!hasInvisibleContainers && !c.Visible)
                            hasInvisibleContainers = true;
                        if (hasVisibleContainers && hasInvisibleContainers)
                            break;
                    }

                    if (!hasInvisibleContainers)
                    {
                        resultTaskItems.Add(taskItem);
                    }
                    else if (hasVisibleContainers)
                    {
                        var filteredTaskItem = new RenderingTaskItem(taskItem.PrintArea, taskItem.Containers.Where(x => x.Visible).ToList());
                        resultTaskItems.Add(filteredTaskItem);
                    }
                }
            }

            return resultTaskItems;
        }

        // Checks if the product has any print area whose output format is not PDF.
        private static bool ProductHasNonPdfOutputPages(Product product, RenderingConfig renderingConfig, IMergeUtil mergeUtil)
        {
            foreach (var surface in product.Surfaces)
            {
                foreach (var printArea in surface.PrintAreas)
                {
                    var printAreaRendering = renderingConfig.GetHiResOutputRendering(mergeUtil, printArea);
                    // The first print area whose configured output is not PDF ends the search.
                    if (printAreaRendering.FileFormat != GraphicsMill.Codecs.FileFormat.Pdf)
                        return true;
                }
            }
            return false;
        }
    }
}

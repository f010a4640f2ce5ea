/*
 * Splits a print area or a whole product into rendering tasks, each a list of print-area and
 * container pairs rendered together. Containers come from the print area's parent surface. They
 * are split into one item holding all Normal containers and one item per non-Normal container.
 * With separateChannelContainers false, everything goes into one task; with it true, the
 * non-Normal containers get tasks of their own. When nothing is found, a single item for the print
 * area with null containers is used instead.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrivex.DesignAtoms.Model;

namespace Dalrivex.DesignAtoms.Rendering.RenderingTask
{
    internal class RenderingTask
    {
        private class GetPrintAreaTaskItemsResult
        {
            public List<RenderingTaskItem> Normal;
            public List<RenderingTaskItem> SpecialContainers;
        }

        public List<RenderingTaskItem> Items { get; private set; }

        private RenderingTask()
        {
            Items = new List<RenderingTaskItem>();
        }

        internal RenderingTask(RenderingTaskItem item) : this()
        {
            Items.Add(item);
        }

        internal RenderingTask(IEnumerable<RenderingTaskItem> items) : this()
        {
            Items.AddRange(items);
        }

        /// <summary>
        /// This is a lazy iterator, so nothing is computed until the result is enumerated. Example
        /// with Normal containers N1 and N2 and a special container S1: separated gives [N1+N2]
        /// then [S1]; not separated gives one task [N1+N2, S1].
        /// </summary>
        internal static IEnumerable<RenderingTask> FromPrintArea(PrintArea printArea, bool separateChannelContainers)
        {
            var getPrintAreaTaskItemsResult = GetPrintAreaTaskItems(printArea);
            var normalTasksItems = getPrintAreaTaskItemsResult.Normal;
            if (!separateChannelContainers)
            {
                normalTasksItems.AddRange(getPrintAreaTaskItemsResult.SpecialContainers);
                if (normalTasksItems.Count == 0)
                    normalTasksItems.Add(new RenderingTaskItem(printArea));
                yield return new RenderingTask(normalTasksItems);
            }
            else
            {
                if (normalTasksItems.Count == 0)
                    normalTasksItems.Add(new RenderingTaskItem(printArea));

                yield return new RenderingTask(normalTasksItems);

                foreach (var renderingTaskItem in getPrintAreaTaskItemsResult.SpecialContainers)
                {
                    yield return new RenderingTask(renderingTaskItem);
                }
            }
        }

        /// <summary>
        /// Combines every print area into one task. With separation, special containers are grouped
        /// by position: the i-th special container of every print area goes to the i-th extra task.
        /// Example: print areas with specials S1,S2 and S3 give extra tasks [S1,S3] and [S2].
        /// </summary>
        internal static List<RenderingTask> FromProduct(Product product, bool separateChannelContainers)
        {
            var resultTask = new RenderingTask();
            var specialContainersTasks = new List<RenderingTask>();

            foreach (var surface in product.Surfaces)
            {
                foreach (var printArea in surface.PrintAreas)
                {
                    var getPrintAreaTaskItemsResult = GetPrintAreaTaskItems(printArea);
                    resultTask.Items.AddRange(getPrintAreaTaskItemsResult.Normal);
                    if (!separateChannelContainers)
                    {
                        resultTask.Items.AddRange(getPrintAreaTaskItemsResult.SpecialContainers);
                    }
                    else
                    {
                        for (var i = 0; i < getPrintAreaTaskItemsResult.SpecialContainers.Count(); i++)
                        {
                            if (specialContainersTasks.Count() <= i)
                                specialContainersTasks.Add(new RenderingTask());
                            specialContainersTasks[i].Items.Add(getPrintAreaTaskItemsResult.SpecialContainers[i]);
                        }
                    }
                }
            }

            // Falls back to the first print area of the first surface; First throws if the product
            // has no surface or that surface has no print area.
            if (resultTask.Items.Count == 0 && specialContainersTasks.Count == 0)
            {
                resultTask.Items.Add(new RenderingTaskItem(product.Surfaces.First().PrintAreas.First()));
            }

            var result = new List<RenderingTask>();
            // The combined task is left out when it is empty, so a product whose containers are
            // all special yields only the per-position tasks.
            if (resultTask.Items.Any())
                result.Add(resultTask);
            result.AddRange(specialContainersTasks);
            return result;
        }

        /// <summary>
        /// Containers are taken from the surface, so every print area on one surface gets the same
        /// containers. Normal holds zero or one item.
        /// </summary>
        private static GetPrintAreaTaskItemsResult GetPrintAreaTaskItems(PrintArea printArea)
        {
            var result = new List<RenderingTaskItem>();
            var normalContainers = printArea.ParentSurface.Containers
                .Where(x => x.RenderingType == RenderingType.Normal)
                .ToList();
            if (normalContainers.Any())
            {
                result.Add(new RenderingTaskItem(printArea, normalContainers.ToList()));
            }

            var specialContainers = printArea.ParentSurface.Containers
                .Where(x => x.RenderingType != RenderingType.Normal)
                .Select(x => new RenderingTaskItem(printArea, new List<SurfaceContainer>() { x }))
                .ToList();

            return new GetPrintAreaTaskItemsResult()
            {
                Normal = result,
                SpecialContainers = specialContainers
            };
        }
    }
}

/*
 * Upgrades Surface JSON written in older layouts and is read-only. The base
 * ModelComponentUpgradeConverter receives the algorithm list, where each entry pairs a
 * VersionPattern with a target version and a JObject rewrite. One rewrite moves hidden mockup
 * containers into a new previewMockups array. The other flattens the containers of every print
 * area into a top-level containers array and shifts their item coordinates by the print area's
 * bounds offset.
 */
using System;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Model.Math.ExtensionMethods;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    using System.Collections.Generic;
    using System.Linq;
    using Model;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class SurfaceConverter : ModelComponentUpgradeConverter
    {
        private static readonly List<UpgradeAlgorithm> _upgradeAlgorithms = new List<UpgradeAlgorithm>
        {
            new UpgradeAlgorithm(
                new VersionPattern("3.1.*", "4.0.99"),
                "4.1.0", UpgradeVersionPrior410
            ),

            new UpgradeAlgorithm(
                new VersionPattern("4.1.*", "4.4.*"),
                "5.0.0", UpgradeToVersion5
            ),
        };

        /// <summary>
        /// Not called for writing, because CanWrite is false and Json.NET then serializes Surface
        /// without this converter.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the object unchanged when previewMockups already exists or there is no mockup
        /// object, so a second run changes nothing more.
        /// </summary>
        private static JObject UpgradeVersionPrior410(JObject itemObject, JsonSerializer jsonSerializer)
        {
            if (itemObject["previewMockups"] != null)
                return itemObject;

            var mockup = itemObject["mockup"] as JObject;
            if (mockup == null)
                return itemObject;

            var downContainers = mockup["downContainers"] as JArray;
            var upContainers = mockup["upContainers"] as JArray;

            // Matches are gathered first and removed afterwards, because removing from a JArray
            // while enumerating it breaks the enumeration. A container matches when its name
            // equals Const.MockupContainerName, noPrint is absent or false, and noShow is true.
            var downImages = new LinkedList<JToken>();
            if (downContainers != null)
            {
                foreach (var container in downContainers)
                {
                    var noPrint = container["noPrint"] != null && container["noPrint"].Value<bool>();
                    var noShow = container["noShow"] != null && container["noShow"].Value<bool>();

                    if (container["name"].Value<string>() == Const.MockupContainerName && !noPrint && noShow)
                        downImages.AddLast(container);
                }

                foreach (var image in downImages)
                    image.Remove();
            }

            var upImages = new LinkedList<JToken>();
            if (upContainers != null)
            {
                foreach (var container in upContainers)
                {
                    var noPrint = container["noPrint"] != null && container["noPrint"].Value<bool>();
                    var noShow = container["noShow"] != null && container["noShow"].Value<bool>();

                    if (container["name"].Value<string>() == Const.MockupContainerName && !noPrint && noShow)
                        upImages.AddLast(container);
                }

                foreach (var image in upImages)
                    image.Remove();
            }

            var previewMockups = new JArray();
            // Assigned even when no container matched, leaving an empty array that the check at
            // the top then treats as already upgraded.
            itemObject["previewMockups"] = previewMockups;

            // Down and up images are paired by position: with two down images and one up image,
            // two preview mockups are made, and the second has an empty upContainers array.
            var count = Math.Max(downImages.Count, upImages.Count);
            for (var i = 0; i < count; i++)
            {
                var previewMockup = new JObject();

                var previewDownContainers = new JArray();
                previewMockup["downContainers"] = previewDownContainers;

                if (downImages.ElementAtOrDefault(i) != null)
                    previewDownContainers.Add(downImages.ElementAt(i));

                var previewUpContainers = new JArray();
                previewMockup["upContainers"] = previewUpContainers;

                if (upImages.ElementAtOrDefault(i) != null)
                    previewUpContainers.Add(upImages.ElementAt(i));

                previewMockups.Add(previewMockup);
            }

            return itemObject;
        }

        /// <summary>
        /// Collects the containers of every print area, in print area order, into one new
        /// containers array that replaces any existing top-level value; when printAreas is missing
        /// or not an array, containers becomes empty. The bgContainer, mainContainer and
        /// fgContainer keys and each per-area containers array are dropped.
        /// </summary>
        private static JObject UpgradeToVersion5(JObject itemObject, JsonSerializer jsonSerializer)
        {
            var containers = new JArray();
            var printAreasElement = itemObject["printAreas"];
            if (printAreasElement is JArray)
            {
                foreach (var printAreaElement in printAreasElement as JArray)
                {	
                    (printAreaElement as JObject).Remove("bgContainer");
                    (printAreaElement as JObject).Remove("mainContainer");
                    (printAreaElement as JObject).Remove("fgContainer");

                    var containersElement = printAreaElement["containers"] as JArray;
                    if (containersElement != null)
                    {
                        foreach (var containerElement in containersElement)
                        {
                            // Each moved container is tagged as SurfaceContainer, and its items
                            // are shifted while the print area whose bounds they need is still at
                            // hand.
                            containerElement["type"] = "SurfaceContainer";
                            
                            if (containerElement["items"] != null)
                            {
                                TranslateContainerItemsByPrintArea(printAreaElement, containerElement);
                            }

                            containers.Add(containerElement);
                        }
                    }
					
					(printAreaElement as JObject).Remove("containers");
                }
            }

            itemObject["containers"] = containers;

            return itemObject;
        }

        /// <summary>
        /// Reads the bounds offset from "Left" or "left" and "Top" or "top", defaulting to 0, and
        /// does nothing when both equal zero by EqualsOfFloatNumbers. Otherwise it passes each
        /// item, its content and each top and bottom frame, with the offsets, to
        /// Version45UpgradeHelper.SetPrintAreaTransform.
        /// </summary>
        private static void TranslateContainerItemsByPrintArea(JToken printArea, JToken container)
        {
            var boundsElement = printArea["bounds"];
            var boundsLeft = boundsElement["Left"] != null ? boundsElement["Left"].Value<float>() : boundsElement["left"]?.Value<float>() ?? 0f;
            var boundsTop = boundsElement["Top"] != null ? boundsElement["Top"].Value<float>() : boundsElement["top"]?.Value<float>() ?? 0f;

            if (container["items"] != null)
            {
                if (!boundsLeft.EqualsOfFloatNumbers(0) || !boundsTop.EqualsOfFloatNumbers(0))
                {
                    foreach (var item in container["items"])
                    {
                        if (item["transform"] != null)
                        {
                            Version45UpgradeHelper.SetPrintAreaTransform(item as JObject, boundsLeft, boundsTop);
                        }

                        if (item["content"] != null)
                        {
                            Version45UpgradeHelper.SetPrintAreaTransform(item["content"] as JObject, boundsLeft, boundsTop);
                        }

                        if (item["topFrames"]?.Type == JTokenType.Array)
                        {
                            item["topFrames"].ToArray().ForEach(itemObject =>
                            {
                                Version45UpgradeHelper.SetPrintAreaTransform(itemObject as JObject, boundsLeft, boundsTop);
                            });
                        }

                        if (item["bottomFrames"]?.Type == JTokenType.Array)
                        {
                            item["bottomFrames"].ToArray().ForEach(itemObject =>
                            {
                                Version45UpgradeHelper.SetPrintAreaTransform(itemObject as JObject, boundsLeft, boundsTop);
                            });
                        }

                        if (item["wrappingRectangles"] != null)
                        {
                            foreach (var wrappingRectangle in item["wrappingRectangles"])
                            {
                                // Wrapping rectangle centres are shifted directly: with bounds
                                // left 10 and top 20, a CenterX of 5 becomes 15 and a CenterY of 5
                                // becomes 25; both keys are read in capitalised form.
                                wrappingRectangle["CenterX"] = wrappingRectangle["CenterX"].Value<float>() + boundsLeft;
                                wrappingRectangle["CenterY"] = wrappingRectangle["CenterY"].Value<float>() + boundsTop;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hands the static list to the base upgrade logic.
        /// </summary>
        protected override List<UpgradeAlgorithm> UpgradeAlgorithms => _upgradeAlgorithms;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Surface);
        }

        public override bool CanRead => true;
        public override bool CanWrite => false;
    }
}

/*
 * Describes how previews are sized and rendered, and builds those settings from a loose dictionary
 * of client options. FromOptions starts from an existing options object, or a fresh one, and
 * overwrites only the properties whose keys hold usable values, so anything absent keeps its
 * earlier value. Numbers and booleans go through System.Convert, enums are parsed by name ignoring
 * case, and surface indexes accept several shapes.
 */
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.GraphicsMill.Transforms;
using ResizeInterpolationMode = Dalrivex.GraphicsMill.Transforms.ResizeInterpolationMode;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrivex.DesignEditor.Code.Model
{
    public class PreviewOptions
    {
        /// <summary>
        /// Indexes of the surfaces to render; null unless set directly or through the
        /// surfaceIndexes option.
        /// </summary>
        public int[] Surfaces;

        /// <summary>
        /// Width of a preview
        /// </summary>
        public int? MaxWidth
        {
            get;
            set;
        }

        /// <summary>
        /// Height of a preview
        /// </summary>
        public int? MaxHeight
        {
            get;
            set;
        }

        public ResizeMode? ResizeMode
        {
            get;
            set;
        }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ResizeInterpolationMode? InterpolationMode
        {
            get;
            set;
        }

        /// <summary>
        /// FromOptions never assigns this, so it keeps whatever value the incoming instance already
        /// had.
        /// </summary>
        public RenderingConfig.ProofImageRendering ProofImageRendering
        {
            get;
            set;
        }

        /// <summary>
        /// Maps the editor's resize mode onto the imaging library's: null stays null, Fit stays
        /// Fit, and Fill or any other value becomes Crop.
        /// </summary>
        public static GraphicsMill.Transforms.ResizeMode? ConvertResizeMode(ResizeMode? value)
        {
            if (!value.HasValue)
                return null;

            switch (value.Value)
            {
                case DesignEditor.Code.Model.ResizeMode.Fit: return GraphicsMill.Transforms.ResizeMode.Fit;
                case DesignEditor.Code.Model.ResizeMode.Fill: return GraphicsMill.Transforms.ResizeMode.Crop;
                default: return GraphicsMill.Transforms.ResizeMode.Crop;
            }
        }

        public bool PregeneratePreviewImages
        {
            get;
            set;
        }

        public bool GenerateProductProof
        {
            get;
            set;
        }

        public string ProductProofPageIndexes
        {
            get;
            set;
        }

        public bool GenerateLargePreviews
        {
            get;
            set;
        }

        public int? LargePreviewMaxWidth
        {
            get;
            set;
        }

        public int? LargePreviewMaxHeight
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the same instance that was passed in, changed in place, so the caller's original
        /// object sees every update; only a null original yields a new object. A key that is
        /// missing or maps to null leaves the matching property untouched.
        /// </summary>
        public static PreviewOptions FromOptions(PreviewOptions originalPreviewOptions, Dictionary<string, object> dataOptions)
        {
            // With no dictionary there is nothing to apply, so the original, or a default
            // instance, comes back unchanged.
            if (dataOptions == null)
            {
                return originalPreviewOptions == null ? new PreviewOptions() : originalPreviewOptions;
            }

            var previewOptions = originalPreviewOptions == null ? new PreviewOptions() : originalPreviewOptions;

            // Convert.ToInt32 accepts numbers or numeric strings: "300" gives 300 and 12.5 rounds
            // to 12, while an unconvertible value such as "abc" throws instead of being skipped.
            if (dataOptions.ContainsKey("maxWidth") && dataOptions["maxWidth"] != null)
                previewOptions.MaxWidth = global::System.Convert.ToInt32(dataOptions["maxWidth"]);

            if (dataOptions.ContainsKey("maxHeight") && dataOptions["maxHeight"] != null)
                previewOptions.MaxHeight = global::System.Convert.ToInt32(dataOptions["maxHeight"]);

            ResizeMode resizeMode;
            // Only a string is considered and case is ignored, so "fit" sets Fit; an unknown name
            // or a non-string value is silently ignored.
            if (dataOptions.ContainsKey("resizeMode") && dataOptions["resizeMode"] != null && dataOptions["resizeMode"] is string &&
                Enum.TryParse((string)dataOptions["resizeMode"], true, out resizeMode))
                previewOptions.ResizeMode = resizeMode;

            ResizeInterpolationMode resizeInterpolationMode;
            if (dataOptions.ContainsKey("interpolationMode") && dataOptions["interpolationMode"] != null)
            {
                // Accepts either a name string, parsed case-insensitively, or an already-typed
                // enum value; any other type, such as a boxed integer, is ignored.
                if (dataOptions["interpolationMode"] is string && Enum.TryParse((string)dataOptions["interpolationMode"], true, out resizeInterpolationMode))
                    previewOptions.InterpolationMode = resizeInterpolationMode;
                else if (dataOptions["interpolationMode"] is ResizeInterpolationMode)
                    previewOptions.InterpolationMode = (ResizeInterpolationMode)dataOptions["interpolationMode"];
            }

            if (dataOptions.ContainsKey("pregeneratePreviewImages") && dataOptions["pregeneratePreviewImages"] != null)
            {
                // Convert.ToBoolean takes booleans, numbers (nonzero is true) or the strings
                // "true" and "false" in any case; any other string throws.
                previewOptions.PregeneratePreviewImages = global::System.Convert.ToBoolean(dataOptions["pregeneratePreviewImages"]);
            }

            if (dataOptions.ContainsKey("generateProductProof") && dataOptions["generateProductProof"] != null)
            {
                previewOptions.GenerateProductProof = global::System.Convert.ToBoolean(dataOptions["generateProductProof"]);
            }

            if (dataOptions.ContainsKey("generateLargePreviews") && dataOptions["generateLargePreviews"] != null)
            {
                previewOptions.GenerateLargePreviews = global::System.Convert.ToBoolean(dataOptions["generateLargePreviews"]);
            }

            if (dataOptions.ContainsKey("largePreviewMaxWidth") && dataOptions["largePreviewMaxWidth"] != null)
                previewOptions.LargePreviewMaxWidth = global::System.Convert.ToInt32(dataOptions["largePreviewMaxWidth"]);

            if (dataOptions.ContainsKey("largePreviewMaxHeight") && dataOptions["largePreviewMaxHeight"] != null)
                previewOptions.LargePreviewMaxHeight = global::System.Convert.ToInt32(dataOptions["largePreviewMaxHeight"]);

            // Null, empty or non-string state ids are ignored, so an existing StateId is never
            // cleared here; the same holds for overwriteStateId below.
            if (dataOptions.ContainsKey("stateId") && dataOptions["stateId"] is string && !string.IsNullOrEmpty((string)dataOptions["stateId"]))
            {
                previewOptions.StateId = (string)dataOptions["stateId"];
            }

            if (dataOptions.ContainsKey("overwriteStateId") && dataOptions["overwriteStateId"] is string && !string.IsNullOrEmpty((string)dataOptions["overwriteStateId"]))
            {
                previewOptions.OverwriteStateId = (string)dataOptions["overwriteStateId"];
            }

            // Unlike the state ids, any string, even an empty one, replaces FileName; only a
            // missing key or a non-string value leaves it.
            if (dataOptions.ContainsKey("fileName") && dataOptions["fileName"] is string)
            {
                previewOptions.FileName = (string)dataOptions["fileName"];
            }

            if (dataOptions.ContainsKey("forceProofImages") && dataOptions["forceProofImages"] != null)
            {
                previewOptions.ForceProofImages = global::System.Convert.ToBoolean(dataOptions["forceProofImages"]);
            }

            // A Json.NET array, a ready int array, or JSON text such as "[0,2]" all end up as an
            // int array; any other non-null type throws InvalidOperationException.
            if (dataOptions.ContainsKey("surfaceIndexes") && dataOptions["surfaceIndexes"] != null)
            {
                if (dataOptions["surfaceIndexes"] is Newtonsoft.Json.Linq.JArray)
                {
                    var surfaceIndexes = (Newtonsoft.Json.Linq.JArray)dataOptions["surfaceIndexes"];
                    // Each token is converted on its own, so [0, 2] yields {0, 2} and a
                    // non-numeric element throws.
                    var surfaces = surfaceIndexes.Select(global::System.Convert.ToInt32).ToArray();
                    previewOptions.Surfaces = surfaces;
                }
                else
                {
                    if (dataOptions["surfaceIndexes"] is int[])
                    {
                        previewOptions.Surfaces = (int[])dataOptions["surfaceIndexes"];
                    }
                    else if (dataOptions["surfaceIndexes"] is string)
                    {
                        previewOptions.Surfaces = JsonConvert.DeserializeObject<int[]>((string)dataOptions["surfaceIndexes"]);
                    }
                    else throw new InvalidOperationException("Can not parse surfaceIndexes");
                }
            }

            // Kept as the raw string; this method neither parses nor validates the page list.
            if (dataOptions.ContainsKey("productProofPageIndexes") && dataOptions["productProofPageIndexes"] is string)
            {
                previewOptions.ProductProofPageIndexes = (string)dataOptions["productProofPageIndexes"];
            }

            return previewOptions;
        }

        public bool ForceProofImages
        {
            get; set;
        }

        public string FileName { get; set; }
        public string StateId { get; set; }
        public string OverwriteStateId { get; set; }
    }
}

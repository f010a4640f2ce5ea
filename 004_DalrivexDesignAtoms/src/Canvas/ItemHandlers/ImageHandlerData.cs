/*
 * Holds the serializable snapshot of an image handler's state, extracts bracketed placeholders
 * from plain and rich text, and models per-item editing permissions. ImageHandlerData copies
 * values out of an ImageItemHandler in its constructor and writes them back in ApplyState.
 * InStringPlaceholderParser finds three placeholder forms with one regex, replaces each with a
 * display value and returns the matches in reverse order. Permission holds boolean flags plus
 * resize-grip settings, with value comparison and a deep-enough copy.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using PointF = Dalrivex.DesignAtoms.Model.Math.PointF;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.ImageProcessing;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.Transforms;
using Dalrivex.DesignAtoms.GmConverters;
using Path = Dalrivex.GraphicsMill.AdvancedDrawing.Path;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    /// <summary>
    /// Snapshot of image-specific handler state, layered on top of the shape data kept by the base
    /// class.
    /// </summary>
    public class ImageHandlerData : ShapeHandlerData
    {
        public ImageHandlerData()
        {            
        }

        /// <summary>
        /// Captures the resolutions, the download flag, the DPI flag and the control points from a
        /// live handler.
        /// </summary>
        public ImageHandlerData(ImageItemHandler obj)
            : base(obj)
        {
            HR = obj.SourceImageHorizontalResolution;
            VR = obj.SourceImageVerticalResolution;
            DI = obj.NeedToDownloadImage;
            SAS = obj.TakeIntoAccountImageDpi;
            P = obj.ControlPoints;
        }

        /// <summary>
        /// Restores base state first, then the image fields; the cast throws InvalidCastException
        /// if the handler is not an ImageItemHandler.
        /// </summary>
        public override void ApplyState(ItemHandler obj)
        {
            base.ApplyState(obj);
            var objTyped = (ImageItemHandler)obj;
            objTyped.SourceImageHorizontalResolution = this.HR;
            objTyped.SourceImageVerticalResolution = this.VR;
            objTyped.NeedToDownloadImage = this.DI;
            objTyped.TakeIntoAccountImageDpi = this.SAS;
        }

        /// <summary>
        /// Round-trips ImageItemHandler.TakeIntoAccountImageDpi.
        /// </summary>
        [CcCamelCaseNamesContractResolver.CamelCaseIgnore]
        public bool SAS { get; set; }

        [CcCamelCaseNamesContractResolver.CamelCaseIgnore]
        public string RmtUrl { get; set; }

        /// <summary>
        /// Round-trips ImageItemHandler.NeedToDownloadImage.
        /// </summary>
        [CcCamelCaseNamesContractResolver.CamelCaseIgnore]
        public bool DI { get; set; }

        /// <summary>
        /// HR and VR round-trip the source image's horizontal and vertical resolution.
        /// </summary>
        [CcCamelCaseNamesContractResolver.CamelCaseIgnore]
        public float HR { get; set; }

        [CcCamelCaseNamesContractResolver.CamelCaseIgnore]
        public float VR { get; set; }
    }

    public static class InStringPlaceholderParser
    {
        /// <summary>
        /// Three alternatives, tried left to right: "[#name#mask]" fills groups 1 and 2,
        /// "[#name|a;b]" fills groups 3 and 4, and "[#name]" fills group 5; group 0 is always the
        /// whole bracketed text.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex
            _inStringPlaceholderRegex =
                new System.Text.RegularExpressions.Regex(@"\[#([^#\]]+)#([^\]]+)\]|\[#([^\]]+)\|([^\]]+)\]|\[#([^#\]]+)\]",
                    System.Text.RegularExpressions.RegexOptions.Compiled |
                    System.Text.RegularExpressions.RegexOptions.Singleline |
                    System.Text.RegularExpressions.RegexOptions.CultureInvariant);

        /// <summary>
        /// The characters 9, a and * are the editable positions of a mask; each one becomes "_" in
        /// the display value.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex _textMaskLiteralsRegex =
            new System.Text.RegularExpressions.Regex(@"[9a*]",
                System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.Singleline |
                System.Text.RegularExpressions.RegexOptions.CultureInvariant);

        private static readonly string _textMaskPlaceholder = "_";

        /// <summary>
        /// Same as the two-argument overload, with the replaced text discarded.
        /// </summary>
        public static List<InStringPlaceholder> Parse(string text)
        {
            string processedText;
            return Parse(text, out processedText);
        }

        /// <summary>
        /// Parses each span element of an HTML-like fragment, rewrites the span's content with its
        /// placeholders replaced, and returns the placeholders from all spans.
        /// </summary>
        public static List<InStringPlaceholder> ParseRichText(string text, out string processedRichText)
        {
            var phs = new List<InStringPlaceholder>();
            // The fragment is wrapped in a single root so text with several top-level elements
            // loads; malformed markup makes LoadXml throw XmlException.
            var xdoc = new XmlDocument {PreserveWhitespace = true};
            xdoc.LoadXml($"<xml>{text}</xml>");
            var spans = xdoc.SelectNodes("//span");
            if (spans != null && spans.Count > 0)
            {
                foreach (XmlElement element in spans)
                {
                    if (element != null)
                    {
                        string textWithoutSpaces;
                        var findedPhs = Parse(element.InnerXml, out textWithoutSpaces);
                        if (findedPhs.Any())
                        {
                            foreach (var p in findedPhs)
                            {
                                // Unlike Parse, duplicates across spans are dropped; Contains
                                // relies on InStringPlaceholder's equality.
                                if (!phs.Contains(p))
                                    phs.Add(p);
                            }
                        }

                        // The replaced text is parsed back as markup, so the span keeps its inner
                        // elements.
                        element.InnerXml = textWithoutSpaces;
                    }
                }
            }

            var stringWriter = new StringWriter();
            using (var xmlTextWriter = new System.Xml.XmlTextWriter(stringWriter))
            {
                xdoc.WriteTo(xmlTextWriter);
            }

            // The serialized string starts with "<xml>" (5 chars) and ends with "</xml>" (6
            // chars), which the next two Remove calls strip.
            var sourceAsString = stringWriter.ToString();
            // cutting off <xml> tags
            sourceAsString = sourceAsString.Remove(sourceAsString.Length - 6);
            sourceAsString = sourceAsString.Remove(0, 5);
            processedRichText = sourceAsString; 
            // Each span's list is already reversed, so for spans A with p1, p2 and B with p3 the
            // result is p3, p1, p2.
            phs.Reverse();
            return phs;
        }

        /// <summary>
        /// Returns one placeholder per match, even for repeated text, and outputs the text with
        /// every placeholder replaced by its display value; a null text throws
        /// ArgumentNullException from the regex.
        /// </summary>
        public static List<InStringPlaceholder> Parse(string text, out string processedText)
        {
            var phs = new List<InStringPlaceholder>();
            processedText = text; 
            if (_inStringPlaceholderRegex.IsMatch(text))
            {
                 foreach (System.Text.RegularExpressions.Match match in _inStringPlaceholderRegex.Matches(text))
                {
                    var ph = new InStringPlaceholder();
                    // Mask form: "[#Phone#999-99]" gives Name "Phone", Mask "999-99" and Value and
                    // OriginalValue "___-__".
                    if (match.Groups[0].Success && match.Groups[1].Success && match.Groups[2].Success)
                    {
                        ph.Id = match.Groups[0].Value;
                        ph.Name = match.Groups[1].Value;
                        ph.Mask = match.Groups[2].Value;
                        ph.OriginalValue = _textMaskLiteralsRegex.Replace(ph.Mask, _textMaskPlaceholder);
                        ph.Value = _textMaskLiteralsRegex.Replace(ph.Mask, _textMaskPlaceholder);
                    }
                    else if (match.Groups[0].Success && match.Groups[3].Success && match.Groups[4].Success)
                    {
                        // List form: "[#Size|S;M;L]" fails the first alternative because no second
                        // "#" follows, so it gives Name "Size", Value "Size" and Values S, M, L.
                        ph.Id = match.Groups[0].Value;
                        ph.Name = match.Groups[3].Value;
                        ph.Mask = null;
                        ph.Value = ph.Name;
                        ph.Values = match.Groups[4].Value.Split(';');
                    }
                    else if (match.Groups[0].Success && match.Groups[5].Success)
                    {
                        // Plain form: "[#Title]" gives Name and Value "Title" with no mask.
                        ph.Id = match.Groups[0].Value;
                        ph.Name = match.Groups[5].Value;
                        ph.Mask = null;
                        ph.Value = ph.Name;
                    }

                    // String.Replace swaps every occurrence of this exact text, so a repeated
                    // placeholder is replaced on its first match.
                    processedText = processedText.Replace(ph.Id, ph.Value);
                    phs.Add(ph);
                }
            }
            // The list is returned last match first.
            phs.Reverse();
            return phs;
        }
    }
    /// <summary>
    /// Per-item editing and display flags; the movement and resize permissions are derived from the
    /// stored flags.
    /// </summary>
    public class Permission : IPermission, ITransformPermission, IPlaceholderPermission, ICloneable
    {
        /// <summary>
        /// Compares the stored flags and the ResizeGrips; ShowSelectButton, ShowHandleButton and
        /// ShowDoneButton are not part of the comparison.
        /// </summary>
        public bool Equals(IPermission other)
        {
            return AllowDelete == other.AllowDelete &&
                   NoPrint == other.NoPrint &&
                   NoShow == other.NoShow &&
                   AllowMoveHorizontal == other.AllowMoveHorizontal &&
                   AllowMoveVertical == other.AllowMoveVertical &&
                   AllowRotate == other.AllowRotate &&
                   AllowEditContent == other.AllowEditContent &&
                   ShowEditToolbarButton == other.ShowEditToolbarButton &&
                   ShowDeleteToolbarButton == other.ShowDeleteToolbarButton &&
                   ShowSelectToolbarButton == other.ShowSelectToolbarButton &&
                   ShowHandleToolbarButton == other.ShowHandleToolbarButton &&
                   AllowDragAndDrop == other.AllowDragAndDrop &&
                   ((ResizeGrips == null && other.ResizeGrips == null) ||
                    (ResizeGrips != null && ResizeGrips.Equals(other.ResizeGrips)));
        }

        /// <summary>
        /// MemberwiseClone copies the flags, and ResizeGrips gets its own clone so changes to the
        /// copy's grips do not reach the source.
        /// </summary>
        public object Clone()
        {
            var permission = (Permission) this.MemberwiseClone();

            if (this.ResizeGrips != null)
            {
                permission.ResizeGrips = (ResizeGripsPermissions)this.ResizeGrips.Clone();
            }

            return permission;
        }

        public bool AllowDelete { get; set; }
        public bool NoPrint { get; set; }
        public bool NoShow { get; set; }

        public bool ShowDeleteToolbarButton { get; set; }
        public bool ShowEditToolbarButton { get; set; }
        public bool ShowSelectToolbarButton { get; set; }
        public bool ShowHandleToolbarButton { get; set; }

        public bool AllowMoveHorizontal { get; set; }

        public bool AllowMoveVertical { get; set; }

        public bool AllowDragAndDrop { get; set; }

        /// <summary>
        /// With only horizontal movement allowed, AllowMove is true and AllowFreeMove is false.
        /// </summary>
        public bool AllowFreeMove => AllowMoveHorizontal && AllowMoveVertical;

        public bool AllowMove => AllowMoveHorizontal || AllowMoveVertical;

        public bool AllowRotate { get; set; }

        /// <summary>
        /// True if edge grips are allowed or at least one corner grip is listed.
        /// </summary>
        public bool AllowResize => ResizeGrips.Edge || (ResizeGrips.Corner != null && ResizeGrips.Corner.Length > 0);

        public ResizeGripsPermissions ResizeGrips { get; set; }

        public bool AllowEditContent { get; set; }

        public bool ShowSelectButton { get; set; }

        public bool ShowHandleButton { get; set; }

        public bool ShowDoneButton { get; set; }        

        /// <summary>
        /// Defaults every flag to true.
        /// </summary>
        public Permission() : this(true)
        {            
        }

        /// <summary>
        /// One value goes to every flag, including NoPrint and NoShow, so new Permission() also
        /// sets those two to true.
        /// </summary>
        public Permission(bool defaultValue)
        {
            AllowDelete = defaultValue;
            NoPrint = defaultValue;
            NoShow = defaultValue;

            AllowMoveHorizontal = defaultValue;
            AllowMoveVertical = defaultValue;
            AllowRotate = defaultValue;
            ResizeGrips = new ResizeGripsPermissions(defaultValue);
            AllowEditContent = defaultValue;

            ShowSelectButton = defaultValue;
            ShowHandleButton = defaultValue;
            ShowDoneButton = defaultValue;

            ShowDeleteToolbarButton = defaultValue;
            ShowEditToolbarButton = defaultValue;
            ShowSelectToolbarButton = defaultValue;
            ShowHandleToolbarButton = defaultValue;
            AllowDragAndDrop = defaultValue;
        }
    }
}

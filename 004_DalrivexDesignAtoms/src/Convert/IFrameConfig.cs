/*
 * Settings taken from a design frame that steer how it becomes a template item. They cover role
 * flags, placeholder, barcode, text and auto-layout options, and groups of permissions. Most
 * members are nullable, so an unset value can be told apart from false or zero. ApplyTo copies
 * onto an item only those settings the console parser can set.
 */
using System;
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Model.Color;
using Dalrivex.DesignAtoms.Model.Items;
using static Dalrivex.DesignAtoms.Convert.Psd.PsdParser;

namespace Dalrivex.DesignAtoms.Convert
{
    public interface IFrameConfig
    {
        /// <summary>
        /// Role flags: background, foreground, region or text placeholder.
        /// </summary>
        bool? Background { get; set; }
        bool? Foreground { get; set; }
        bool? Region { get; set; }
        bool? TextPlaceholder { get; set; }
        /// <summary>
        /// Nullable ints, so null is distinct from a zero limit.
        /// </summary>
        int? TextMaxLineLength { get; set; }
        int? TextMaxLineCount { get; set; }
        bool? Frame { get; set; }
        bool? Placeholder { get; set; }
        bool? IsCoverMode { get; set; }
        bool? FixedStubContentSize { get; set; }
        /// <summary>
        /// This is the PSD parser's nested placeholder type, not
        /// Canvas.ItemHandlers.PlaceholderType. Both are in scope through the usings, so the
        /// qualified name picks the PSD one.
        /// </summary>
        Psd.PsdParser.PlaceholderType? PlaceholderType { get; set; }
        WritableBarcodeFormat? BarcodePlaceholderType { get; set; }
        string PlaceholderLinkId { get; set; }
        /// <summary>
        /// Resize mode and content alignment use enum types nested in PlaceholderItem.
        /// </summary>
        PlaceholderItem.ResizeMode? PlaceholderResizeMode { get; set; }
        PlaceholderItem.VerticalContentAlignment? PlaceholderContentVerticalAlign { get; set; }
        PlaceholderItem.HorizontalContentAlignment? PlaceholderContentHorizontalAlign { get; set; }
        ShrinkMode? TextShrinkMode { get; set; }
        OverflowStrategy? OverflowStrategy { get; set; }
        TextWrappingMode? TextWrappingMode { get; set; }
        TextVerticalAlignment? TextVerticalAlignment { get; set; }
        int? RichTextCharacterLimit { get; set; }
        bool? CheckTextCrop { get; set; }
        string ImageAllowedGallerySubfolder { get; set; }
        List<string> AllowedTabs { get; set; }
        ImageEffect? ImageEffect { get; set; }
        bool? Locked { get; set; }

        /// <summary>
        /// Specifies the fill color of the image that is placed into the frame.
        /// </summary>
        Color ImageFillColor { get; set; }

        /// <summary>
        /// Permission groups are types nested in TemplateConfig, one property per group.
        /// </summary>
        TemplateConfig.ManipulationPermissions ManipulationPermissions { get; set; }
        
        TemplateConfig.VisualizationPermissions VisualizationPermissions { get; set; }
        
        TemplateConfig.TextPermissions TextPermissions { get; set; }
        
        TemplateConfig.PlaceholderPermissions PlaceholderPermissions { get; set; }

        TemplateConfig.ShapePermissions ShapePermissions { get; set; }
        
        TemplateConfig.BarcodePermissions BarcodePermissions { get; set; }
        
        TemplateConfig.FrontendPermissions FrontendPermissions { get; set; }

        TemplateConfig.PathBoundedTextPermissions PathBoundedTextPermissions { get; set; }
        
        TemplateConfig.ItemPermissions ItemPermissions { get; set; }

        TemplateConfig.ImagePermissions ImagePermissions { get; set; }

        TemplateConfig.ThemeBinding ThemeBinding { get; set; }

        TemplateConfig.GroupItemPermissions GroupItemPermissions { get; set; }

        TemplateConfig.ViolationSettings ViolationSettings { get; set; }

        /// <summary>
        /// IsVariable is a plain bool, so unlike its neighbours it always holds true or false.
        /// </summary>
        bool IsVariable { get; set; }
        bool? RasterizeShape { get; set; }
        bool? ArchedText { get; set; }
        float? TextBend { get; set; }
        TemplateConfig.Group? Group { get; set; }
        /// <summary>
        /// Alignment comes from TemplateConfig; orientation and anchor point come from
        /// AutoLayoutSettings.
        /// </summary>
        TemplateConfig.AutoLayoutAlignItems? AutoLayoutAlignItems { get; set; }
        int? AutoLayoutMargin { get; set; }
        AutoLayoutSettings.AutoLayoutOrientation? AutoLayoutOrientation { get; set; }
        AutoLayoutSettings.AutoLayoutAnchorPoint? AutoLayoutAnchorPoint { get; set; }
        BooleanAndAuto? RichTextMode { get; set; }

        /// <summary>
        /// Sets parameters imported from design to the item, but only ones, which
        /// can be set from the console parser.
        /// </summary>
        void ApplyTo(BaseItem baseItem);
    }
}

/*
 * Rewrites color strings in an editor UI configuration so that CMYK, Lab and spot colors carry an
 * RGB preview computed by the injected color management service. Calculate walks the ColorPicker
 * palettes (top-level and per section), the product themes, the default item configs and the top
 * toolbar text stroke, changing each part in place and returning the same config object. Every
 * color goes through CalculatePreview. That method picks a color kind by regex, parses the string,
 * asks IColorManagement for a preview color, then writes the original color back out together with
 * the web form of that preview.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Dalrivex.DesignEditor.Code.Configuration;
using ItemConfig = Dalrivex.DesignEditor.Code.Configuration.ItemConfig;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.GraphicsMill;
using Newtonsoft.Json.Linq;
using NLog;

namespace Dalrivex.DesignEditor.Code.Services
{
    public class ColorPreviewCalculator
    {

        private readonly ILogger _logger;

        private readonly IColorManagement _colorManagement;

        public ColorPreviewCalculator(IColorManagement colorManagement)
        {
            _logger = LogManager.GetCurrentClassLogger();
            _colorManagement = colorManagement;
        }

        /// <summary>
        /// Each part is looked up and converted on its own, so their order does not matter. Parts
        /// that are missing or null are skipped, and the instance passed in is the one returned.
        /// </summary>
        public PublicApiConfig Calculate(PublicApiConfig uiConfig, bool isFromApi)
        {
            // The dotted path reaches Widgets.ColorPicker.palette. The null-conditional operator
            // makes a missing Widgets object behave like a missing palette.
            var paletteToken = uiConfig.Widgets?.SelectToken("ColorPicker.palette");
            if (paletteToken != null)
            {
                ConvertColorPickerPalette(paletteToken);
            }

            var sectionsToken = uiConfig.Widgets?.SelectToken("ColorPicker.sections");


            // The property pattern matches only a non-null token of array type, so a sections
            // value that is an object or a scalar is ignored.
            if (sectionsToken is {Type: JTokenType.Array})
            {
                for (int i = 0; i < sectionsToken.Count(); i++)
                {
                    paletteToken = sectionsToken[i].SelectToken("palette");
                    if (paletteToken != null)
                    {
                        ConvertColorPickerPalette(paletteToken);
                    }
                }
            }

            if (uiConfig.ProductThemes != null)
            {
                uiConfig.ProductThemes =  ConvertProductThemesColor(uiConfig.ProductThemes);
            }

            if (uiConfig.DefaultItemsConfig != null)
            {
                uiConfig.DefaultItemsConfig =
                    CalculateItemsColorsPreview(uiConfig.DefaultItemsConfig);
            }

            var textStrokesToken = uiConfig.Widgets?.SelectToken("TopToolbar.textStroke");
            if (textStrokesToken != null)
            {
                CalculateTextStrokeColorsPreview(textStrokesToken);
            }

            return uiConfig;
        }

        /// <summary>
        /// A palette holds either color items or rows of items. Row arrays are walked one level
        /// deep, and each item is replaced by what the converter returns.
        /// </summary>
        private void ConvertColorPickerPalette(JToken palette)
        {
            var paletteItemPreviewValuesConverter = new Func<JToken, JToken>(
                (paletteItem) =>
                {
                    if (paletteItem.Type == JTokenType.String)
                    {
                        var color = paletteItem.ToObject<string>();
                        return (JToken) CalculatePreview(color);
                    }

                    // For object items only a string "color" property is rewritten. The same
                    // object is returned with its other properties untouched.
                    if (paletteItem.Type == JTokenType.Object)
                    {
                        var colorToken = paletteItem.SelectToken("color");
                        if (colorToken != null && colorToken.Type == JTokenType.String)
                        {
                            paletteItem["color"] = CalculatePreview(colorToken.ToString());
                        }
                        return paletteItem;
                    }

                    // Any other token type, including an array nested inside a row, comes back as
                    // null, and that null is written back in place of the item.
                    return null;
                }
                );

            for (int i = 0; i < palette.Count(); i++)
            {
                if (palette[i].Type != JTokenType.Array)
                {
                    palette[i] = paletteItemPreviewValuesConverter(palette[i]);
                }
                else
                {
                    var subPalette = palette[i];
                    for (int j = 0; j < subPalette.Count(); j++)
                    {
                        subPalette[j] = paletteItemPreviewValuesConverter(subPalette[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Only the "color" property of the stroke settings is rewritten, and only when it is
        /// present.
        /// </summary>
        private void CalculateTextStrokeColorsPreview(JToken textStrokeSettings)
        {
            var color = textStrokeSettings.SelectToken("color");
            if (color != null)
            {
                textStrokeSettings["color"] = (JToken)CalculatePreview(color.ToString());
            }
        }

        /// <summary>
        /// Each theme's entries are visited by position through ElementAt, and each value is
        /// written back under the same key. ItemData values get all their color properties
        /// converted, while any other value is read through GetColor and replaced by its preview
        /// string.
        /// </summary>
        private Dictionary<string, ProductThemeConfig> ConvertProductThemesColor(
            Dictionary<string, ProductThemeConfig> productThemes)
        {
            foreach (var productTheme in productThemes.Values)
            {
                for (var i = 0; i < productTheme.Count; ++i)
                {
                    var pair = productTheme.ElementAt(i);
                    if (pair.Value is ItemData itemData)
                    {
                        productTheme[pair.Key] = ConvertItemDataColors(itemData);
                    }
                    else
                    {
                        productTheme[pair.Key] = CalculatePreview(productTheme.GetColor(pair.Key));
                    }
                }

            }

            return productThemes;
        }

        /// <summary>
        /// Every listed property goes through CalculatePreview, including Text and Image. A value
        /// that matches none of the color patterns, such as ordinary text, comes back unchanged.
        /// Content is converted recursively, so nested item data at any depth is handled. Shadow,
        /// Stroke and Content are used only when they are non-null.
        /// </summary>
        private ItemData ConvertItemDataColors(ItemData itemData)
        {
            itemData.AltColor = CalculatePreview(itemData.AltColor);
            itemData.BorderColor = CalculatePreview(itemData.BorderColor);
            itemData.Color = CalculatePreview(itemData.Color);
            itemData.FillColor = CalculatePreview(itemData.FillColor);
            itemData.HorizontalLineColor = CalculatePreview(itemData.HorizontalLineColor);
            itemData.VerticalLineColor = CalculatePreview(itemData.VerticalLineColor);
            itemData.Text = CalculatePreview(itemData.Text);
            itemData.Image = CalculatePreview(itemData.Image);
            itemData.BarcodeColor = CalculatePreview(itemData.BarcodeColor);
            if (itemData.Shadow != null)
                itemData.Shadow.Color = CalculatePreview(itemData.Shadow.Color);
            if (itemData.Stroke != null)
                itemData.Stroke.Color = CalculatePreview(itemData.Stroke.Color);
            if (itemData.Content != null)
                itemData.Content = ConvertItemDataColors(itemData.Content);

            return itemData;
        }

        /// <summary>
        /// Each item kind that is set is converted in place. The explicit casts back to the subtype
        /// succeed because every helper returns the very object it was given. For example, an Image
        /// that is a GalleryItemConfig comes back as that same GalleryItemConfig.
        /// </summary>
        private ItemConfig.DefaultItemsConfig CalculateItemsColorsPreview(ItemConfig.DefaultItemsConfig defaultItemsConfig)
        {

            if (defaultItemsConfig.Image != null)
            {
                defaultItemsConfig.Image = (ItemConfig.GalleryItemConfig)CalculateImageItemColorsPreview(defaultItemsConfig.Image);
            }

            if (defaultItemsConfig.Text != null)
            {
                defaultItemsConfig.Text = CalculateTextColorsPreview(defaultItemsConfig.Text);
            }

            if (defaultItemsConfig.RichText != null)
            {
                defaultItemsConfig.RichText = CalculateTextColorsPreview(defaultItemsConfig.RichText);
            }

            if (defaultItemsConfig.Barcode != null)
            {
                defaultItemsConfig.Barcode = CalculateBarcodeItemColorsPreview(defaultItemsConfig.Barcode);
            }

            if (defaultItemsConfig.Line != null)
            {
                defaultItemsConfig.Line = CalculateLineItemColorsPreview(defaultItemsConfig.Line);
            }

            if (defaultItemsConfig.Rectangle != null)
            {
                defaultItemsConfig.Rectangle = (ItemConfig.RectangleItemDefaultConfig)CalculateShapeColorsPreview(defaultItemsConfig.Rectangle);
            }

            if (defaultItemsConfig.Ellipse != null)
            {
                defaultItemsConfig.Ellipse = (ItemConfig.EllipseItemDefaultConfig)CalculateShapeColorsPreview(defaultItemsConfig.Ellipse);
            }

            if (defaultItemsConfig.Placeholder != null)
            {
                defaultItemsConfig.Placeholder = CalculatePlaceholderColorsPreview(defaultItemsConfig.Placeholder);
            }

            if (defaultItemsConfig.Shape != null)
            {
                defaultItemsConfig.Shape = CalculateShapeColorsPreview(defaultItemsConfig.Shape);
            }

            return defaultItemsConfig;
        }

        private ItemConfig.LineItemDefaultConfig CalculateLineItemColorsPreview(ItemConfig.LineItemDefaultConfig lineItemDefaultConfig)
        {
            lineItemDefaultConfig.Color = CalculatePreview(lineItemDefaultConfig.Color);
            return lineItemDefaultConfig;
        }

        /// <summary>
        /// This is shared by Text and RichText. It converts the text color, shadow color and stroke
        /// color, then reuses the shape helper for border and fill.
        /// </summary>
        private ItemConfig.TextConfig CalculateTextColorsPreview(ItemConfig.TextConfig textConfig)
        {
            textConfig.Color = CalculatePreview(textConfig.Color);
            if (textConfig.Shadow != null)
            {
                textConfig.Shadow.Color = CalculatePreview(textConfig.Shadow.Color);
            }

            if (textConfig.Stroke != null)
            {
                textConfig.Stroke.Color = CalculatePreview(textConfig.Stroke.Color);
            }

            // The `as` cast yields the same TextConfig instance, because
            // CalculateShapeColorsPreview returns its argument.
            return CalculateShapeColorsPreview(textConfig) as ItemConfig.TextConfig;
        }

        private ItemConfig.BarcodeItemDefaultConfig CalculateBarcodeItemColorsPreview(ItemConfig.BarcodeItemDefaultConfig barcodeItemDefaultConfig)
        {
            barcodeItemDefaultConfig.Color = CalculatePreview(barcodeItemDefaultConfig.Color);
            return CalculateShapeColorsPreview(barcodeItemDefaultConfig) as ItemConfig.BarcodeItemDefaultConfig;
        }

        private ItemConfig.ImageItemDefaultConfig CalculateImageItemColorsPreview(ItemConfig.ImageItemDefaultConfig imageItemDefaultConfig)
        {
            imageItemDefaultConfig.OverlayColor = CalculatePreview(imageItemDefaultConfig.OverlayColor);
            return CalculateShapeColorsPreview(imageItemDefaultConfig) as ItemConfig.ImageItemDefaultConfig;
        }

        private ItemConfig.PlaceholderItemDefaultConfig CalculatePlaceholderColorsPreview(ItemConfig.PlaceholderItemDefaultConfig placeholderItemDefaultConfig)
        {
            placeholderItemDefaultConfig.ContentBarcodeColor = CalculatePreview(placeholderItemDefaultConfig.ContentBarcodeColor);
            return CalculateShapeColorsPreview(placeholderItemDefaultConfig) as ItemConfig.PlaceholderItemDefaultConfig;
        }

        /// <summary>
        /// This is the common step for every shape-like config. Border and fill are converted here,
        /// and each caller first converts the color property specific to its own kind.
        /// </summary>
        private ItemConfig.ShapeItemDefaultConfig CalculateShapeColorsPreview(ItemConfig.ShapeItemDefaultConfig shapeItemDefaultConfig)
        {
            shapeItemDefaultConfig.BorderColor = CalculatePreview(shapeItemDefaultConfig.BorderColor);
            shapeItemDefaultConfig.FillColor = CalculatePreview(shapeItemDefaultConfig.FillColor);
            return shapeItemDefaultConfig;
        }

        /// <summary>
        /// Null or empty input is returned as is. Otherwise the first regex that matches decides
        /// the color kind, and the checks run in the order device CMYK, percent CMYK, relative
        /// CMYK, Lab, spot.
        /// </summary>
        private string CalculatePreview(string colorString)
        {
            if (string.IsNullOrEmpty(colorString))
            {
                return colorString;
            }

            var colorType = ColorType.Undefined;
            if (ColorUtils.HtmlDeviceCMYK.IsMatch(colorString))
            {
                colorType = ColorType.DeviceCmyk;
            }
            else if (ColorUtils.HtmlPercentCMYK.IsMatch(colorString))
            {
                colorType = ColorType.PercentCmyk;
            }
            else if (ColorUtils.HtmlRelativeCMYK.IsMatch(colorString))
            {
                colorType = ColorType.RelativeCmyk;
            }
            else if (ColorUtils.LabColorRegex.IsMatch(colorString))
            {
                colorType = ColorType.Lab;
            }
            else if (ColorUtils.SpotColorRegex.IsMatch(colorString))
            {
                colorType = ColorType.Spot;
            }
            else
            {
                // A string that matches no pattern is returned unchanged, without parsing or any
                // call to color management.
                return colorString;
            }

            // The parsed color goes to the color management service to get its RGB preview. The
            // switch below then chooses how to format the result.
            var color = ColorUtils.ParseWebColor(colorString);
            var rgbColor = _colorManagement.GetPreviewColor(color);
            // Each branch rebuilds the string in the notation of the source color, pairing the
            // original color with the web form of its RGB preview. A DeviceCmyk match falls to the
            // default branch, so a device CMYK string comes back exactly as it went in.
            switch (colorType)
            {
                case ColorType.RelativeCmyk:
                    // The `as CmykColor` cast relies on ParseWebColor producing a CmykColor for
                    // strings that matched the CMYK patterns.
                    return ColorUtils.ConvertToRelativeCmykWebColor(color as CmykColor, ColorUtils.ConvertToWebColor(rgbColor));
                case ColorType.PercentCmyk:
                    return ColorUtils.ConvertToPercentCmykWebColor(color as CmykColor, ColorUtils.ConvertToWebColor(rgbColor));
                case ColorType.Lab:
                    return ColorUtils.ConvertToLabString(color as LabColor, ColorUtils.ConvertToWebColor(rgbColor));
                case ColorType.Spot:
                    // Spot formatting also receives the color management service along with the
                    // color and its preview.
                    return ColorUtils.ConvertToSpotString(color as SpotColor, ColorUtils.ConvertToWebColor(rgbColor),
                        _colorManagement);
                default:
                    return colorString;
            }

        }

        /// <summary>
        /// Records which pattern matched. Undefined is only the starting value, since a string that
        /// matches no pattern returns before the switch is reached.
        /// </summary>
        private enum ColorType
        {
            Undefined,
            DeviceCmyk,
            RelativeCmyk,
            PercentCmyk,
            Lab,
            Spot,
        }
    }
}

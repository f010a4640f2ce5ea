/*
 * Builds the design-time HTML for the uploader: it picks one of three HTML templates by the upload
 * pane's view mode, fills a dictionary mapping [@name] tokens to values taken from the control's
 * panes and embedded image resources, and swaps every token in the template for its value in one
 * regex pass.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;

using Dalrivex.ImageUploaderFlash.Resources.Design;

namespace Dalrivex.ImageUploaderFlash.Design
{
    internal class UploaderDesignRenderer
    {
        private ImageUploaderFlash _uploader;

        public UploaderDesignRenderer(ImageUploaderFlash uploader)
        {
            _uploader = uploader;
        }

        /// <summary>
        /// Builds a web resource URL for an image under the design resources namespace, resolved
        /// against this renderer's assembly through the page's ClientScript.
        /// </summary>
        private String GetResourceUrl(String name)
        {
            return _uploader.Page.ClientScript.GetWebResourceUrl(this.GetType(), "Dalrivex.ImageUploaderFlash.Resources.Design." + name);
        }

        internal String GetDesignTimeHtml()
        {
            Dictionary<String, String> placeholders = new Dictionary<String, String>();

            String html;
            Int32 n;

            // Expects ViewComboBox text shaped like ['a', 'b', 'c']; group 1 labels the tile view,
            // group 2 thumbnails and group 3 icons, and when the text does not match every group
            // yields an empty string.
            Regex viewComboboxMarkupRegexp = new Regex(@"\[['""](.*)['""], ['""](.*)['""], ['""](.*)['""]\]");
            Match viewComboboxMatch = viewComboboxMarkupRegexp.Match(_uploader.TopPane.ViewComboBox);

            switch (_uploader.UploadPane.ViewMode)
            {
                case PaneViewMode.Thumbnails:
                    html = Resources.Design.Design.ThumbnailView;
                    // With ThumbnailPreviewSize 120 the item is 140 wide, so the button size is
                    // auto; with 190 it would be 210 and the button is capped at 200px.
                    placeholders.Add("[@addButtonSize]", (_uploader.UploadPane.ThumbnailPreviewSize + 20 > 200) ? "200px" : "auto");
                    placeholders.Add("[@viewComboBox]", viewComboboxMatch.Groups[2].Value);
                    break;
                case PaneViewMode.Icons:
                    html = Resources.Design.Design.IconView;
                    // With IconItemWidth 100 the check sees 120, within 200, so the button is 80px
                    // (width minus 20); above 180 it is fixed at 200px.
                    placeholders.Add("[@addButtonSize]", (_uploader.UploadPane.IconItemWidth + 20 <= 200 ? (_uploader.UploadPane.IconItemWidth - 20).ToString() + "px" : "200px"));
                    placeholders.Add("[@viewComboBox]", viewComboboxMatch.Groups[3].Value);
                    break;
                case PaneViewMode.Tiles:
                // Tiles and any other view mode share this branch.
                default:
                    html = Resources.Design.Design.TileView;
                    placeholders.Add("[@addButtonSize]", (_uploader.UploadPane.TileItemWidth + 20 > 200) ? "200px" : (_uploader.UploadPane.TileItemWidth - 20).ToString() + "px");
                    placeholders.Add("[@viewComboBox]", viewComboboxMatch.Groups[1].Value);
                    break;
            }

            placeholders.Add("[@change_view]", GetResourceUrl("change_view.png"));
            placeholders.Add("[@thumbnail]", GetResourceUrl("thumbnail.png"));
            placeholders.Add("[@descriptionIcon]", GetResourceUrl("edit_description.png"));
            placeholders.Add("[@deleteIcon]", GetResourceUrl("delete.png"));
            placeholders.Add("[@rotateIcon]", GetResourceUrl("rotate.png"));
            placeholders.Add("[@thumb]", GetResourceUrl("thumb.png"));
            placeholders.Add("[@icon]", GetResourceUrl("icon.png"));
            placeholders.Add("[@width]", _uploader.Width.ToString());
            placeholders.Add("[@height]", _uploader.Height.ToString());
            placeholders.Add("[@thumbnailPreviewSize]", _uploader.UploadPane.ThumbnailPreviewSize.ToString());
            placeholders.Add("[@buttonItemSize]", (_uploader.UploadPane.ThumbnailPreviewSize + 20).ToString());
            placeholders.Add("[@iconItemWidth]", _uploader.UploadPane.IconItemWidth.ToString());
            placeholders.Add("[@iconSize]", _uploader.UploadPane.IconSize.ToString());
            placeholders.Add("[@iconTitleMarginLeft]", (_uploader.UploadPane.IconSize + 20).ToString());
            // With IconItemWidth 100 and IconSize 32 the title is 48 wide; a result of zero or
            // less is written as 0 so the markup never gets a negative width.
            n = _uploader.UploadPane.IconItemWidth - _uploader.UploadPane.IconSize - 20;
            placeholders.Add("[@iconTitleWidth]", n > 0 ? n.ToString() : "0");
            placeholders.Add("[@tilePreviewSize]", _uploader.UploadPane.TilePreviewSize.ToString());
            n = _uploader.UploadPane.TileItemWidth - _uploader.UploadPane.TilePreviewSize - 31;
            placeholders.Add("[@tileTitleWidth]", n > 0 ? n.ToString() : "0");
            n = _uploader.UploadPane.TilePreviewSize - 28;
            placeholders.Add("[@tileTitleHeight]", n > 0 ? n.ToString() : "0");
            placeholders.Add("[@tileItemWidth]", _uploader.UploadPane.TileItemWidth.ToString());
            // Leaves 122 pixels of the control's height for the surrounding panes; a Height of 400
            // gives 278px.
            placeholders.Add("[@list_view_height]", new Unit(_uploader.Height.Value - 122, UnitType.Pixel).ToString());
            placeholders.Add("[@addFilesLink]", _uploader.TopPane.AddFilesHyperlinkText);
            placeholders.Add("[@orLabel]", _uploader.TopPane.OrText);
            placeholders.Add("[@removeAllFilesLink]", _uploader.TopPane.ClearAllHyperlinkText);
            placeholders.Add("[@titleLabel]", _uploader.TopPane.TitleText);
            placeholders.Add("[@viewComboBoxLabel]", _uploader.TopPane.ViewComboBoxText);
            placeholders.Add("[@addFilesButton]", _uploader.UploadPane.AddFilesButtonText);
            // FilesToUploadText is a format string whose {0} is filled with a sample count of 5
            // for the preview.
            placeholders.Add("[@totalFilesLabel]", string.Format(_uploader.StatusPane.FilesToUploadText, 5));
            placeholders.Add("[@sendButtonText]", _uploader.UploadButtonText);

            // Every [@word] token in the template must have a dictionary entry, because the
            // evaluator's indexer throws KeyNotFoundException for an unknown one.
            Regex r = new Regex(@"\[@\w+\]", RegexOptions.Multiline);
            MatchEvaluator replacer = new MatchEvaluator(m => placeholders[m.Value]);
			return r.Replace(html, replacer);
        }
    }
}

/*
 * Checks the data supplied for a design item against the item it is meant to fill, returning a
 * list of validation results for each item kind through visitor overloads. Each Visit overload
 * starts an empty list, runs a fixed sequence of per-property checks, merges non-null result lists
 * through AddNotNullRange, strips null entries and returns the list. One instance holds one
 * ItemData for its whole life. Group children are visited by the same instance, while placeholder
 * content gets a fresh validator built by the injected factory for the nested content data.
 * ValidateContent can write defaults into the ItemData's barcode data, so validation changes that
 * object.
 */
namespace Dalrivex.DesignAtoms.Validators
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Canvas.ItemHandlers;
    using DesignAtoms;
    using ExtensionMethods;
    using Model;
    using Model.Items;
    using NLog;
    using Services;
    using Services.RemoteImageLoader;
    using Storage.FileCache;

    /// <summary>
    ///     Validator for validating item data relating to particular item
    /// </summary>
    public class ItemDataValidator : ItemVisitor<Task<List<ValidationResult>>>
    {
        /// <summary>
        /// Builds a validator bound to another ItemData; Visit(PlaceholderItem) uses it so nested
        /// content is checked against the content's own data rather than the placeholder's.
        /// </summary>
        public delegate ItemDataValidator Factory(ItemData itemData);

        /// <summary>
        /// Used only by ValidateContent to try generating a sample barcode; any exception it throws
        /// there becomes a validation result.
        /// </summary>
        private readonly IBarcodeService _barcodeService;

        /// <summary>
        /// Reads the parameters of a cached remote image; ValidateImage treats a
        /// FileStorageException from it as the image being absent.
        /// </summary>
        private readonly IFileCacheImageParamsReader _fileCacheImageParamsReader;

        /// <summary>
        /// Stored only to create nested validators for placeholder content.
        /// </summary>
        private readonly Factory _itemDataValidatorFactory;

        /// <summary>
        /// The data every ItemData-reading check in this instance uses; fixed at construction and
        /// shared by all children of a group, since Visit(GroupItem) reuses this instance.
        /// </summary>
        private readonly ItemData _itemData;

        /// <summary>
        /// Written to only when a remote image check fails with something other than a
        /// FileStorageException, just before that exception is rethrown.
        /// </summary>
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Answers whether a "public:" image path exists.
        /// </summary>
        private readonly IPublicImagesProvider _publicImagesProvider;

        /// <summary>
        /// May be null; ValidateImage then skips the remote-cache lookup for "http" paths, so those
        /// paths are reported as not found.
        /// </summary>
        private readonly IRemoteImageLoader _remoteImageLoader;

        /// <summary>
        /// Optional; needed only for "user:" image paths, where its absence makes ValidateImage
        /// throw InvalidOperationException.
        /// </summary>
        private readonly ISessionContext _sessionContext;

        /// <summary>
        /// Answers whether a "user:" image path exists for the current session's user id.
        /// </summary>
        private readonly IUserImagesProvider _userImagesProvider;

        /// <summary>
        /// Only itemData is null-checked; the services are stored as given, so a null service shows
        /// up later, only when the check that needs it runs.
        /// </summary>
        public ItemDataValidator(ItemData itemData
            , IRemoteImageLoader remoteImageLoader
            , IPublicImagesProvider publicImagesProvider
            , IUserImagesProvider userImagesProvider
            , IBarcodeService barcodeService
            , IFileCacheImageParamsReader fileCacheImageParamsReader
            , Factory itemDataValidatorFactory
            , ISessionContext sessionContext = null)
        {
            _remoteImageLoader = remoteImageLoader;
            _barcodeService = barcodeService;
            _fileCacheImageParamsReader = fileCacheImageParamsReader;
            _publicImagesProvider = publicImagesProvider;
            _userImagesProvider = userImagesProvider;
            _itemDataValidatorFactory = itemDataValidatorFactory;
            _sessionContext = sessionContext;
            // The throw expression rejects a null ItemData at once, since the checks that read it
            // dereference it without their own null test.
            _itemData = itemData ?? throw new ArgumentNullException(nameof(itemData));
        }

        /// <summary>
        /// Smart items get no checks: a completed task with an empty list is returned without
        /// running any validation.
        /// </summary>
        public override Task<List<ValidationResult>> Visit(SmartItem smart)
        {
            return Task.FromResult(new List<ValidationResult>());
        }

        /// <summary>
        /// Findings are appended in the order the checks are called, so the output order follows
        /// this sequence; a check returning null adds nothing.
        /// </summary>
        public override async Task<List<ValidationResult>> Visit(BarcodeItem barcode)
        {
            var validationResult = new List<ValidationResult>();
            AddNotNullRange(validationResult, ValidateSize(barcode));
            AddNotNullRange(validationResult, ValidateLocation(barcode));
            AddNotNullRange(validationResult, ValidateOpacity(barcode));
            AddNotNullRange(validationResult, ValidateBorderWidth(barcode));
            AddNotNullRange(validationResult, ValidateBorderColor(barcode));
            // A range handed to AddNotNullRange may itself hold null entries; this removes them so
            // callers receive only real results. Every Visit overload ends the same way.
            validationResult.RemoveAll(ex => ex == null);
            return validationResult;
        }

        /// <summary>
        /// ValidateImage is the asynchronous check here; it is awaited in sequence, so its findings
        /// land between the location and opacity ones. It can also throw, for example for a "user:"
        /// path without a session context, which fails the whole visit.
        /// </summary>
        public override async Task<List<ValidationResult>> Visit(ImageItem image)
        {
            var validationResult = new List<ValidationResult>();
            AddNotNullRange(validationResult, ValidateSize(image));
            AddNotNullRange(validationResult, ValidateLocation(image));
            AddNotNullRange(validationResult, await ValidateImage(image).ConfigureAwait(false));
            AddNotNullRange(validationResult, ValidateOpacity(image));
            AddNotNullRange(validationResult, ValidateBorderWidth(image));
            AddNotNullRange(validationResult, ValidateBorderColor(image));
            AddNotNullRange(validationResult, ValidateColor(image));
            AddNotNullRange(validationResult, ValidateFillColor(image));
            validationResult.RemoveAll(ex => ex == null);
            return validationResult;
        }

        /// <summary>
        /// Dashed lines run the line checks plus the alternate-color and dash-width ones; the
        /// endpoint checks use the overloads declared for LineItem.
        /// </summary>
        public override async Task<List<ValidationResult>> Visit(DashedLineItem dashedLine)
        {
            var validationResult = new List<ValidationResult>();
            AddNotNullRange(validationResult, ValidateOpacity(dashedLine));
            AddNotNullRange(validationResult, ValidateColor(dashedLine));
            AddNotNullRange(validationResult, ValidateWidth(dashedLine));
            AddNotNullRange(validationResult, ValidateAltColor(dashedLine));
            AddNotNullRange(validationResult, ValidateDashWidth(dashedLine));
            AddNotNullRange(validationResult, ValidateAltDashWidth(dashedLine));
            AddNotNullRange(validationResult, ValidateSourcePoint0(dashedLine));
            AddNotNullRange(validationResult, ValidateSourcePoint1(dashedLine));
            validationResult.RemoveAll(ex => ex == null);
            return validationResult;
        }

        /// <summary>
        /// Lines run the dashed-line set without the alternate color and the dash widths.
        /// </summary>
        public override async Task<List<ValidationResult>> Visit(LineItem line)
        {
            var validationResult = new List<ValidationResult>();
            AddNotNullRange(validationResult, ValidateOpacity(line));
            AddNotNullRange(validationResult, ValidateColor(line));
            AddNotNullRange(validationResult, ValidateWidth(line));
            AddNotNullRange(validationResult, ValidateSourcePoint0(line));
            AddNotNullRange(validationResult, ValidateSourcePoint1(line));
            validationResult.RemoveAll(ex => ex == null);
            return validationResult;
        }

        public override async Task<List<ValidationResult>> Visit(EllipseItem ellipse)
        {
            var validationResult = new List<ValidationResult>();
            AddNotNullRange(validationResult, ValidateBorderWidth(ellipse));
            AddNotNullRange(validationResult, ValidateBorderColor(ellipse));
            AddNotNullRange(validationResult, ValidateFillColor(ellipse));
            AddNotNullRange(validationResult, ValidateOpacity(ellipse));
            AddNotNullRange(validationResult, ValidateLocation(ellipse));
            AddNotNullRange(validationResult, ValidateSize(ellipse));
            validationResult.RemoveAll(ex => ex == null);
            return validationResult;
        }

        /// <summary>
        /// Polylines get only opacity, color and width checks; no location, size or endpoint check
        /// runs for them.
        /// </summary>
        public override async Task<List<ValidationResult>> Visit(PolylineItem polyline)
        {
            var validationResult = new List<ValidationResult>();
            AddNotNullRange(validationResult, ValidateOpacity(polyline));
            AddNotNullRange(validationResult, ValidateColor(polyline));
            AddNotNullRange(validationResult, ValidateWidth(polyline));
            validationResult.RemoveAll(ex => ex == null);
            return validationResult;
        }

        public override async Task<List<ValidationResult>> Visit(RectangleItem rectangle)
        {
            var validationResult = new List<ValidationResult>();
            AddNotNullRange(validationResult, ValidateBorderWidth(rectangle));
            AddNotNullRange(validationResult, ValidateBorderColor(rectangle));
            AddNotNullRange(validationResult, ValidateFillColor(rectangle));
            AddNotNullRange(validationResult, ValidateOpacity(rectangle));
            AddNotNullRange(validationResult, ValidateLocation(rectangle));
            AddNotNullRange(validationResult, ValidateSize(rectangle));
            validationResult.RemoveAll(ex => ex == null);
            return validationResult;
        }

        /// <summary>
        /// Plain text shares the text checks with the other text kinds; of those, only ValidateText
        /// reads the ItemData, flagging FormattedText that is not valid XML.
        /// </summary>
        public override async Task<List<ValidationResult>> Visit(PlainTextItem plainText)
        {
            var validationResult = new List<ValidationResult>();
            AddNotNullRange(validationResult, ValidateIsVertical(plainText));
            AddNotNullRange(validationResult, ValidateText(plainText));
            AddNotNullRange(validationResult, ValidateFont(plainText));
            AddNotNullRange(validationResult, ValidateUnderline(plainText));
            AddNotNullRange(validationResult, ValidateColor(plainText));
            AddNotNullRange(validationResult, ValidateTextAlign(plainText));
            AddNotNullRange(validationResult, ValidateLeading(plainText));
            AddNotNullRange(validationResult, ValidateTracking(plainText));
            AddNotNullRange(validationResult, ValidateLocation(plainText));
            AddNotNullRange(validationResult, ValidateShadow(plainText));
            AddNotNullRange(validationResult, ValidateStroke(plainText));
            AddNotNullRange(validationResult, ValidateOpacity(plainText));
            AddNotNullRange(validationResult, ValidateBorderColor(plainText));
            AddNotNullRange(validationResult, ValidateFillColor(plainText));
            validationResult.RemoveAll(ex => ex == null);
            return validationResult;
        }

        /// <summary>
        /// Bounded text adds the vertical-alignment and size checks to the plain-text set.
        /// </summary>
        public override async Task<List<ValidationResult>> Visit(BoundedTextItem boundedText)
        {
            var validationResult = new List<ValidationResult>();
            AddNotNullRange(validationResult, ValidateIsVertical(boundedText));
            AddNotNullRange(validationResult, ValidateText(boundedText));
            AddNotNullRange(validationResult, ValidateFont(boundedText));
            AddNotNullRange(validationResult, ValidateUnderline(boundedText));
            AddNotNullRange(validationResult, ValidateColor(boundedText));
            AddNotNullRange(validationResult, ValidateTextAlign(boundedText));
            AddNotNullRange(validationResult, ValidateTextVerticalAlign(boundedText));
            AddNotNullRange(validationResult, ValidateLeading(boundedText));
            AddNotNullRange(validationResult, ValidateTracking(boundedText));
            AddNotNullRange(validationResult, ValidateSize(boundedText));
            AddNotNullRange(validationResult, ValidateLocation(boundedText));
            AddNotNullRange(validationResult, ValidateShadow(boundedText));
            AddNotNullRange(validationResult, ValidateStroke(boundedText));
            AddNotNullRange(validationResult, ValidateOpacity(boundedText));
            AddNotNullRange(validationResult, ValidateBorderColor(boundedText));
            AddNotNullRange(validationResult, ValidateFillColor(boundedText));
            validationResult.RemoveAll(ex => ex == null);
            return validationResult;
        }

        /// <summary>
        /// Curved text runs the text checks except ValidateIsVertical and
        /// ValidateTextVerticalAlign.
        /// </summary>
        public override async Task<List<ValidationResult>>
            Visit(CurvedTextItem curvedText)
        {
            var validationResult = new List<ValidationResult>();
            AddNotNullRange(validationResult,
                ValidateText(curvedText));
            AddNotNullRange(validationResult, ValidateFont(curvedText));
            AddNotNullRange(validationResult, ValidateUnderline(curvedText));
            AddNotNullRange(validationResult, ValidateColor(curvedText));
            AddNotNullRange(validationResult, ValidateTextAlign(curvedText));
            AddNotNullRange(validationResult, ValidateLeading(curvedText));
            AddNotNullRange(validationResult, ValidateTracking(curvedText));
            AddNotNullRange(validationResult, ValidateSize(curvedText));
            AddNotNullRange(validationResult, ValidateLocation(curvedText));
            AddNotNullRange(validationResult, ValidateShadow(curvedText));
            AddNotNullRange(validationResult, ValidateStroke(curvedText));
            AddNotNullRange(validationResult, ValidateOpacity(curvedText));
            AddNotNullRange(validationResult, ValidateBorderColor(curvedText));
            AddNotNullRange(validationResult, ValidateFillColor(curvedText));
            validationResult.RemoveAll(ex => ex == null);
            return validationResult;
        }

        /// <summary>
        /// Grids are checked only for opacity and color.
        /// </summary>
        public override async Task<List<ValidationResult>> Visit(GridItem grid)
        {
            var validationResult = new List<ValidationResult>();
            AddNotNullRange(validationResult, ValidateOpacity(grid));
            AddNotNullRange(validationResult, ValidateColor(grid));
            validationResult.RemoveAll(ex => ex == null);
            return validationResult;
        }

        /// <summary>
        /// Size, location and opacity resolve to their PlaceholderItem overloads here, because C#
        /// overload resolution prefers the more specific parameter type for the static type
        /// PlaceholderItem.
        /// </summary>
        public override async Task<List<ValidationResult>> Visit(PlaceholderItem placeholder)
        {
            var validationResult = new List<ValidationResult>();
            AddNotNullRange(validationResult, ValidateSize(placeholder));
            AddNotNullRange(validationResult, ValidateLocation(placeholder));
            // ValidateContent covers the sample image or barcode and the content transform;
            // awaiting it at this point keeps the order of findings fixed.
            AddNotNullRange(validationResult, await ValidateContent(placeholder).ConfigureAwait(false));
            AddNotNullRange(validationResult, ValidateOpacity(placeholder));
            AddNotNullRange(validationResult, ValidateBorderWidth(placeholder));
            AddNotNullRange(validationResult, ValidateBorderColor(placeholder));
            AddNotNullRange(validationResult, ValidateFillColor(placeholder));
            // Nested content is checked only when the ItemData carries its own content data; a new
            // validator bound to that data then visits the placeholder's content item.
            if (_itemData.Content != null)
            {
                var validator = _itemDataValidatorFactory(_itemData.Content);
                // The content is cast to RectangleItem, so a content item of another type throws
                // InvalidCastException here; the nested results are appended after the
                // placeholder's own.
                AddNotNullRange(validationResult, await ((RectangleItem)placeholder.Content).Accept(validator)
                    .ConfigureAwait(false));
            }

            validationResult.RemoveAll(ex => ex == null);
            return validationResult;
        }

        /// <summary>
        /// Every child is visited by this same instance, so all children are checked against this
        /// one ItemData. Children are awaited one at a time, so their results appear in Items
        /// order.
        /// </summary>
        public override async Task<List<ValidationResult>> Visit(GroupItem groupItem)
        {
            var validationResult = new List<ValidationResult>();
            foreach (var item in groupItem.Items)
            {
                AddNotNullRange(validationResult, await item.Accept(this).ConfigureAwait(false));
            }

            validationResult.RemoveAll(ex => ex == null);
            return validationResult;
        }

        /// <summary>
        /// Clipart is checked only for its color groups.
        /// </summary>
        public override async Task<List<ValidationResult>> Visit(ClipartItem clipartItem)
        {
            var validationResult = new List<ValidationResult>();
            AddNotNullRange(validationResult, ValidateColorGroups(clipartItem));
            validationResult.RemoveAll(ex => ex == null);
            return validationResult;
        }

        /// <summary>
        /// Shapes get the same border, fill, opacity, location and size checks as rectangles and
        /// ellipses.
        /// </summary>
        public override async Task<List<ValidationResult>> Visit(ShapeItem shape)
        {
            var validationResult = new List<ValidationResult>();
            AddNotNullRange(validationResult, ValidateBorderWidth(shape));
            AddNotNullRange(validationResult, ValidateBorderColor(shape));
            AddNotNullRange(validationResult, ValidateFillColor(shape));
            AddNotNullRange(validationResult, ValidateOpacity(shape));
            AddNotNullRange(validationResult, ValidateLocation(shape));
            AddNotNullRange(validationResult, ValidateSize(shape));
            validationResult.RemoveAll(ex => ex == null);
            return validationResult;
        }

        /// <summary>
        /// Path-bounded and auto-scaled text run the text checks without the border and fill color
        /// checks that the other text kinds include.
        /// </summary>
        public override async Task<List<ValidationResult>> Visit(PathBoundedTextItem pathBoundedText)
        {
            var validationResult = new List<ValidationResult>();
            AddNotNullRange(validationResult, ValidateIsVertical(pathBoundedText));
            AddNotNullRange(validationResult, ValidateText(pathBoundedText));
            AddNotNullRange(validationResult, ValidateFont(pathBoundedText));
            AddNotNullRange(validationResult, ValidateUnderline(pathBoundedText));
            AddNotNullRange(validationResult, ValidateColor(pathBoundedText));
            AddNotNullRange(validationResult, ValidateTextAlign(pathBoundedText));
            AddNotNullRange(validationResult, ValidateLeading(pathBoundedText));
            AddNotNullRange(validationResult, ValidateTracking(pathBoundedText));
            AddNotNullRange(validationResult, ValidateSize(pathBoundedText));
            AddNotNullRange(validationResult, ValidateLocation(pathBoundedText));
            AddNotNullRange(validationResult, ValidateShadow(pathBoundedText));
            AddNotNullRange(validationResult, ValidateStroke(pathBoundedText));
            AddNotNullRange(validationResult, ValidateOpacity(pathBoundedText));
            validationResult.RemoveAll(ex => ex == null);
            return validationResult;
        }

        public override async Task<List<ValidationResult>> Visit(AutoScaledTextItem autoScaledText)
        {
            var validationResult = new List<ValidationResult>();
            AddNotNullRange(validationResult, ValidateIsVertical(autoScaledText));
            AddNotNullRange(validationResult, ValidateText(autoScaledText));
            AddNotNullRange(validationResult, ValidateFont(autoScaledText));
            AddNotNullRange(validationResult, ValidateUnderline(autoScaledText));
            AddNotNullRange(validationResult, ValidateColor(autoScaledText));
            AddNotNullRange(validationResult, ValidateTextAlign(autoScaledText));
            AddNotNullRange(validationResult, ValidateLeading(autoScaledText));
            AddNotNullRange(validationResult, ValidateTracking(autoScaledText));
            AddNotNullRange(validationResult, ValidateSize(autoScaledText));
            AddNotNullRange(validationResult, ValidateLocation(autoScaledText));
            AddNotNullRange(validationResult, ValidateShadow(autoScaledText));
            AddNotNullRange(validationResult, ValidateStroke(autoScaledText));
            AddNotNullRange(validationResult, ValidateOpacity(autoScaledText));
            validationResult.RemoveAll(ex => ex == null);
            return validationResult;
        }

        private List<ValidationResult> ValidateFillColor(ShapeItem shape)
        {
            return null;
        }

        private List<ValidationResult> ValidateIsVertical(BaseTextItem baseText)
        {
            return null;
        }

        private List<ValidationResult> ValidateUnderline(BaseTextItem textItem)
        {
            return null;
        }

        private List<ValidationResult> ValidateFont(BaseTextItem textItem)
        {
            return null;
        }

        private List<ValidationResult> ValidateShadow(BaseTextItem text)
        {
            return null;
        }

        private List<ValidationResult> ValidateStroke(BaseTextItem text)
        {
            return null;
        }

        private List<ValidationResult> ValidateColor(BaseTextItem textItem)
        {
            return null;
        }

        private List<ValidationResult> ValidateColor(LineItem line)
        {
            return null;
        }

        private List<ValidationResult> ValidateColor(PolylineItem line)
        {
            return null;
        }

        private List<ValidationResult> ValidateColor(ImageItem image)
        {
            return null;
        }

        private List<ValidationResult> ValidateColor(GridItem grid)
        {
            return null;
        }

        private List<ValidationResult> ValidateWidth(LineItem line)
        {
            return null;
        }

        private List<ValidationResult> ValidateWidth(PolylineItem line)
        {
            return null;
        }

        private List<ValidationResult> ValidateAltColor(DashedLineItem dashedLine)
        {
            return null;
        }

        private List<ValidationResult> ValidateDashWidth(DashedLineItem dashedLine)
        {
            return null;
        }

        private List<ValidationResult> ValidateAltDashWidth(DashedLineItem dashedLine)
        {
            return null;
        }

        /// <summary>
        /// Combines two independent parts: the sample content, which is an image when the
        /// placeholder has no barcode format and barcode data otherwise, and a test that neither
        /// content transform scale is zero. Both parts add to one list, which is returned even when
        /// empty and is never null.
        /// </summary>
        private async Task<List<ValidationResult>> ValidateContent(PlaceholderItem placeholder)
        {
            var result = new List<ValidationResult>();
            //  Sample data cannot contain both barcode sample and image.
            if (placeholder.BarcodeFormat == null)
            {
                //  If no barcode sample specified, than ImageItem expected.
                if (_itemData.Image != null)
                {
                    // ValidateImage returns null when the image is found, so a null result here
                    // means no finding.
                    var re = await ValidateImage(placeholder).ConfigureAwait(false);
                    if (re != null)
                    {
                        AddNotNullRange(result, re);
                    }
                }
            }
            else
            {
                //  If barcode sample specified than try to generate it.
                if (_itemData.BarcodeData != null)
                {
                    // Writes back into the shared ItemData: a missing barcode format is filled
                    // from the placeholder's, so after validation the data holds that format.
                    _itemData.BarcodeData.BarcodeFormat =
                        _itemData.BarcodeData.BarcodeFormat ?? placeholder.BarcodeFormat.Value;
                    // Example: data with format EAN_128 and subtype Undefined leaves this method
                    // with subtype FNC1_In_First_Position, again changing the ItemData before
                    // generation.
                    if (_itemData.BarcodeData.BarcodeFormat == WritableBarcodeFormat.EAN_128 &&
                        _itemData.BarcodeData.BarcodeSubType == BarcodeSubType.Undefined)
                    {
                        _itemData.BarcodeData.BarcodeSubType = BarcodeSubType.FNC1_In_First_Position;
                    }

                    try
                    {
                        // Generation is attempted only to see whether it throws; the returned
                        // storage id is discarded. The size argument is the smaller side of the
                        // source rectangle truncated to int, so a 120.7 by 80.2 rectangle gives
                        // 80.
                        _barcodeService.GetBarcodeStorageId(_itemData.BarcodeData, 300f,
                            (int)Math.Min(placeholder.SourceRectangle.Width, placeholder.SourceRectangle.Height),
                            "Sample", null);
                    }
                    catch (Exception ex)
                    {
                        // Any exception from generation, whatever its type, becomes one result
                        // that names the placeholder and carries the exception message, so a bad
                        // barcode never escapes this method.
                        result.Add(new BarcodeDataValidationResult(placeholder, true,
                            "Error in '" + placeholder.Name + "' item: " + ex.Message));
                    }
                }
            }

            // Zero scale factors are rejected by exact comparison: only a value equal to 0.0 is
            // flagged, so a tiny nonzero scale such as 0.0001 passes. Each axis is reported
            // separately, giving up to two results.
            if (_itemData.ContentTransform != null)
            {
                if (_itemData.ContentTransform.ScaleX == 0.0)
                {
                    result.Add(new ItemDataNullArgumentValidationResult(placeholder, "scaleX", true,
                        "Incorrect argument value: scaleX can not be 0"));
                }

                if (_itemData.ContentTransform.ScaleY == 0.0)
                {
                    result.Add(new ItemDataNullArgumentValidationResult(placeholder, "scaleY", true,
                        "Incorrect argument value: scaleY can not be 0"));
                }
            }

            return result;
        }

        /// <summary>
        /// Resolves the image reference by prefix and returns null when it is found, or a
        /// one-element list with an image-not-found result otherwise. "public:" and "user:" paths
        /// that are not found fall through to the remote check, which they cannot match because
        /// they do not start with "http", so they end as not found.
        /// </summary>
        private async Task<List<ValidationResult>> ValidateImage(Item item)
        {
            // No image reference means there is nothing to check.
            if (_itemData.Image == null)
            {
                return null;
            }

            var path = _itemData.Image;
            if (path.StartsWith("public:"))
            {
                if (await _publicImagesProvider.IsExists(path).ConfigureAwait(false))
                {
                    return null;
                }
            }
            else if (path.StartsWith("user:"))
            {
                // A user image needs the session's user id, so this throws instead of returning a
                // result when no session context was given.
                if (_sessionContext == null)
                {
                    throw new InvalidOperationException(
                        "ISessionContext is null, in order to user user images session context must be provided.");
                }

                var userId = _sessionContext.GetUserId();
                if (await _userImagesProvider.IsExists(path, userId).ConfigureAwait(false))
                {
                    return null;
                }
            }

            // Paths that match no branch, such as a plain file name, keep this false and are
            // reported as not found.
            var isImageExists = false;
            // The prefix test also accepts "https". The Uri is built outside the try below, so a
            // malformed URL throws UriFormatException to the caller.
            if (path.StartsWith("http") && _remoteImageLoader != null)
            {
                var imageCacheStorageId = _remoteImageLoader.GetImageUrlCacheName(new Uri(path));
                // A cache name alone counts as found; reading the parameters below then checks
                // that the cached file can be read.
                if (imageCacheStorageId != null)
                {
                    isImageExists = true;
                    try
                    {
                        // The returned parameters are ignored; the call only serves to see whether
                        // reading the cached image throws.
                        _fileCacheImageParamsReader.GetSourceImageParams(imageCacheStorageId, 0);
                    }
                    catch (Storage.FileStorage.FileStorageException)
                    {
                        // A storage failure means the cache entry cannot be read, so the image
                        // counts as not found and a result is returned instead of an exception.
                        isImageExists = false;
                    }
                    catch (Exception ex)
                    {
                        // Any other failure is logged with the storage id, item id and URL, then
                        // rethrown unchanged, so it fails the validation call.
                        _logger.ErrorExt(ex,
                            "Validate remote image error! StorageId: '" + imageCacheStorageId + "', itemId: '" + item.Id + "', Url: '" + path + "'.",
                            null, nameof(ValidateImage));
                        throw;
                    }
                }
            }

            if (isImageExists)
            {
                return null;
            }

            // The result names the item and the unresolved path.
            return new List<ValidationResult>
            {
                new ItemDataImageNotFoundValidationResult(item, path, true)
            };
        }

        private List<ValidationResult> ValidateOpacity(PlaceholderItem placeholder)
        {
            return null;
        }

        /// <summary>
        /// Serves item types with no more specific overload; placeholders take the PlaceholderItem
        /// overload above.
        /// </summary>
        private List<ValidationResult> ValidateOpacity(Item item)
        {
            return null;
        }

        private List<ValidationResult> ValidateBorderWidth(ShapeItem shape)
        {
            return null;
        }

        private List<ValidationResult> ValidateColorGroups(ClipartItem clipartItem)
        {
            return null;
        }

        private List<ValidationResult> ValidateBorderColor(ShapeItem shape)
        {
            return null;
        }

        private List<ValidationResult> ValidateSize(PlaceholderItem placeholder)
        {
            return null;
        }

        private List<ValidationResult> ValidateSize(ShapeItem shape)
        {
            return null;
        }

        private List<ValidationResult> ValidateFrameSize(ShapeItem shape, float sx, float sy)
        {
            return null;
        }

        private List<ValidationResult> ValidateLocation(PlaceholderItem placeholder)
        {
            return null;
        }

        private List<ValidationResult> ValidateFrameLocation(ContentItem frame, float dx, float dy)
        {
            return null;
        }

        private List<ValidationResult> ValidateLocation(ShapeItem shape)
        {
            return null;
        }

        private List<ValidationResult> ValidateTextAlign(BaseTextItem textItem)
        {
            return null;
        }

        private List<ValidationResult> ValidateTextVerticalAlign(BoundedTextItem boundedText)
        {
            return null;
        }

        /// <summary>
        /// Only FormattedText is examined: null passes, and any non-null value that
        /// TextUtils.IsValidXml rejects yields a single result. Every text item kind gets the same
        /// check because all of them are passed as BaseTextItem.
        /// </summary>
        private List<ValidationResult> ValidateText(BaseTextItem textItem)
        {
            if (_itemData.FormattedText != null && !Model.Utils.TextUtils.IsValidXml(_itemData.FormattedText))
            {
                return new List<ValidationResult>
                {
                    new ItemDataValidationResult(textItem, true, "ItemData.FormattedText contains invalid xml")
                };
            }

            return null;
        }

        private List<ValidationResult> ValidateLeading(BaseTextItem textItem)
        {
            return null;
        }

        private List<ValidationResult> ValidateTracking(BaseTextItem textItem)
        {
            return null;
        }

        private List<ValidationResult> ValidateSourcePoint0(LineItem line)
        {
            return null;
        }

        private List<ValidationResult> ValidateSourcePoint1(LineItem line)
        {
            return null;
        }

        /// <summary>
        /// Treats a null range as no findings, which lets each check return null instead of an
        /// empty list; null entries inside a range are still copied and left for the caller's
        /// RemoveAll.
        /// </summary>
        private void AddNotNullRange<T>(List<T> list, List<T> range)
        {
            if (range == null)
            {
                return;
            }

            list.AddRange(range);
        }
    }
}

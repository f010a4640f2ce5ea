/*
 * Converts user-supplied item data, keyed by item name, into values for rendering. Image id
 * strings become ImageMetaData from UserImagesProvider, and JSON objects become validated
 * BarcodeData. Top-level keys are checked against the product's first surface. A nested "surfaces"
 * object maps surface names to their own dictionaries, and each is processed against that surface
 * and returned under the same key. Problems found on a surface are gathered and thrown together as
 * ItemsDataValidationException. ValidateUserInfoAsync runs the whole update and returns those
 * results instead, or an empty array.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.Services.RemoteImageLoader;
using Dalrivex.DesignAtoms.Validators;
using Dalrivex.DesignAtoms.VDP;
using NLog;
using Newtonsoft.Json.Linq;
using Dalrivex.DesignEditor.Code.Controllers;

namespace Dalrivex.DesignEditor.Code.Services
{
    public class UserInfoService
    {
        public const string SurfacesUserInfoKey = "surfaces";

        private readonly NLog.Logger _logger = LogManager.GetLogger("UserInfoServiceLog");
        private readonly IBarcodeService _barcodeService;
        private readonly StateSerializer _stateSerializer;
        private readonly UserImagesProvider _userImagesProvider;

        public UserInfoService(IBarcodeService barcodeService, StateSerializer stateSerializer, IFileCache fileCache, IRemoteImageLoader remoteImageLoader, IUserImagesProvider userImagesProvider)
        {
            _barcodeService = barcodeService;
            _stateSerializer = stateSerializer;
            // The injected IUserImagesProvider is wrapped, together with the file cache and remote
            // loader, in a provider that answers existence and metadata queries.
            _userImagesProvider = new UserImagesProvider(fileCache, remoteImageLoader, userImagesProvider);
        }

        public Task<Dictionary<string, object>> UpdateUserInfoAsync(UpdateUserInfoData data)
        {
            return UpdateUserInfoCore(data);
        }

        private async Task<Dictionary<string, object>> UpdateUserInfoCore(UpdateUserInfoData data)
        {
            this._logger.Trace("UserInfoService.UpdateUserInfoCore(data) start");
            // The state is deserialized only to reach its Product, which supplies the surfaces the
            // item names are matched against.
            var state = this._stateSerializer.Deserialize<State>(data.SerializedState);
            this._logger.Trace("UserInfoService.UpdateUserInfoCore(data) deserialized state from data");
            this._logger.Trace("UserInfoService.UpdateUserInfoCore(data) await UpdateUserInfoCore");
            return await UpdateUserInfoCore(data.UserInfo, data.UserId, state.Product).ConfigureAwait(false);
        }

        public Task<Dictionary<string, object>> UpdateUserInfoAsync(Dictionary<string, object> userInfo, string userId, float? dpi = null, SizeF? printAreaSize = null)
        {
            // Passing no surface skips the item-name checks, so every string with a known prefix
            // is treated as an image id.
            return UpdateUserInfoCore(userInfo, userId, surface: null, sync: false);
        }

        public Task<Dictionary<string, object>> UpdateUserInfoAsync(Dictionary<string, object> userInfo, string userId, Product product, RenderingConfig renderingConfig)
        {
            return UpdateUserInfoCore(userInfo, userId, product);
        }

        private async Task<Dictionary<string, object>> UpdateUserInfoCore(Dictionary<string, object> userInfo, string userId, Product product)
        {
            this._logger.Trace("UserInfoService.UpdateUserInfoCore start");
            if (userInfo == null)
            {
                return null;
            }

            var dictionary = new Dictionary<string, object>();
            // The nested value must be a JObject; any other type turns into null, its entries are
            // dropped, and the key is still removed.
            if (userInfo.ContainsKey(SurfacesUserInfoKey))
            {
                var dictionary2 = (userInfo[SurfacesUserInfoKey] as JObject)?.ToObject<Dictionary<string, object>>();
                if (dictionary2 != null)
                {
                    foreach (var item in dictionary2)
                    {
                        var value = (item.Value as JObject)?.ToObject<Dictionary<string, object>>();
                        // Entries whose name matches no surface, or whose value is not a JObject,
                        // are skipped without error.
                        var surface = product.GetSurface(item.Key);
                        if (value != null && surface != null)
                        {
                            // Surfaces are processed one after another, so a validation exception
                            // on one surface stops the rest and the top-level pass.
                            dictionary[item.Key] = await UpdateSurfaceUserInfoAsync(value, userId, surface).ConfigureAwait(false);
                        }
                    }
                }

                // The key is removed from the caller's dictionary before the top-level pass so
                // that "surfaces" is not treated as an item name.
                userInfo.Remove(SurfacesUserInfoKey);
            }

            this._logger.Trace("UserInfoService.UpdateUserInfoCore await UpdateSurfaceUserInfoAsync ...");
            // First throws when the product has no surfaces.
            var result = await UpdateSurfaceUserInfoAsync(userInfo, userId, product.Surfaces.First()).ConfigureAwait(false);
            this._logger.Trace("UserInfoService.UpdateUserInfoCore await UpdateSurfaceUserInfoAsync done");

            if (dictionary.Count > 0)
            {
                result[SurfacesUserInfoKey] = dictionary;
            }

            this._logger.Trace("UserInfoService.UpdateUserInfoCore end");
            return result;
        }

        private Task<Dictionary<string, object>> UpdateSurfaceUserInfoAsync(Dictionary<string, object> userInfo, string userId, Surface surface)
        {
            return UpdateUserInfoCore(userInfo, userId, surface, sync: false);
        }

        public Task<ValidationResult[]> ValidateUserInfoAsync(UpdateUserInfoData data)
        {
            return ValidateUserInfoCoreAsync(data);
        }

        private async Task<ValidationResult[]> ValidateUserInfoCoreAsync(UpdateUserInfoData data)
        {
            try
            {
                // The update runs only for its validation. Any exception other than
                // ItemsDataValidationException propagates, and only the results from the first
                // failing surface come back.
                await UpdateUserInfoAsync(data).ConfigureAwait(false);
            }
            catch (ItemsDataValidationException ex)
            {
                return ex.ValidationResults;
            }

            return new ValidationResult[0];
        }

        private async Task<Dictionary<string, object>> UpdateUserInfoCore(Dictionary<string, object> userInfo, string userId, Surface surface = null, bool sync = false)
        {
            if (userInfo == null)
            {
                return null;
            }

            // Values that are neither strings nor JObjects, such as numbers, arrays or null, are
            // never added, so they drop out of the result.
            var resultUserInfo = new Dictionary<string, object>(userInfo.Count);
            var validationResults = new List<ValidationResult>();
            foreach (var item in userInfo)
            {
                var itemName = item.Key;
                // Item names are matched case-insensitively across all items of the surface; with
                // no surface the array is null.
                var itemsWithName = surface?.GetAllItems().Where(i => i.Name.Equals(itemName, StringComparison.InvariantCultureIgnoreCase)).ToArray();
                // A key shared by a text item and an image or placeholder item is rejected,
                // because one value cannot serve both.
                if (itemsWithName != null && itemsWithName.Any(i => i is BaseTextItem) && itemsWithName.Any(i => i is ContentItem || i is PlaceholderItem))
                {
                    validationResults.Add(new ValidationResult(error: true, string.Format("Mixed item type for user data key \"{0}\"", itemName)));
                    continue;
                }

                var itemValueImageId = item.Value as string;
                var itemValueObject = item.Value as JObject;
                if (itemValueImageId != null)
                {
                    // A name that matches no item, or matches only non-text items, counts as
                    // non-text.
                    var nonTextItem = itemsWithName == null || itemsWithName.All(i => !(i is BaseTextItem));
                    // Only strings starting with "public:", "user:" or "http" are looked up as
                    // images. For example, "Hello" for a text item is copied as-is, while
                    // "user:a.jpg" for an image item is checked.
                    var isValidUserData = itemValueImageId.StartsWith("public:") || itemValueImageId.StartsWith("user:") || itemValueImageId.StartsWith("http");
                    if (isValidUserData && nonTextItem)
                    {
                        var imageId = itemValueImageId;
                        // The existence result replaces the prefix check. When the image is
                        // missing, the error is recorded and the raw string still falls through to
                        // the copy below.
                        isValidUserData = await _userImagesProvider.IsExists(imageId, userId).ConfigureAwait(false);
                        if (!isValidUserData)
                        {
                            validationResults.Add(new ItemDataImageNotFoundValidationResult(itemName, imageId, error: true));
                        }
                    }

                    if (!isValidUserData || !nonTextItem)
                    {
                        resultUserInfo.Add(itemName, itemValueImageId);
                        continue;
                    }

                    try
                    {
                        ImageMetaData value = await this._userImagesProvider.GetMetadata(itemValueImageId, userId).ConfigureAwait(false);
                        resultUserInfo.Add(itemName, value);
                    }
                    catch (Exception)
                    {
                        // Any failure to read metadata is reported as image-not-found for this
                        // item.
                        validationResults.Add(new ItemDataImageNotFoundValidationResult(itemName, itemValueImageId, error: true));
                    }
                }
                else if (itemValueObject != null)
                {
                    BarcodeData barcodeData = null;
                    barcodeData = itemValueObject.ToObject<BarcodeData>();
                    // An invalid barcode records the service's error message under the item name
                    // and leaves the item out of the result.
                    ValidationResult validationResult = _barcodeService.ValidateBarcodeContentData(barcodeData);
                    if (validationResult.Error)
                    {
                        validationResults.Add(new BarcodeDataValidationResult(itemName, error: true, validationResult.ErrorMessage));
                        continue;
                    }

                    if (barcodeData == null)
                    {
                        continue;
                    }

                    if (barcodeData.BarcodeFormat == WritableBarcodeFormat.DATA_MATRIX && barcodeData.BarcodeSubType == BarcodeSubType.Undefined)
                    {
                        // A Data Matrix barcode with no subtype defaults to ECC 200.
                        barcodeData.BarcodeSubType = BarcodeSubType.DataMatrixEcc200;
                    }

                    resultUserInfo.Add(itemName, barcodeData);
                }
            }

            if (validationResults.Count > 0)
            {
                // Throwing only after the loop reports every bad key on this surface at once, not
                // just the first.
                throw new ItemsDataValidationException(validationResults.ToArray());
            }

            return resultUserInfo;
        }
    }
}

/*
 * Serializes a PlaceholderItem to JSON and back, tagging the placeholder, its content item and
 * each item of its top and bottom frame lists with a "$type" short type name. WriteJson builds a
 * JObject with the default serialization, then overwrites the content and frame properties with
 * typed objects. ReadJson does the reverse: it lifts those properties out, resolves each "$type"
 * through GetModelItemType, deserializes the rest as a plain PlaceholderItem and then assigns the
 * content and frames. Both methods take this converter out of serializer.Converters for the nested
 * calls and put it back in a finally block.
 */
using Dalrivex.DesignAtoms.Model.Items;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class PlaceholderItemConverter : JsonConverter
    {
        private const string _typePropertyName = "$type";
        private const string _contentPropertyName = "content";
        private const string _topFramesPropertyName = "topFrames";
        private const string _bottomFramesPropertyName = "bottomFrames";

        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Removing this converter keeps JObject.FromObject below from calling WriteJson again
            // for the same placeholder; the finally block restores it even when serialization
            // throws.
            serializer.Converters.Remove(this);
            try
            {
                var placeholder = (PlaceholderItem)value;
                var placeholderJObject = JObject.FromObject(placeholder, serializer);
                // The short type name sits beside the default properties, so the JSON records the
                // concrete item type.
                placeholderJObject[_typePropertyName] = placeholder.Type;

                // When IsEmptyContent is true the "content" property keeps whatever the default
                // serialization produced.
                if (!placeholder.IsEmptyContent)
                {
                    var content = placeholder.Content;

                    var contentJObject = JObject.FromObject(content, serializer);
                    // ReadJson resolves this name with GetModelItemType to pick the concrete
                    // content type.
                    contentJObject[_typePropertyName] = content.Type;

                    placeholderJObject[_contentPropertyName] = contentJObject;
                }

                // A null frame list leaves the default output in place; a non-null one, even an
                // empty one, becomes a JArray of typed objects, so two frames give a two-element
                // array.
                if (placeholder.TopFrames != null)
                {
                    placeholderJObject[_topFramesPropertyName] = new JArray();
                    placeholder.TopFrames?.ForEach(contentItem =>
                    {
                        var contentJObject = JObject.FromObject(contentItem, serializer);
                        contentJObject[_typePropertyName] = contentItem.Type;
                        (placeholderJObject[_topFramesPropertyName] as JArray)?.Add(contentJObject);
                    });
                }

                if (placeholder.BottomFrames != null)
                {
                    placeholderJObject[_bottomFramesPropertyName] = new JArray();
                    placeholder.BottomFrames?.ForEach(contentItem =>
                    {
                        var contentJObject = JObject.FromObject(contentItem, serializer);
                        contentJObject[_typePropertyName] = contentItem.Type;
                        (placeholderJObject[_bottomFramesPropertyName] as JArray)?.Add(contentJObject);
                    });
                }

                placeholderJObject.WriteTo(writer);
            }
            finally
            {
                serializer.Converters.Add(this);
            }
        }

        /// <summary>
        /// Resolves a short name in the namespace and assembly of Item: for "ImageItem" it asks
        /// Type.GetType for "&lt;Item namespace&gt;.ImageItem, &lt;Item assembly full name&gt;",
        /// which returns null when no such type exists.
        /// </summary>
        internal static Type GetModelItemType(string shortItemType)
        {
            var itemType = typeof(Item);
            return Type.GetType(itemType.Namespace + "." + shortItemType + ", " + itemType.Assembly.FullName);
        }


        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            // Loads the whole placeholder object so its typed properties can be detached before
            // the plain deserialization.
            var placeholderJObject = JObject.Load(reader);
            if (placeholderJObject == null) return null;

            serializer.Converters.Remove(this);

            try
            {
                ContentItem mergedPhotoContent = null;
                if (placeholderJObject[_contentPropertyName] is JObject contentJObject)
                {
                    // Nulling the property keeps ToObject<PlaceholderItem> from reading the
                    // content itself; the typed result is assigned after it.
                    placeholderJObject[_contentPropertyName] = null;

                    if (!contentJObject.TryGetValue(_typePropertyName, out var typeStrJToken))
                    {
                        _logger.Error("$type not found");
                    }

                    var contentItemType = GetModelItemType(typeStrJToken.Value<string>());
                    // If the resolved type is not a ContentItem, the as cast yields null and the
                    // content stays null.
                    mergedPhotoContent = contentJObject.ToObject(contentItemType, serializer) as ContentItem;
                }

                // The lists start empty, so after reading, TopFrames and BottomFrames are never
                // null, even when the frame property was missing or null.
                var mergedPhotoTopFrames = new List<ContentItem>();
                if (placeholderJObject[_topFramesPropertyName] is JArray mergedPhotoJTopFrames)
                {
                    placeholderJObject[_topFramesPropertyName] = null;

                    foreach (var frameToken in mergedPhotoJTopFrames)
                    {
                        // Tokens that are not JSON objects, such as nulls in the array, are
                        // skipped, so the list can be shorter than the array.
                        if (frameToken is JObject frameJObject)
                        {
                            if (!frameJObject.TryGetValue(_typePropertyName, out var typeStrJToken))
                            {
                                _logger.Error("$type not found");
                            }

                            var frameItemType = GetModelItemType(typeStrJToken.Value<string>());
                            var frameItem = frameToken.ToObject(frameItemType, serializer);
                            // A frame whose resolved type is not a ContentItem is added as a null
                            // entry.
                            mergedPhotoTopFrames.Add(frameItem as ContentItem);
                        }
                    }
                }

                var mergedPhotoBottomFrames = new List<ContentItem>();
                if (placeholderJObject[_bottomFramesPropertyName] is JArray mergedPhotoJBottomFrames)
                {
                    placeholderJObject[_bottomFramesPropertyName] = null;

                    foreach (var frameToken in mergedPhotoJBottomFrames)
                    {
                        if (frameToken is JObject frameJObject)
                        {
                            if (!frameJObject.TryGetValue(_typePropertyName, out var typeStrJToken))
                            {
                                _logger.Error("$type not found");
                            }

                            var frameItemType = GetModelItemType(typeStrJToken.Value<string>());
                            var mergedPhotoFrame = frameToken.ToObject(frameItemType, serializer);
                            mergedPhotoBottomFrames.Add(mergedPhotoFrame as ContentItem);
                        }
                    }
                }

                // Deserializes the remaining properties while this converter is removed, so the
                // call does not come back into ReadJson.
                var mergedPhoto = placeholderJObject.ToObject<PlaceholderItem>(serializer);

                // These assignments override anything the plain deserialization set for the three
                // properties.
                mergedPhoto.TopFrames = mergedPhotoTopFrames;
                mergedPhoto.BottomFrames = mergedPhotoBottomFrames;
                mergedPhoto.Content = mergedPhotoContent;

                return mergedPhoto;
            }
            finally
            {
                serializer.Converters.Add(this);
            }
        }

        /// <summary>
        /// Matches PlaceholderItem exactly, so derived types are not handled by this converter.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(PlaceholderItem);
        }
    }
}

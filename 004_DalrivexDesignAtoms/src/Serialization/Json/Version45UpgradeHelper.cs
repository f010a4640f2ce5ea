/*
 * Provides static helpers used while upgrading item JSON to version 5. UpgradeRectangle rewrites a
 * rectangle under lower-case keys. UpgradeRotation builds a text item from its JSON, measures it
 * through its item handler and returns how far its position must shift to account for rotation.
 * SetPrintAreaTransform stages a translation in two temporary "$transform" properties, which
 * ApplyPrintAreaTransform later adds into the item's transform and removes. For an offset to take
 * effect, SetPrintAreaTransform must run on the JSON before ApplyPrintAreaTransform.
 */
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.GraphicsMill;
using Autofac;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RectangleF = System.Drawing.RectangleF;

namespace Dalrivex.DesignAtoms.Serialization.Json
{
    public class Version45UpgradeHelper
    {
        private const string _translateXProperty = "$transform.translateX";
        private const string _translateYProperty = "$transform.translateY";

        public static void UpgradeSourceRectangle(JObject itemJObject)
        {
            UpgradeRectangle(itemJObject, "sourceRectangle");
        }

        public static void UpgradeRectangle(JObject itemJObject, string propertyName)
        {
            // Capitalized keys win over lower-case ones and all other keys are dropped, so
            // {"Left":10,"top":5,"Width":3,"height":4} becomes
            // {"left":10,"top":5,"width":3,"height":4}.
            var sourceRectangle = itemJObject[propertyName];
            var newRectangle = new JObject
            {
                ["left"] = sourceRectangle["Left"] ?? sourceRectangle["left"],
                ["top"] = sourceRectangle["Top"] ?? sourceRectangle["top"],
                ["width"] = sourceRectangle["Width"] ?? sourceRectangle["width"],
                ["height"] = sourceRectangle["Height"] ?? sourceRectangle["height"]
            };

            itemJObject[propertyName] = newRectangle;
        }

        public static PointF UpgradeRotation<T>(JObject itemJObject, JsonSerializer serializer,
            ILifetimeScope scope, string skipAlgorithmName) where T : BaseTextItem
        {
            // A missing or non-object transform counts as angle 0. An angle equal to 0 within the
            // tolerance of EqualsOfFloatNumbers returns null, meaning no shift.
            var actualAngle = itemJObject["transform"] is JObject transformJObject
                ? transformJObject.ToObject<Transform>().Angle
                : 0;
            if (Model.Math.Utils.EqualsOfFloatNumbers(actualAngle, 0))
                return null;

            T item;
            try
            {
                // The flag exists only while T is deserialized with the caller's serializer. It is
                // removed in finally, so the JSON is left without it even when deserialization
                // throws.
                itemJObject[skipAlgorithmName] = true;
                item = itemJObject.ToObject<T>(serializer);
            }
            finally
            {
                itemJObject.Remove(skipAlgorithmName);
            }

            var itemHandlerFactory = (scope.Resolve<IItemHandlerFactory>()) as ItemHandlerFactory;

            switch (item)
            {
                case CurvedTextItem curvedItem:
                    var angle = curvedItem.Transform.Angle;
                    // The path is first turned back by the angle around its first point, so the
                    // handler measures unrotated bounds. Those bounds are then rotated forward
                    // around the same point, and the difference between the axis-aligned centres
                    // is returned.
                    curvedItem.TextPath.RotateAt(-angle, curvedItem.TextPath.GetFirstPoint());
                    var bounds = (itemHandlerFactory.CreateItemHandler(curvedItem, true) as BaseTextItemHandler)
                        .Bounds;
                    var rotatedBounds = new RotatedRectangleF(bounds, 0f);
                    var firstPoint = curvedItem.TextPath.GetFirstPoint();
                    rotatedBounds.RotateAt(angle, firstPoint);

                    var nextCenter = new RotatedRectangleF(rotatedBounds.Bounds, 0).Center;
                    var currentCenter = new RotatedRectangleF(bounds, 0).Center;
                    return new PointF(
                        nextCenter.X - currentCenter.X,
                        nextCenter.Y - currentCenter.Y);
                case BoundedTextItem boundedTextItem:
                    // The stored textRectangle is rotated about the centre of the freshly measured
                    // text, and the return value is how far that rotation moves the rectangle's
                    // centre.
                    var sourceRectangle = itemJObject["textRectangle"].ToObject<RectangleF>(serializer);

                    var handler = itemHandlerFactory.CreateItemHandler(boundedTextItem, true) as BaseTextItemHandler;
                    var currentBounds = new RotatedRectangleF(sourceRectangle, 0);
                    var rotatedBoundedBounds = new RotatedRectangleF(sourceRectangle, 0);
                    var nextContentBounds = new RotatedRectangleF(handler.MeasureText(), 0f);

                    rotatedBoundedBounds.RotateAt(boundedTextItem.Transform.Angle, nextContentBounds.Center);
                    return new PointF(
                        rotatedBoundedBounds.CenterX - currentBounds.CenterX,
                        rotatedBoundedBounds.CenterY - currentBounds.CenterY);
                default:
                    // actualAngle, or 0 when absent, is subtracted from the transform angle, so
                    // only the rotation beyond it is applied when the baseline is first moved.
                    var alignment = itemJObject["actualAngle"] != null
                        ? itemJObject["actualAngle"].Value<float>()
                        : 0;

                    var baselineLocation = itemJObject["baselineLocation"].ToObject<PointF>();
                    var angle2 = item.Transform.Angle;
                    var transform = item.Transform.Clone();
                    transform.Update(angle: transform.Angle - alignment);
                    var plainTextItemHandler = itemHandlerFactory.CreateItemHandler(item, true) as PlainTextItemHandler;
                    var firstCenter = new RotatedRectangleF(plainTextItemHandler.MeasureText(), 0f).Center;

                    // calculate new baseline
                    var nextBaselineLocation = baselineLocation.Clone();
                    // Moves the baseline through the reduced transform about the measured centre;
                    // secondCenter keeps this result as the base of the returned value.
                    nextBaselineLocation.Transform(transform, firstCenter);
                    var secondCenter = nextBaselineLocation.Clone();

                    // calculate unrotated center offset
                    plainTextItemHandler.BaselineLocation = nextBaselineLocation.ToPointF();
                    // With both transforms cleared, the handler measures the text unrotated at the
                    // new baseline. Rotating that baseline by the full angle about the new centre
                    // gives the point compared against secondCenter.
                    transform.Clear();
                    plainTextItemHandler.Transform.Clear();
                    firstCenter = new RotatedRectangleF(plainTextItemHandler.MeasureText(), 0f).Center;
                    nextBaselineLocation = new PointF(plainTextItemHandler.BaselineLocation);
                    nextBaselineLocation.RotateAt(angle2, firstCenter);

                    // save transform without angle
                    itemJObject["transform"] = JObject.FromObject(new Transform(1, 1, 0, 0, angle2));

                    // move delta
                    secondCenter.Translate(
                        secondCenter.X - nextBaselineLocation.X,
                        secondCenter.Y - nextBaselineLocation.Y);
                    // secondCenter is translated by its own offset from the rotated baseline; for
                    // example, (10, 0) against a baseline of (8, 0) is translated by (2, 0).
                    return secondCenter;
            }
        }

        public static void SetPrintAreaTransform(JObject itemJObject, float translateX, float translateY)
        {
            // A shift that is 0 on both axes within tolerance writes nothing, so
            // ApplyPrintAreaTransform then returns early. Otherwise both keys are written
            // together, even when only one axis is nonzero.
            if (Model.Math.Utils.EqualsOfFloatNumbers(translateX, 0) && Model.Math.Utils.EqualsOfFloatNumbers(translateY, 0))
                return;

            itemJObject[_translateXProperty] = translateX;
            itemJObject[_translateYProperty] = translateY;
        }

        public static void ApplyPrintAreaTransform(JObject itemJObject, string @from)
        {
            // $type must equal the given name exactly, such as "ImageItem"; any other item type
            // keeps its staged values untouched.
            if (itemJObject["$type"].Value<string>() != @from)
                return;
            if (itemJObject[_translateXProperty] == null && itemJObject[_translateYProperty] == null)
                return;

            var transform = itemJObject["transform"] != null
                ? itemJObject["transform"].ToObject<Transform>()
                : new Transform();
            // Offsets add to any existing translation: a transform with translateX 5 and a staged
            // 10 ends at 15, and a default Transform is used when none exists. The staged keys are
            // then removed, so a second call returns early.
            transform.TranslateX += itemJObject[_translateXProperty].Value<float>();
            transform.TranslateY += itemJObject[_translateYProperty].Value<float>();
            itemJObject["transform"] = JObject.FromObject(transform);
            itemJObject.Remove(_translateXProperty);
            itemJObject.Remove(_translateYProperty);
        }
    }
}

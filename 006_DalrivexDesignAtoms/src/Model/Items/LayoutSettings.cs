/*
 * Defines the layout settings hierarchy. An abstract base requires a clone and a typed equality
 * check, a default variant holds no state, and an auto layout variant holds margin, alignment,
 * orientation and anchor point. The base Equals rejects null and objects of another runtime type
 * before handing off to the subclass's typed comparison.
 */
namespace Dalrivex.DesignAtoms.Model.Items
{
    public abstract class LayoutSettings
    {
        public abstract LayoutSettings Clone();

        #region Equals

        protected abstract bool Equals(LayoutSettings obj);

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type match means an AutoLayoutSettings never equals a
            // DefaultLayoutSettings.
            if (obj.GetType() != GetType()) return false;
            return Equals((LayoutSettings)obj);
        }

        #endregion Equals
    }

    public class DefaultLayoutSettings : LayoutSettings
    {
        public override LayoutSettings Clone()
        {
            return new DefaultLayoutSettings();
        }

        #region Equals

        /// <summary>
        /// With no fields to compare, any two DefaultLayoutSettings are equal.
        /// </summary>
        protected override bool Equals(LayoutSettings obj)
        {
            if (!(obj is DefaultLayoutSettings)) return false;

            return true;
        }

        #endregion Equals
    }

    public class AutoLayoutSettings : LayoutSettings
    {
        public int Margin;
        public AutoLayoutAlignItems AlignItems;
        public AutoLayoutOrientation Orientation;
        public AutoLayoutAnchorPoint AnchorPoint;

        public enum AutoLayoutOrientation
        {
            Vertical,
            Horizontal
        }

        public enum AutoLayoutAlignItems
        {
            None,
            Center,
            Start,
            End
        }

        public enum AutoLayoutAnchorPoint
        { 
            Start,
            Center,
            End
        }

        /// <summary>
        /// All four fields are value types, so copying them makes the clone independent of the
        /// original.
        /// </summary>
        public override LayoutSettings Clone()
        {
            return new AutoLayoutSettings
            {
                Margin = Margin,
                AlignItems = AlignItems,
                Orientation = Orientation,
                AnchorPoint = AnchorPoint
            };
        }

        #region Equals

        protected override bool Equals(LayoutSettings obj)
        {
            if (!(obj is AutoLayoutSettings)) return false;

            var autoLayoutSettings = (AutoLayoutSettings) obj;
            // All four fields must match, and Margin is compared as an int, so margins of 4 and 5
            // make the settings unequal.
            return AnchorPoint == autoLayoutSettings.AnchorPoint
                && Orientation == autoLayoutSettings.Orientation
                && AlignItems == autoLayoutSettings.AlignItems
                && Margin == autoLayoutSettings.Margin;
        }
        #endregion Equals
    }
}

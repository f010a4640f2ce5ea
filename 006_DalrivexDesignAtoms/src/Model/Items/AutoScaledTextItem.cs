/*
 * Models a text item laid out inside a fixed rectangle whose horizontal and vertical scale cannot
 * be set. It can be built from JSON through the parameter constructor, or converted from a
 * PlainTextItem. The conversion copies that item's identity, permissions, shape styling and text
 * styling, and takes the rectangle from the caller. Equality adds the rectangle, compared within a
 * tolerance, and the vertical flag to the base comparison. DeepClone copies both onto a clone that
 * the base class has already filled.
 */
using System.Drawing;
using Newtonsoft.Json;

namespace Dalrivex.DesignAtoms.Model.Items
{
    public class AutoScaledTextItem : BaseTextItem
    {
        [JsonConstructor]
        public AutoScaledTextItem(string text = "", RectangleF rectangle = new RectangleF(), string fontPostScriptName = null, float fontSize = 10)
            : base(text, fontPostScriptName, fontSize)
        {
            TextRectangle = rectangle;
        }

        /// <summary>
        /// Copies state field by field from the plain text item. Only the angle of its transform is
        /// carried over, so the position and size come from the given rectangle alone.
        /// </summary>
        public AutoScaledTextItem(PlainTextItem plainText, RectangleF rectangle) : base(plainText.Text)
        {
            Id = plainText.Id;
            Name = plainText.Name;
            Locked = plainText.Locked;

            FrontendPermissions = plainText.FrontendPermissions;
            ManipulationPermissions = plainText.ManipulationPermissions;
            VisualizationPermissions = plainText.VisualizationPermissions;
            ItemPermissions = plainText.ItemPermissions;

            TextWrappingMode = plainText.TextWrappingMode;

			TextRectangle = rectangle;
            Transform.Angle = plainText.Transform.Angle;

            BorderWidth = plainText.BorderWidth;
            BorderColor = plainText.BorderColor;
            FillColor = plainText.FillColor;
            ShapePermissions = plainText.ShapePermissions;
            
            Alignment = plainText.Alignment;
            // Copies the font settings into this item's existing Font object instead of replacing
            // the reference.
            Font.CopyFrom(plainText.Font);
            Underline = plainText.Underline;
            Tracking = plainText.Tracking;
            Leading = plainText.Leading;
            Values = plainText.Values;
            Color = plainText.Color;
            TextPermissions = plainText.TextPermissions;
            OriginalText = plainText.OriginalText;
            Placeholders = plainText.Placeholders;

            IsVertical = plainText.IsVertical;
        }

        public RectangleF TextRectangle { get; set; }
        public bool IsVertical { get; set; }

        public override void Accept(ItemVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override T Accept<T>(ItemVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

		/// <summary>
		/// The setter ignores every write, so the scale always reads whatever the base class
		/// reports, and code that tries to stretch this item has no effect.
		/// </summary>
		public override float VerticalScale
		{
			get
			{
				return base.VerticalScale;
			}
			set
			{
				// Do nothing
			}
		}

		/// <summary>
		/// Same as VerticalScale: writes are discarded and reads come from the base class.
		/// </summary>
		public override float HorizontalScale
		{
			get
			{
				return base.HorizontalScale;
			}
			set
			{
				// Do nothing
			}
		}

        #region Equals

        protected bool Equals(AutoScaledTextItem other)
        {
            var baseEquals = base.Equals(other);
            // Rectangles count as equal when each coordinate differs by no more than
            // Math.Utils.DefaultTolerance, so tiny float drift does not break equality.
            var textRectangleEquals = Math.Utils.EqualsOfRectangleF(TextRectangle, other.TextRectangle, Math.Utils.DefaultTolerance);
            var verticalEquals = IsVertical.Equals(other.IsVertical);

            return baseEquals && textRectangleEquals && verticalEquals;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((AutoScaledTextItem) obj);
        }

        #endregion

        /// <summary>
        /// A null clone first gets a fresh instance. The base call then fills the shared state
        /// before the rectangle and vertical flag of this type are copied.
        /// </summary>
        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            if (clone == null)
            {
                clone = new AutoScaledTextItem("") as TItem;
            }
            base.DeepClone(clone, keepIds);

            (clone as AutoScaledTextItem).TextRectangle = new RectangleF(this.TextRectangle.Location, this.TextRectangle.Size);
            (clone as AutoScaledTextItem).IsVertical = this.IsVertical;

            return clone;
        }
    }
}

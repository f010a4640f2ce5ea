/*
 * Adds a rendering type and a translation key to Container and gives surfaces a byte signature.
 * GetBytes writes the rendering type and then the UTF-8 name, and the spot-colour and texture
 * subclasses add a preview colour or texture name to it. Each DeepClone creates its own type when
 * no clone is given and then calls its base, so the most derived class creates the object and each
 * level fills in its own fields. MockupContainer adds visualization permissions and an optional
 * size, starts out locked and defines equality that includes the size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using Dalrivex.DesignAtoms.Model.Items;
using Dalrivex.DesignAtoms.Model.Color;

namespace Dalrivex.DesignAtoms.Model
{
    public class SurfaceContainer : Container
    {
        public RenderingType RenderingType;

        /// <summary>
        /// Returns the runtime class name, for example "SpotColorContainer" for that subclass.
        /// </summary>
        public string Type => GetType().Name;

        public String TranslationKey { get; set; }

        public SurfaceContainer(IEnumerable<BaseItem> items = null, bool locked = false) : base(items)
        {
            Locked = locked;
        }

        public void SetLocked(bool locked)
        {
            Locked = locked;
        }

        /// <summary>
        /// Writes four bytes of the rendering type's int value in machine byte order, followed by
        /// the UTF-8 bytes of Name. For example, the name "Main" gives 4 + 4 = 8 bytes.
        /// </summary>
        public virtual byte[] GetBytes()
        {
            return new List<byte>().Concat(BitConverter.GetBytes((int)RenderingType)).Concat((System.Text.Encoding.UTF8.GetBytes(Name))).ToArray();
        }

        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            if (clone == null)
            {
                clone = new SurfaceContainer() as TItem;
            }

            base.DeepClone(clone, keepIds);
            (clone as SurfaceContainer).TranslationKey = TranslationKey;
            (clone as SurfaceContainer).RenderingType = RenderingType;
            return clone;
        }
    }

    public class MockupContainer : Container
    {
        public MockupVisualizationPermissions VisualizationPermissions { get; set; }

        public SizeF? Size;

        public MockupContainer(IEnumerable<BaseItem> items = null) : base(items)
        {
            VisualizationPermissions = new MockupVisualizationPermissions();
            // Mockup containers start out locked, unlike the Container default.
            Locked = true;
        }

        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            if (clone == null)
            {
                clone = new MockupContainer() as TItem;
            }

            base.DeepClone(clone, keepIds);
            (clone as MockupContainer).VisualizationPermissions = VisualizationPermissions.Clone();
            (clone as MockupContainer).Size = Size.HasValue ? new SizeF(Size.Value) : (SizeF?) null;
            return clone;
        }

        protected bool Equals(MockupContainer other)
        {
            var resultEquals = base.Equals(other) &&
                   VisualizationPermissions.Equals(other.VisualizationPermissions);

            // The &= applies to the whole size test. That test passes when both sizes are null, or
            // when both are set and their widths and heights each pass EqualsOfFloatNumbers. It
            // fails when only one size is set.
            resultEquals &= ((this.Size.HasValue || other.Size.HasValue) &&
                             this.Size.HasValue && other.Size.HasValue &&
                             Math.Utils.EqualsOfFloatNumbers(this.Size.Value.Width, other.Size.Value.Width) &&
                             Math.Utils.EqualsOfFloatNumbers(this.Size.Value.Height, other.Size.Value.Height)) ||
                            (!this.Size.HasValue && !other.Size.HasValue);

            return resultEquals;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // Requires the exact runtime type, unlike Container's Equals.
            if (obj.GetType() != this.GetType())
                return false;

            return Equals((MockupContainer) obj);
        }
    }

    public class SpotColorContainer : SurfaceContainer
    {
        public RgbColor PreviewColor;

        /// <summary>
        /// The colour this container's content is output in; null keeps the content's own colours.
        /// </summary>
        public Dalrivex.DesignAtoms.Model.Color.Color OutputColor;

        public SpotColorContainer() : base()
        {
            // Spot-colour containers default to grayscale rendering.
            RenderingType = RenderingType.Grayscale;
        }

        public override byte[] GetBytes()
        {
            // Adds four bytes of PreviewColor as an int after the base signature, so the result is
            // 4 + name length + 4 bytes.
            return new List<byte>(base.GetBytes()).Concat(BitConverter.GetBytes(PreviewColor.ToInt32())).ToArray();
        }

        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            if (clone == null)
            {
                clone = new SpotColorContainer() as TItem;
            }

            base.DeepClone(clone, keepIds);
            (clone as SpotColorContainer).PreviewColor = new RgbColor(PreviewColor);
            (clone as SpotColorContainer).OutputColor = OutputColor;
            return clone;
        }
    }

    public class TextureContainer : SurfaceContainer
    {
        public Dalrivex.DesignAtoms.Model.Items.ImageItem.ImageSource PreviewTextureSource;

        public string PreviewTextureName;

        /// <summary>
        /// The colour this container's content is output in; null keeps the content's own colours.
        /// </summary>
        public Dalrivex.DesignAtoms.Model.Color.Color OutputColor;

        public TextureContainer() : base()
        {
            // Texture containers default to solid rendering.
            RenderingType = RenderingType.Solid;
        }

        public override TItem DeepClone<TItem>(TItem clone = null, bool keepIds = false)
        {
            if (clone == null)
            {
                clone = new TextureContainer() as TItem;
            }

            base.DeepClone(clone, keepIds);
            (clone as TextureContainer).PreviewTextureName = PreviewTextureName;
            (clone as TextureContainer).OutputColor = OutputColor;
            (clone as TextureContainer).PreviewTextureSource = PreviewTextureSource?.Clone();
            return clone;
        }

        public override byte[] GetBytes()
        {
            // Needs PreviewTextureSource and its FileSource to be set, although DeepClone accepts
            // a null source through ?.; the UTF-8 file name is added after the base signature.
            return new List<byte>(base.GetBytes()).Concat(System.Text.Encoding.UTF8.GetBytes((PreviewTextureSource.FileSource.Name))).ToArray();
        }
    }
}

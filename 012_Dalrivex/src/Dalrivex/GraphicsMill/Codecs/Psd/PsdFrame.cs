using System;
using System.Collections.Generic;
using System.Drawing;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Transforms;
using Dalrivex.GraphicsMill.Codecs;
using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.GraphicsMill.Codecs.Psd
{
	#region PsdFrame
	/// <summary>
	/// The class that describes a Layered psd format frame.
	/// </summary>
	public partial class PsdFrame : Frame
	{
		private bool _visible;
		private string _name;
		private byte _opacity;
		private bool _isLocked;
		private int _parentIndex;
		private BlendMode _blendMode;
		private int _x;
		private int _y;
		/// <summary>
		/// The vector mask loads on its own, apart from LoadData.
		/// </summary>
		private Path _vectorMask = null;
		private PsdFrameEffects _effects = null;
		private bool _dataLoaded;
		private bool _vectorMaskLoaded = false;
		private HashSet<PsdFeature> _features = null;
		private bool _isClippingMask = false;
		private bool _hasClippingMask = false;
		/// <summary>
		/// -1 is the starting value until LoadData sets it.
		/// </summary>
		private int _layerID = -1;
		private protected FrameType _type;

		/// <summary>
		/// Obtains spatial data of a frame.
		/// </summary>
		/// <exception cref="InvalidSourceException">The frame is a group and holds no raster data.</exception>
		/// <returns>A <see cref="Bitmap"/> object.</returns>
		public override Bitmap GetBitmap()
		{
			// Group frames hold no pixels, so they throw instead of reaching the base decoder.
			if (Type == FrameType.Group)
			{
				throw new InvalidSourceException(ExceptionMessages.NO_RASTER_DATA);
			}
			return base.GetBitmap();
		}

		/// <summary>
		/// Gets the frame type.
		/// </summary>
		public virtual FrameType Type
		{
			get
			{
				// Frame data loads lazily on first access; each getter calls LoadData before
				// reading its field.
				LoadData();
				return _type;
			}
		}

		/// <summary>
		/// Gets the parent frame (<c>null</c> if it is a parent frame).
		/// </summary>
		public PsdFrame Parent
		{
			get
			{
				LoadData();
				PsdFrame parent = null;
				// Only positive parent indexes are loaded, so an index of 0 or less gives null.
				if (_parentIndex > 0)
				{
					parent = (PsdFrame)HostReader.LoadFrame(_parentIndex);
				}
				GC.KeepAlive(this);
				return parent;
			}
		}

		/// <summary>
		/// Gets the visibility status of a frame.
		/// </summary>
		public bool IsVisible
		{
			get
			{
				LoadData();
				return _visible;
			}
			protected set
			{
				_visible = value;
			}
		}


		/// <summary>
		/// Gets the horizontal position of a frame.
		/// </summary>
		public virtual int X
		{
			get
			{
				LoadData();
				return _x;
			}
			protected set
			{
				_x = value;
			}
		}

		/// <summary>
		/// Gets the vertical position of a frame.
		/// </summary>
		public virtual int Y
		{
			get
			{
				LoadData();
				return _y;
			}
			protected set
			{
				_y = value;
			}
		}

		/// <summary>
		/// Gets the name of a frame.
		/// </summary>
		public string Name
		{
			get
			{
				LoadData();
				return _name;
			}
			protected set
			{
				_name = value;
			}
		}

		/// <summary>
		/// Gets the level of opacity for a frame.
		/// </summary>
		public float Opacity
		{
			get
			{
				LoadData();
				// Stored as a byte: 128 gives 128 / 255.0, about 0.502.
				return (float)(_opacity / 255.0);
			}
			protected set
			{
				// Rounds to the nearest byte, so 0.5 becomes 128; the mask wraps values above 1,
				// so 1.01 becomes 1 rather than 255.
				_opacity = (byte)((uint)(value * 255.0 + 0.5) & 0xFF);
			}
		}

		/// <summary>
		/// Gets the lock status of a frame.
		/// </summary>
		public bool IsLocked
		{
			get
			{
				LoadData();
				return _isLocked;
			}
			protected set
			{
				_isLocked = value;
			}
		}
		/// <summary>
		/// Gets the blend mode of a frame.
		/// </summary>
		public BlendMode BlendMode
		{
			get
			{
				LoadData();
				return _blendMode;
			}
			protected set
			{
				_blendMode = value;
			}
		}

		/// <summary>
		/// Gets a frame mask.
		/// </summary>
		public Path VectorMask
		{
			get
			{
				if(!_vectorMaskLoaded)
				{
					// The flag is set before loading, so a failed load is not retried on later
					// reads.
					_vectorMaskLoaded = true;
					LoadVectorMask();
				}
				return _vectorMask;
			}
			protected set
			{
				// Setting a mask marks it loaded, so a later read does not overwrite it from the
				// file.
				_vectorMaskLoaded = true;
				_vectorMask = value;
			}
		}

		/// <summary>
		/// Gets the effects applied to a frame.
		/// </summary>
		public PsdFrameEffects Effects
		{
			get
			{
				LoadData();
				return _effects;
			}
			set
			{
				// This setter is public, unlike the other setters here; a later LoadData may still
				// replace the value.
				_effects = value;
			}
		}

		/// <summary>
		/// Gets the features applied to a frame.
		/// </summary>
		public HashSet<PsdFeature> Features
		{
			get
			{
				LoadData();
				// Returns the live set, so callers' changes show up in the frame.
				return _features;
			}
		}

		/// <summary>
		/// Gets the clipping mask status of a frame.
		/// </summary>
		public bool IsClippingMask
		{
			get
			{
				LoadData();
				return _isClippingMask;
			}
		}

		/// <summary>
		/// Gets the clipping mask status - whether or not the layer has a clipping mask - of a frame.
		/// </summary>
		public bool HasClippingMask
		{
			get
			{
				LoadData();
				return _hasClippingMask;
			}
		}

		/// <summary>
		/// Gets the id of a frame.
		/// </summary>
		public int LayerID
		{
			get
			{
				LoadData();
				return _layerID;
			}
		}
	}
	#endregion
}

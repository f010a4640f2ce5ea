/*
 * Converts to a destination pixel format and holds the settings exposed as properties here: color
 * profiles, palette, dithering, background, opacity and quantization. Each public property and
 * conversion method takes this object's Lock, calls the matching internal underscore member, and
 * releases the lock in finally, so a throwing call still unlocks. ConvertColor treats one color as
 * a 1×1 pixel array: it creates a result color for the destination's color space, converts the
 * array with _ConvertArray, and imports the channels. _IsPixelFormatSupported returns true for any
 * format that gets past Validator.ValidateEnum.
 */
using System;
using System.Runtime.InteropServices;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Codecs;

namespace Dalrivex.GraphicsMill.Transforms
{
	/// <include file='Transforms/PixelFormatConverter_Class.doc.xml' path='doc/member[@name="PixelFormatConverter"]/*'/>
	public sealed partial class PixelFormatConverter : BitmapTransform
	{
		// Fields.
		bool m_bBackgroundEnabled;
		/// <summary>
		/// Each profile field is stored as given by its property setter, with null stored like any
		/// other value.
		/// </summary>
		ColorProfile m_pRgbProfile;
		ColorProfile m_pGrayScaleProfile;
		ColorProfile m_pCmykProfile;
		ColorProfile m_pTargetProfile;
		/// <summary>
		/// Read by _ConvertColor to choose the result color space; it is swapped there only for the
		/// length of one conversion.
		/// </summary>
		PixelFormat m_enDestinationPixelFormat;
		unsafe ImagingFramework.ColorSpaceManager* m_pInternalColorManager;

	  	// Methods..
		public sealed override void Dispose()
		{
			base.Dispose();
		}

		// Properties.
		/// <include file='Transforms/PixelFormatConverter_DestinationPixelFormat.doc.xml' path='doc/member[@name="P:PixelFormatConverter.DestinationPixelFormat"]/*'/>
		public PixelFormat DestinationPixelFormat
		{
			get
			{
				PixelFormat retValue = PixelFormat.Format24bppRgb;
				this.Lock();
				try
				{
					retValue = this._DestinationPixelFormat;
				}
				finally
				{
					this.Unlock();
				}
				return retValue;
			}
			set
			{
				this.Lock();
				try
				{
					// _DestinationPixelFormat stores the value as given, with no format check at
					// this point.
					this._DestinationPixelFormat = value;
				}
				finally
				{
					this.Unlock();
				}
			}
		}
		/// <include file='Transforms/PixelFormatConverter_ColorManagementEngine.doc.xml' path='doc/member[@name="P:PixelFormatConverter.ColorManagementEngine"]/*'/>
		public ColorManagementEngine ColorManagementEngine
		{
			get
			{
				this.Lock();
				ColorManagementEngine retValue;
				try
				{
					retValue = this._ColorManagementEngine;
				}
				finally
				{
					this.Unlock();
				}
				return retValue;
			}
			set
			{
				this.Lock();
				try
				{
					this._ColorManagementEngine = value;
				}
				finally
				{
					this.Unlock();
				}
			}
		}
		/// <include file='Transforms/PixelFormatConverter_TransformationIntent.doc.xml' path='doc/member[@name="P:PixelFormatConverter.TransformationIntent"]/*'/>
		public ColorTransformationIntent TransformationIntent
		{
			get
			{
				this.Lock();
				ColorTransformationIntent retValue;
				try
				{
					retValue = this._TransformationIntent;
				}
				finally
				{
					this.Unlock();
				}
				return retValue;
			}
			set
			{
				this.Lock();
				try
				{
					this._TransformationIntent = value;
				}
				finally
				{
					this.Unlock();
				}
			}
		}
		/// <include file='Transforms/PixelFormatConverter_RgbColorProfile.doc.xml' path='doc/member[@name="P:PixelFormatConverter.RgbColorProfile"]/*'/>
		public ColorProfile RgbColorProfile
		{
			get
			{
				ColorProfile retValue = null;
				this.Lock();
				try
				{
					retValue = this._RgbColorProfile;
				}
				finally
				{
					this.Unlock();
				}
				return retValue;
			}
			set
			{
				this.Lock();
				try
				{
					// The profile reference is passed on as is; the internal setters for all four
					// profiles assign without copying.
					this._RgbColorProfile = value;
				}
				finally
				{
					this.Unlock();
				}
			}
		}
		/// <include file='Transforms/PixelFormatConverter_GrayScaleColorProfile.doc.xml' path='doc/member[@name="P:PixelFormatConverter.GrayScaleColorProfile"]/*'/>
		public ColorProfile GrayScaleColorProfile
		{
			get
			{
				ColorProfile retValue = null;
				this.Lock();
				try
				{
					retValue = this._GrayScaleColorProfile;
				}
				finally
				{
					this.Unlock();
				}
				return retValue;
			}
			set
			{
				this.Lock();
				try
				{
					this._GrayScaleColorProfile = value;
				}
				finally
				{
					this.Unlock();
				}
			}
		}
		/// <include file='Transforms/PixelFormatConverter_CmykColorProfile.doc.xml' path='doc/member[@name="P:PixelFormatConverter.CmykColorProfile"]/*'/>
		public ColorProfile CmykColorProfile
		{
		   get
			{
				ColorProfile retValue = null;
				this.Lock();
				try
				{
					retValue = this._CmykColorProfile;
				}
				finally
				{
					this.Unlock();
				}
				return retValue;
			}
			set
			{
				this.Lock();
				try
				{
					this._CmykColorProfile = value;
				}
				finally
				{
					this.Unlock();
				}
			}
		}
		/// <include file='Transforms/PixelFormatConverter_TargetColorProfile.doc.xml' path='doc/member[@name="P:PixelFormatConverter.TargetColorProfile"]/*'/>
		public ColorProfile TargetColorProfile
		{
			get
			{
				ColorProfile retValue = null;
				this.Lock();
				try
				{
					retValue = this._TargetColorProfile;
				}
				finally
				{
					this.Unlock();
				}
				return retValue;
			}
			set
			{
				this.Lock();
				try
				{
					this._TargetColorProfile = value;
				}
				finally
				{
					this.Unlock();
				}
			}
		}
		/// <include file='Transforms/PixelFormatConverter_PaletteType.doc.xml' path='doc/member[@name="P:PixelFormatConverter.PaletteType"]/*'/>
		public ColorPaletteType PaletteType
		{
			get
			{
				this.Lock();
				ColorPaletteType retValue;
				try
				{
					retValue = this._PaletteType;
				}
				finally
				{
					this.Unlock();
				}
				return retValue;
			}
			set
			{
				this.Lock();
				try
				{
					this._PaletteType = value;
				}
				finally
				{
					this.Unlock();
				}
			}
		}
		/// <include file='Transforms/PixelFormatConverter_CustomPalette.doc.xml' path='doc/member[@name="P:PixelFormatConverter.CustomPalette"]/*'/>
		public ColorPalette CustomPalette
		{
			get
			{
				ColorPalette retValue = null;
				this.Lock();
				try
				{
					retValue = this._CustomPalette;
				}
				finally
				{
					this.Unlock();
				}
				return retValue;
			}
			set
			{
				this.Lock();
				try
				{
					this._CustomPalette = value;
				}
				finally
				{
					this.Unlock();
				}
			}
		}
		/// <include file='Transforms/PixelFormatConverter_PaletteEntryCount.doc.xml' path='doc/member[@name="P:PixelFormatConverter.PaletteEntryCount"]/*'/>
		public int PaletteEntryCount
		{
			get
			{
				this.Lock();
				int retValue;
				try
				{
					retValue = this._PaletteEntryCount;
				}
				finally
				{
					this.Unlock();
				}
				return retValue;
			}
			set
			{
				this.Lock();
				try
				{
					this._PaletteEntryCount = value;
				}
				finally
				{
					this.Unlock();
				}
			}
		}
		/// <include file='Transforms/PixelFormatConverter_Opacity.doc.xml' path='doc/member[@name="P:PixelFormatConverter.Opacity"]/*'/>
		public float Opacity
		{
			get
			{
				this.Lock();
				float retValue;
				try
				{
					retValue = this._Opacity;
				}
				finally
				{
					this.Unlock();
				}
				return retValue;
			}
			set
			{
				this.Lock();
				try
				{
					// Opacity here, like DitheringIntensity below, reaches the internal setter
					// with no range check at this level.
					this._Opacity = value;
				}
				finally
				{
					this.Unlock();
				}
			}
		}
		/// <include file='Transforms/PixelFormatConverter_DitheringIntensity.doc.xml' path='doc/member[@name="P:PixelFormatConverter.DitheringIntensity"]/*'/>
		public float DitheringIntensity
		{
			get
			{
                this.Lock();
                float retValue;
				try
				{
					retValue = this._DitheringIntensity;
				}
				finally
				{
					this.Unlock();
				}
				return retValue;
			}
			set
			{
				this.Lock();
				try
				{
					this._DitheringIntensity = value;
				}
				finally
				{
					this.Unlock();
				}
			}
		}
		/// <include file='Transforms/PixelFormatConverter_Dithering.doc.xml' path='doc/member[@name="P:PixelFormatConverter.Dithering"]/*'/>
		public DitheringType Dithering
		{
			get
			{
				this.Lock();
				DitheringType retValue;
				try
				{
					retValue = this._Dithering;
				}
				finally
				{
					this.Unlock();
				}
				return retValue;
			}
			set
			{
				this.Lock();
				try
				{
					this._Dithering = value;
				}
				finally
				{
					this.Unlock();
				}
			}
		}
		/// <include file='Transforms/PixelFormatConverter_BackgroundColor.doc.xml' path='doc/member[@name="P:PixelFormatConverter.BackgroundColor"]/*'/>
		public Color BackgroundColor
		{
			get
			{
				Color retValue = null;
				retValue = null;
				this.Lock();
				try
				{
					retValue = this._BackgroundColor;
				}
				finally
				{
					this.Unlock();
				}
				return retValue;
			}
			set
			{
				this.Lock();
				try
				{
					this._BackgroundColor = value;
				}
				finally
				{
					this.Unlock();
				}
			}
		}
		/// <include file='Transforms/PixelFormatConverter_BackgroundEnabled.doc.xml' path='doc/member[@name="P:PixelFormatConverter.BackgroundEnabled"]/*'/>
		public bool BackgroundEnabled
		{
			// MarshalAs U1 makes the bool marshal as a single byte; the other bool accessors carry
			// the same attribute.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				this.Lock();
				bool retValue;
				try
				{
					retValue = this._BackgroundEnabled;
				}
				finally
				{
					this.Unlock();
				}
				return retValue;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.Lock();
				try
				{
					this._BackgroundEnabled = value;
				}
				finally
				{
					this.Unlock();
				}
			}
		}
		/// <include file='Transforms/PixelFormatConverter_BuildAdaptivePaletteWithAlpha.doc.xml' path='doc/member[@name="P:PixelFormatConverter.BuildAdaptivePaletteWithAlpha"]/*'/>
        public bool BuildAdaptivePaletteWithAlpha
        {
            [return:MarshalAs(UnmanagedType.U1)]
            get
            {
                this.Lock();
                bool retValue;
                try
                {
                    retValue = this._BuildAdaptivePaletteWithAlpha;
                }
                finally
                {
                    this.Unlock();
                }
                return retValue;
            }
            [param:MarshalAs(UnmanagedType.U1)]
            set
            {
                this.Lock();
                try
                {
                    this._BuildAdaptivePaletteWithAlpha = value;
                }
                finally
                {
                    this.Unlock();
                }
            }
        }
		/// <include file='Transforms/PixelFormatConverter_PaletteAlphaThreshold.doc.xml' path='doc/member[@name="P:PixelFormatConverter.PaletteAlphaThreshold"]/*'/>
		public byte PaletteAlphaThreshold
		{
			get
			{
				this.Lock();
				byte retValue;
				try
				{
					retValue = this._PaletteAlphaThreshold;
				}
				finally
				{
					this.Unlock();
				}
				return retValue;
			}
			set
			{
				this.Lock();
				try
				{
					// The byte type limits the threshold to 0..255; this setter adds no further
					// check.
					this._PaletteAlphaThreshold = value;
				}
				finally
				{
					this.Unlock();
				}
			}
		}
		/// <include file='Transforms/PixelFormatConverter_PaletteAlphaThresholdUsed.doc.xml' path='doc/member[@name="P:PixelFormatConverter.PaletteAlphaThresholdUsed"]/*'/>
		public bool PaletteAlphaThresholdUsed
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				this.Lock();
				bool retValue;
				try
				{
					retValue = this._PaletteAlphaThresholdUsed;
				}
				finally
				{
					this.Unlock();
				}
				return retValue;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.Lock();
				try
				{
					this._PaletteAlphaThresholdUsed = value;
				}
				finally
				{
					this.Unlock();
				}
			}
		}
		/// <include file='Transforms/PixelFormatConverter_ColorQuantizationAlgorithm.doc.xml' path='doc/member[@name="P:PixelFormatConverter.ColorQuantizationAlgorithm"]/*'/>
		public ColorQuantizationAlgorithm ColorQuantizationAlgorithm
		{
			get
			{
				this.Lock();
				ColorQuantizationAlgorithm retValue;
				try
				{
					retValue = this._ColorQuantizationAlgorithm;
				}
				finally
				{
					this.Unlock();
				}
				return retValue;
			}
			set
			{
				this.Lock();
				try
				{
					this._ColorQuantizationAlgorithm = value;
				}
				finally
				{
					this.Unlock();
				}
			}
		}
		/// <include file='Transforms/PixelFormatConverter_QuantizationTo8bBitsUsed.doc.xml' path='doc/member[@name="P:PixelFormatConverter.QuantizationTo8bBitsUsed"]/*'/>
		public int QuantizationTo8bBitsUsed
		{
			get
			{
				this.Lock();
				int retValue;
				try
				{
					retValue = this._QuantizationTo8bBitsUsed;
				}
				finally
				{
					this.Unlock();
				}
				return retValue;
			}
			set
			{
				this.Lock();
				try
				{
					// The three quantization values are plain ints passed through under the lock,
					// with no check at this level.
					this._QuantizationTo8bBitsUsed = value;
				}
				finally
				{
					this.Unlock();
				}
			}
		}
		/// <include file='Transforms/PixelFormatConverter_QuantizationTo8bOffset.doc.xml' path='doc/member[@name="P:PixelFormatConverter.QuantizationTo8bOffset"]/*'/>
		public int QuantizationTo8bOffset
		{
			get
			{
				this.Lock();
				int retValue;
				try
				{
					retValue = this._QuantizationTo8bOffset;
				}
				finally
				{
					this.Unlock();
				}
				return retValue;
			}
			set
			{
				this.Lock();
				try
				{
					this._QuantizationTo8bOffset = value;
				}
				finally
				{
					this.Unlock();
				}
			}
		}
		/// <include file='Transforms/PixelFormatConverter_QuantizationTo8bScale.doc.xml' path='doc/member[@name="P:PixelFormatConverter.QuantizationTo8bScale"]/*'/>
		public int QuantizationTo8bScale
		{
			get
			{
                this.Lock();
                int retValue;
				try
				{
					retValue = this._QuantizationTo8bScale;
				}
				finally
				{
					this.Unlock();
				}
				return retValue;
			}
			set
			{
				this.Lock();
				try
				{
					this._QuantizationTo8bScale = value;
				}
				finally
				{
					this.Unlock();
				}
			}
		}

		// Methods.
		/// <include file='Transforms/PixelFormatConverter_ConvertArray_Int_Int_Int__PixelFormat_ColorProfile.doc.xml' path='doc/member[@name="M:PixelFormatConverter.ConvertArray(Int32[,,],PixelFormat,ColorProfile)"]/*'/>
		public int[,,] ConvertArray(int[,,] array, PixelFormat format, ColorProfile profile)
		{
			int[,,] retValue = null;
			this.Lock();
			try
			{
				// A profile is passed with no palette; the palette overload below passes the
				// reverse, and the two-argument overload passes neither.
				retValue = this._ConvertArray(array, format, null, profile);
			}
			finally
			{
				this.Unlock();
			}
			return retValue;
		}
		/// <include file='Transforms/PixelFormatConverter_ConvertArray_Int_Int_Int__PixelFormat_ColorPalette.doc.xml' path='doc/member[@name="M:PixelFormatConverter.ConvertArray(Int32[,,],PixelFormat,ColorPalette)"]/*'/>
		public int[,,] ConvertArray(int[,,] array, PixelFormat format, ColorPalette palette)
		{
			int[,,] retValue = null;
			this.Lock();
			try
			{
				retValue = this._ConvertArray(array, format, palette, null);
			}
			finally
			{
				this.Unlock();
			}
			return retValue;
		}
		/// <include file='Transforms/PixelFormatConverter_ConvertArray_Int_Int_Int__PixelFormat.doc.xml' path='doc/member[@name="M:PixelFormatConverter.ConvertArray(Int32[,,],PixelFormat)"]/*'/>
		public int[,,] ConvertArray(int[,,] array, PixelFormat format)
		{
			int[,,] retValue = null;
			this.Lock();
			try
			{
				retValue = this._ConvertArray(array, format, null, null);
			}
			finally
			{
				this.Unlock();
			}
			return retValue;
		}
		/// <include file='Transforms/PixelFormatConverter_ConvertColor_Color_ColorProfile.doc.xml' path='doc/member[@name="M:PixelFormatConverter.ConvertColor(Color,ColorProfile)"]/*'/>
		public Color ConvertColor(Color color, ColorProfile profile)
		{
			Color retValue = null;
			// The lock is held for the whole conversion, including the temporary change of the
			// destination format inside _ConvertColor.
			this.Lock();
			try
			{
				retValue = this._ConvertColor(color, profile);
			}
			finally
			{
				this.Unlock();
			}
			return retValue;
		}
		/// <include file='Transforms/PixelFormatConverter_ConvertColor_Color.doc.xml' path='doc/member[@name="M:PixelFormatConverter.ConvertColor(Color)"]/*'/>
		public Color ConvertColor(Color color)
		{
			Color retValue = null;
			this.Lock();
			try
			{
				// With no profile argument, null reaches _ConvertArray in the profile slot.
				retValue = this._ConvertColor(color, null);
			}
			finally
			{
				this.Unlock();
			}
			return retValue;
		}
		/// <exclude/>
		[return: MarshalAs(UnmanagedType.U1)]
		internal override sealed bool _IsPixelFormatSupported(PixelFormat format)
		{
            Validator.ValidateEnum("format", typeof(PixelFormat), format);
			// Any format that passes the enum check is reported as supported; there is no
			// per-format list here.
			bool retValue = true;
			return retValue;
		}
		/// <exclude/>
		internal PixelFormat _DestinationPixelFormat
		{
			get
			{
				PixelFormat retValue = this.m_enDestinationPixelFormat;
				return retValue;
			}
			set
			{
				this.m_enDestinationPixelFormat = (PixelFormat)value;
			}
		}
		/// <exclude/>
		internal ColorProfile _RgbColorProfile
		{
			get
			{
				ColorProfile retValue = this.m_pRgbProfile;
				return retValue;
			}
			set
			{
				this.m_pRgbProfile = value;
			}
		}
		/// <exclude/>
		internal ColorProfile _GrayScaleColorProfile
		{
			get
			{
				ColorProfile retValue = this.m_pGrayScaleProfile;
				return retValue;
			}
			set
			{
				this.m_pGrayScaleProfile = value;
			}
		}
		/// <exclude/>
		internal ColorProfile _CmykColorProfile
		{
			get
			{
				ColorProfile retValue = this.m_pCmykProfile;
				return retValue;
			}
			set
			{
				this.m_pCmykProfile = value;
			}
		}
		/// <exclude/>
		internal ColorProfile _TargetColorProfile
		{
			get
			{
				ColorProfile retValue = this.m_pTargetProfile;
				return retValue;
			}
			set
			{
				this.m_pTargetProfile = value;
			}
		}
		/// <exclude/>
		internal Color _BackgroundColor
		{
			get
			{
				Color retValue = this.m_pBackgroundColor;
				return retValue;
			}
			set
			{
				// The color reference is stored as given, not copied.
				this.m_pBackgroundColor = value;
			}
		}
		/// <exclude/>
		internal bool _BackgroundEnabled
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool retValue = this.m_bBackgroundEnabled;
				return retValue;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.m_bBackgroundEnabled = value;
			}
		}
		/// <exclude/>
		internal Color _ConvertColor(Color color, ColorProfile profile)
		{
			Color retValue = null;
			int i;
			int[] ArrayValue;
			int[,,] values = null;
			ArrayValue = null;
			int[, ,] outValue = null;
    
			// A null color throws before any state is touched.
			if (color == null)
				throw new System.ArgumentNullException("color");
			// The result color comes from the color space of the configured destination format,
			// not from the input color.
			retValue = (Color)Color.GetInstance(PixelFormatUtils.ColorSpace(this.m_enDestinationPixelFormat));
			// values is a 1×1 image whose third dimension holds the input's channels, and
			// ArrayValue is sized for the result color, which may differ. Example: a 3-channel
			// input fills values[0,0,0..2], and a 4-channel result reads outValue[0,0,0..3].
			values = new int[1, 1, color.ChannelCount];
			ArrayValue = new int[retValue.ChannelCount];
			// The configured format is saved so it can be put back. Meanwhile it is replaced with
			// the result color's own pixel format, so _ConvertArray targets the format of the
			// color that will receive the channels.
			PixelFormat oldDestinationPixelFormat = this.m_enDestinationPixelFormat;
			try
			{
                this.m_enDestinationPixelFormat = retValue.PixelFormat;
				for (i = 0; i < color.ChannelCount; i++)
				{
					// GetChannel32 values become the single pixel's channels, and the input's own
					// PixelFormat is passed as the source format.
					values[0, 0, i] = color.GetChannel32(i);
				}
				outValue = this._ConvertArray(values, color.PixelFormat, null, profile);
				for (i = 0; i < retValue.ChannelCount; i++)
				{
                    // Only as many channels as the result color has are read from the output
                    // pixel, so outValue must hold at least that many.
                    ArrayValue[i] = outValue[0, 0, i];
				}
				// ImportArray32 fills the result color from the converted channels before the
				// format is restored.
				retValue.ImportArray32(ArrayValue);
			}
			finally
			{
                // Restored in finally, so the configured destination format is the same after the
                // call even when conversion throws.
                this.m_enDestinationPixelFormat = oldDestinationPixelFormat;
			}
			Color tempResult = retValue;
			return tempResult;
		}
	}
}

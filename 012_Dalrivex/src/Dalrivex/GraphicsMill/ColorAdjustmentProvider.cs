using System;
using System.Drawing;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Transforms;
using Dalrivex.GraphicsMill.Codecs;


namespace Dalrivex.GraphicsMill
{
	/// <summary>
	/// Runs colour and tone corrections directly on the bitmap it was created with. It never
	/// replaces or disposes that bitmap itself.
	/// </summary>
	public sealed class ColorAdjustmentProvider
	{
		private Bitmap _bmp;

		/// <summary>
		/// The bitmap is kept by reference and not copied, so every adjustment changes the caller's
		/// bitmap.
		/// </summary>
		internal ColorAdjustmentProvider(Bitmap bmp)
		{
			_bmp = bmp;
		}

		/// <summary>
		/// Adjust Hue, Saturation and Lightness.
		/// </summary>
		/// <param name="hue">Relative hue value (based on layer map). -1.0 until 1.0. 0 - not changed.</param>
		/// <param name="saturation">Relative saturation value (based on layer map). -1.0 until 1.0. 0 - not changed.</param>
		/// <param name="lightness">Relative lightness value (based on layer map). -1.0 until 1.0. 0 - not changed.</param>
		public void AdjustHsl(float hue, float saturation, float lightness)
		{
			ApplyAndDeleteTransform(new AdjustHsl(hue, saturation, lightness));
		}
		
		/// <summary>
		/// Performs automatic brightness adjustment for the active bitmap.
		/// </summary>		
		public void AutoBrightness()
		{
			// With Auto set, the transform chooses the amount itself, so no brightness value is
			// passed in.
			Brightness brightness = new Brightness();
			brightness.Auto = true;

			ApplyAndDeleteTransform(brightness);
		}

		/// <summary>
		/// Adjusts the brightness of the active bitmap.  
		/// </summary>
		/// <param name="amount">Absolute brightness value to add to the pixel values of the active bitmap. -255.0 until 255.0.</param>
		public void Brightness(float amount)
		{
			// The transform takes the amount as a fraction of the full range, -1 to 1.
			ApplyAndDeleteTransform(new Dalrivex.GraphicsMill.Transforms.Brightness(amount / 255f)); 
		}

		/// <summary>
		/// Performs automatic contrast adjustment for the active bitmap.
		/// </summary>	
		public void AutoContrast()
		{
			// With Auto set, the transform chooses the amount itself, so no contrast value is
			// passed in.
			Contrast contrast = new Contrast();
			contrast.Auto = true;

			ApplyAndDeleteTransform(contrast);
		}

		/// <summary>
		/// Adjusts the contrast of the active bitmap.
		/// </summary>
		/// <param name="amount">Contrast value in the range from -255.0 until 255.0</param>
		public void Contrast(float amount)
		{
			ApplyAndDeleteTransform(new Dalrivex.GraphicsMill.Transforms.Contrast(amount / 255f));
		}

		/// <summary>
		/// Changes the brightness and contrast of the active bitmap.
		/// </summary>
		/// <param name="brightnessAmount">Absolute brightness value to add to the pixel values of the active bitmap. -255.0 until 255.0</param>
		/// <param name="contrastAmount">Contrast value in the range from -255.0 until 255.0</param>
		public void BrightnessContrast(float brightnessAmount, float contrastAmount)
		{
			// Applies both changes in one transform, so the bitmap is written and swapped once
			// instead of twice.
			ApplyAndDeleteTransform(new Dalrivex.GraphicsMill.Transforms.BrightnessContrast(brightnessAmount / 255f, contrastAmount / 255f)); 
		}

		/// <summary>
		/// Corrects color balance for the active bitmap by adding (or subtracting) values from each pixel's RGB channels.
		/// </summary>
		/// <param name="addends">A 3 element array containing offsets for red, green and blue. -255.0 until 255.0.</param>
		/// <param name="multipliers">A 3 element array containing multipliers for red, green and blue.</param>
		public void ChannelBalance(float[] addends, float[] multipliers)
		{
			// Each array is expected to hold three entries: red, green, blue. The transform takes
			// the addends as fractions of the full range, -1 to 1.
			Dalrivex.GraphicsMill.Transforms.ChannelBalance transform = new Dalrivex.GraphicsMill.Transforms.ChannelBalance();
			transform.Addends = addends == null ? null : Array.ConvertAll(addends, a => a / 255f);
			transform.Multipliers = multipliers;
			ApplyAndDeleteTransform(transform);
		}

		/// <summary>
		/// Simulates photographic solarization by reversing the tint of pixels. 
		/// </summary>
		public void Solarize()
		{
			ApplyAndDeleteTransform(new Dalrivex.GraphicsMill.Transforms.Solarize());
		}

		/// <summary>
		/// Reverses the values of the active bitmap. 
		/// </summary>		
		public void Invert()
		{
			ApplyAndDeleteTransform(new Dalrivex.GraphicsMill.Transforms.Invert());
		}

		/// <summary>
		/// Desaturates the active bitmap using luminance values rather than color averaging.
		/// </summary>
		public void Desaturate()
		{
			ApplyAndDeleteTransform(new Dalrivex.GraphicsMill.Transforms.Desaturate());
		}

		/// <summary>
		/// Performs automatic contrast correction for the active bitmap by globally remapping the color space.
		/// </summary>
		/// <param name="histogram">User-defined histogram <see cref="Dalrivex.GraphicsMill.Histogram"/>.</param>
		public void HistogramEqualize(Histogram histogram)
		{
			// The histogram is supplied by the caller rather than taken from the bitmap.
			ApplyAndDeleteTransform(new Dalrivex.GraphicsMill.Transforms.HistogramEqualize(histogram));
		}
		
		/// <summary>
		/// Performs automatic contrast correction for the active bitmap by globally remapping the color space.
		/// </summary>
		/// <param name="histogramMode"><see cref="Dalrivex.GraphicsMill.HistogramMode"/> enumeration member</param>
		public void HistogramEqualize(HistogramMode histogramMode)
		{
			ApplyAndDeleteTransform(new Dalrivex.GraphicsMill.Transforms.HistogramEqualize(histogramMode));
		}

		/// <summary>
		/// Performs automatic contrast correction for the active bitmap by globally remapping the color space.
		/// </summary>
		public void HistogramEqualize()
		{
			ApplyAndDeleteTransform(new Dalrivex.GraphicsMill.Transforms.HistogramEqualize());
		}

		/// <summary>
		/// Applies a look-up table to an active bitmap.
		/// </summary>
		/// <param name="lut"><para><see cref="Dalrivex.GraphicsMill.Transforms.Lut"/> object</para></param>
		public void ApplyLut(Dalrivex.GraphicsMill.Transforms.Lut lut)
		{
			ApplyAndDeleteTransform(new Dalrivex.GraphicsMill.Transforms.LutTransform(lut));
		}

		/// <summary>
		/// Automatically adjusts contrast by normalizing the range of color tones in the image.
		/// </summary>
		/// <param name="threshold">Clipping threshold in percentage of pixels.</param>
		/// <param name="histogramMode"><see cref="Dalrivex.GraphicsMill.HistogramMode"/> enumeration member</param>
		public void AutoLevels(float threshold, HistogramMode histogramMode)
		{
			// With no explicit levels set, Levels works out the input range from the image.
			// Threshold sets how many pixels, as a percentage, may be clipped at each end.
			Dalrivex.GraphicsMill.Transforms.Levels levels = new Dalrivex.GraphicsMill.Transforms.Levels();
			levels.Threshold = threshold;
			levels.HistogramMode = histogramMode;
			ApplyAndDeleteTransform(levels);
		}

		/// <summary>
		/// Automatically adjusts contrast by normalizing the range of color tones in the image.
		/// </summary>
		/// <param name="threshold">Clipping threshold in percentage of pixels.</param>
		public void AutoLevels(float threshold)
		{
			// HistogramMode is not set here, so it stays at the transform's default.
			Dalrivex.GraphicsMill.Transforms.Levels levels = new Dalrivex.GraphicsMill.Transforms.Levels();
			levels.Threshold = threshold;

			ApplyAndDeleteTransform(levels);
		}

		/// <summary>
		/// Automatically adjusts contrast by normalizing the range of color tones in the image.
		/// </summary>
		/// <param name="histogramMode"><see cref="Dalrivex.GraphicsMill.HistogramMode"/> enumeration member</param>
		public void AutoLevels(HistogramMode histogramMode)
		{
			ApplyAndDeleteTransform(new Dalrivex.GraphicsMill.Transforms.Levels(histogramMode));
		}

		/// <summary>
		/// Automatically adjusts contrast by normalizing the range of color tones in the image.
		/// </summary>
		public void AutoLevels()
		{
			ApplyAndDeleteTransform(new Dalrivex.GraphicsMill.Transforms.Levels());
		}

		/// <summary>
		/// Allows to adjust shadows, midtones and highlights of the active bitmap.
		/// </summary>
		/// <param name="minimumLevel">Minimum input value.</param>
		/// <param name="maximumLevel">Maximum input value.</param>
		/// <param name="shadows">Output value (where minimumLevel goes to).</param>
		/// <param name="midtones">Midtone input value.</param>
		/// <param name="highlights">Output value (where maximumLevel goes to).</param>
		/// <param name="histogramMode"><see cref="HistogramMode"/> enumeration member.</param>
		public void Levels(float minimumLevel, float maximumLevel, float shadows, float midtones, float highlights, HistogramMode histogramMode)
		{
			// Manual levels: the input range minimumLevel..maximumLevel is mapped onto
			// shadows..highlights, and midtones shifts the values in between.
			ApplyAndDeleteTransform(new Dalrivex.GraphicsMill.Transforms.Levels(minimumLevel, maximumLevel, shadows, midtones, highlights, histogramMode));
		}
		
		
#region Support Methods
	
		/// <summary>
		/// Applies the transform and moves its result into _bmp, so callers holding _bmp see the
		/// change in place. Every public adjustment goes through here, and each one builds a fresh
		/// transform that is used once and then released.
		/// </summary>
		private void ApplyAndDeleteTransform(IBitmapTransform transform)
		{
			if (transform == null)
			{
				throw new ArgumentNullException("transform");
			}
			// Apply returns a separate bitmap with the result; _bmp is not the output object.
			Bitmap bmp = transform.Apply(_bmp);
			// Swap keeps _bmp the same object that callers already hold. The bitmap returned by
			// Apply is then only a temporary and is disposed right after.
			_bmp.Swap(bmp);
			if (bmp != null)
			{
				bmp.Dispose();
			}
			
			// Not every transform type is disposable, so it is released only when it implements
			// IDisposable.
			IDisposable diposeTransform = transform as IDisposable;
			if (diposeTransform != null)
			{
				diposeTransform.Dispose();
			}
			// Keeps this provider reachable until the transform and the temporary bitmap have been
			// released.
			GC.KeepAlive(this);
		}

#endregion

	}
}

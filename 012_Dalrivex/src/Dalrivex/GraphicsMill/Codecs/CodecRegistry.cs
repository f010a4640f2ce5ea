using System;
using System.IO;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.Codecs.Psd;

namespace Dalrivex.GraphicsMill.Codecs
{
	/// <summary>
	/// Creates <see cref="ImageReader">ImageReader</see> instances for the registered file formats.
	/// </summary>
	/// <seealso cref="ImageReader">ImageReader</seealso>
	public partial class CodecRegistry
	{
		private FileFormat[] _formatOrder;

		private CustomReaderCreateCallback _customReaderCreateCallback;

		/// <summary>
		/// Allows to instantiate <see cref="CodecRegistry">CodecRegistry</see> class with setting <see cref="FormatOrder"/>.
		/// </summary>
		/// <param name="formatOrder">Array of file formats.</param>
		/// <seealso cref="FileFormat"/>
		/// <exception cref="ArgumentNullException">formatOrder is null.</exception>
		public unsafe CodecRegistry(FileFormat[] formatOrder)
		{
			// The callback stays null unless CustomReaderCreate is set.
			this._customReaderCreateCallback = null;
			if (formatOrder == null)
			{
				throw new ArgumentNullException("formatOrder");
			}
			// The caller's array is stored without a copy, so later edits to it change the order
			// used here.
			this._formatOrder = formatOrder;
			// Each registry adds a library-instance counter reference for the current AppDomain's
			// context.
			ImagingHelper.CounterRegistry_AddCounterRef(ImagingHelper.GetGlobalCounterRegistry(), new ImagingFramework.ContextId((uint)AppDomain.CurrentDomain.Id), ImagingFramework.FeatureCounter.Counter_LibInstance);
			// Keeps the registry reachable until the native counter call has returned.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Allows to instantiate <see cref="CodecRegistry">CodecRegistry</see>
		/// class without setting <see cref="FormatOrder"/>.
		/// </summary>
		public unsafe CodecRegistry()
		{
			// With an empty order, reader selection relies on TryCreateReader alone.
			this._formatOrder = new FileFormat[0];
			this._customReaderCreateCallback = null;
			ImagingHelper.CounterRegistry_AddCounterRef(ImagingHelper.GetGlobalCounterRegistry(), new ImagingFramework.ContextId((uint)AppDomain.CurrentDomain.Id), ImagingFramework.FeatureCounter.Counter_LibInstance);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Allows to create a new <see cref="ImageReader">ImageReader</see> class instance.
		/// </summary>
		/// <param name="stream">Incoming <see cref="Stream">Stream</see>.</param>
		/// <exception cref="ArgumentNullException">Thrown if passed <paramref name="stream">stream</paramref> is null.</exception>
		/// <exception cref="MediaUnsupportedException">The passed format is unsupported.</exception>
		/// <returns>Returns a new <see cref="ImageReader">ImageReader</see> instance based on <paramref name="stream">stream</paramref> format.</returns>
		public ImageReader CreateReader(Stream stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			// The temp path is set before any decoder is created for the stream.
			Configuration.SetIfwTempPath();
			ImageReader imageReader = this.TryCreateReader(stream);
			if (imageReader != null)
			{
				return imageReader;
			}
			// Thrown when no registered format or custom callback gave a reader.
			throw new MediaUnsupportedException();
		}

		/// <summary>
		/// Gets or sets the <see cref="CustomReaderCreateCallback">CustomReaderCreateCallback</see> used to create custom readers.
		/// </summary>
		public CustomReaderCreateCallback CustomReaderCreate
		{
			get
			{
				return this._customReaderCreateCallback;
			}
			set
			{
				this._customReaderCreateCallback = value;
			}
		}

		/// <summary>
		/// Allows to get or set file formats.
		/// </summary>
		public FileFormat[] FormatOrder
		{
			get
			{
				return this._formatOrder;
			}
			set
			{
				// No null check, unlike the constructor, so null can be assigned here.
				this._formatOrder = value;
			}
		}
	}
}

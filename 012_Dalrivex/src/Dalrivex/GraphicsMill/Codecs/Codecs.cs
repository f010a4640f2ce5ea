using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Resources;
using System.Collections;
using System.Collections.Generic;

namespace Dalrivex.GraphicsMill.Codecs
{
	/// <summary>
	/// Format encoder options.
	/// </summary>
	public interface IEncoderOptions
	{
		/// <summary>
		/// Gets or sets the left coordinate of the frame.
        /// </summary>
		int Left
		{ get; set; }

		/// <summary>
		/// Gets or sets the top coordinate of the frame.
		/// </summary>
        	int Top
		{ get; set;}

		/// <summary>
		/// Returns the media format of options.
		/// </summary>
		long MediaFormat
		{ get; }

		/// <summary>
		/// Exports encoder options to a frame.
		/// </summary>
		Frame ToFrame();
	}

	/// <summary>
	/// Provides methods and properties to retrieve format information.
	/// </summary>
	public interface IFormatInfo
	{
		/// <summary>
		/// Gets the default extension.
		/// </summary>
		string DefaultExtension
		{ get; }
		
		/// <summary>
		/// Gets the format name.
		/// </summary>
		string FormatName
		{ get; }
		
		/// <summary>
		/// Gets the format description.
		/// </summary>
		string FormatDescription
		{ get; }

		/// <summary>
		/// Gets the filter string.
		/// </summary>
		string FilterString
		{ get; }

		/// <summary>
		/// Gets the MIME type.
		/// </summary>
		string MimeType
		{ get; }
	}

	/// <summary>
	/// Defines methods that provide support of reading formats.
	/// </summary>
	public interface IFormatReader : IFormatInfo, ICloneable, IEnumerable, IDisposable
	{
		/// <summary>
		/// Gets the codec priority.
		/// </summary>
		int CodecPriority
		{ get; }

		/// <summary>
		/// Gets a <see langword="Boolean"/> value indicating whether a format has been opened.
		/// </summary>
		bool Opened
		{ [return: MarshalAs(UnmanagedType.U1)] get; }

		/// <summary>
		/// Returns the media format of the opened file.
		/// </summary>
		long MediaFormat
		{ get; }
		
		/// <summary>
		/// Loads a frame by index.
		/// </summary>
		/// <param name="index"> Specifies a frame index. </param>
		IFrame LoadFrame(int index);

		/// <summary>
		/// Gets the frame count.
		/// </summary>
		int FrameCount
		{ get; }

		/// <summary>
		/// Specifies whether the format codec supports a random access of frames.
		/// </summary>
		bool IsFrameSeekable
		{ [return: MarshalAs(UnmanagedType.U1)] get; }
		
		/// <summary>
		/// Opens a data stream for reading of the internal format structures.
		/// </summary>
		/// <param name="stream"> The stream to open. </param>
		void Open(Stream stream);

		/// <summary>
		/// Opens a file for reading of the internal format structures.
		/// </summary>
		/// <param name="fileName"> The file to open. </param>
		void Open(string fileName);

		/// <summary>
		/// Closes an opened format.
		/// </summary>
		void Close();
		
		/// <summary>
		/// Determines whether the format codec supports the specified data stream.
		/// </summary>
		/// <param name="stream"> The stream to be used to test supporting. </param>
		/// <returns> True if the stream contains data supported by a format codec. Otherwise, false. </returns>
		[return: MarshalAs(UnmanagedType.U1)]
		bool CheckForSupport(Stream stream);

		/// <summary>
		/// Determines whether the format codec supports the specified file.
		/// </summary>
		/// <param name="fileName"> The file to be used to test supporting. </param>
		/// <returns> True if the file contains data supported by a format codec. Otherwise, false. </returns>
		[return: MarshalAs(UnmanagedType.U1)]
		bool CheckForSupport(string fileName);
	}
		
	/// <summary>
	/// Defines methods that provide support of writing formats.
	/// </summary>
	public interface IFormatWriter : IFormatInfo, ICloneable, IDisposable
	{
		/// <summary>
		/// Gets the codec priority.
		/// </summary>
		int CodecPriority
		{ get; }

		/// <summary>
		/// Gets a <see langword="Boolean"/> value indicating whether a format has been opened.
		/// </summary>
		bool Opened
		{ [return: MarshalAs(UnmanagedType.U1)] get; }
		
		/// <summary>
		/// Returns the media format of opened file.
		/// </summary>
		long MediaFormat
		{ get; }
		
		/// <summary>
		/// Opens a data stream for saving of the internal format structures.
		/// <see cref="IFormatWriter.Close"/>.
		/// </summary>
		/// <param name="stream"> The stream to open. </param>
		void Open(Stream stream);

		/// <summary>
		/// Opens a file for saving of the internal format structures.
		/// </summary>
		/// <param name="fileName"> The file to open. </param>
		void Open(string fileName);

		/// <summary>
		/// Closes an opened format.
		/// </summary>
		void Close();
		
		/// <summary>
		/// Adds the specified frame to a current format.
		/// </summary>
		/// <param name="frame"> The frame to add. </param>
		void AddFrame(IFrame frame);

		/// <summary>
		/// Imports a set of encoder options.
		/// </summary>
		/// <param name="options"> The options to import </param>
		void ImportEncoderOptions(IEncoderOptions options);

		/// <summary>
		/// Exports encoder options.
		/// </summary>
		IEncoderOptions ExportEncoderOptions();

		/// <summary>
		/// Exports encoder options to a frame.
		/// </summary>
		/// <param name="options"> The destination options </param>
		void ExportEncoderOptions(IEncoderOptions options);

		/// <summary>
		/// Gets am empty frame.
		/// </summary>
		IFrame GetEmptyFrame();
	}

	/// <summary>
	/// Defines methods that provides support of frame operations.
	/// </summary>
	public interface IFrame : IDisposable
	{
		/// <summary>
		/// Gets the frame index.
		/// </summary>
		int Index
		{ get; }

		/// <summary>
		/// Gets or sets the frame name.
		/// </summary>
		string Name
		{ get; set; }
		
		/// <summary>
		/// Gets the width of the frame.
		/// </summary>
		int Width
		{ get; }

		/// <summary>
		/// Gets the height of the frame.
		/// </summary>
		int Height
		{ get; }
		
		/// <summary>
		/// Specifies the pixel format of the frame.
		/// </summary>
		PixelFormat PixelFormat
		{ get; }
		
		/// <summary>
		/// Gets the original colorspace of the frame.
		/// </summary>
		ColorSpace ColorSpace
		{ get; }
		
		/// <summary>
		/// Specifies the number of bits per pixel.
		/// </summary>
		int BitsPerPixel
		{ get; }
		
		/// <summary>
		/// Gets a <see langword="Boolean"/> value indicating whether the frame has an alpha.
		/// </summary>
		bool HasAlpha
		{ [return: MarshalAs(UnmanagedType.U1)] get; }
		
		/// <summary>
		/// Gets a <see langword="Boolean"/> value indicating whether the frame is cmyk.
		/// </summary>
		bool IsCmyk
		{ [return: MarshalAs(UnmanagedType.U1)] get; }
		
		/// <summary>
		/// Gets a <see langword="Boolean"/> value indicating whether the frame is grayscale.
		/// </summary>
		bool IsGrayScale
		{ [return: MarshalAs(UnmanagedType.U1)] get; }
		
		/// <summary>
		/// Gets a <see langword="Boolean"/> value indicating whether the frame is RGB.
		/// </summary>
		bool IsRgb
		{ [return: MarshalAs(UnmanagedType.U1)] get; }

		/// <summary>
		/// Gets a <see langword="Boolean"/> value indicating whether the frame has an extended data.
		/// </summary>
		bool IsExtended
		{ [return: MarshalAs(UnmanagedType.U1)] get; }
			
		/// <summary>
		/// Gets a <see langword="Boolean"/> value indicating whether the frame is indexed.
		/// </summary>
		bool IsIndexed
		{ [return: MarshalAs(UnmanagedType.U1)] get; }
		
		/// <summary>
		/// Gets the horizontal resolution of the frame.
		/// </summary>
		float HorizontalResolution
		{ get; }
		
		/// <summary>
		/// Gets the vertical resolution of the frame.
		/// </summary>
		float VerticalResolution
		{ get; }

		/// <summary>
		/// Gets the <see cref="ColorProfile"/> embedded in the frame.
		/// </summary>
		ColorProfile ColorProfile
		{ get; }
	
		/// <summary>
		/// Gets or sets the left coordinate of the frame.
		/// </summary>
		int Left
		{ get; set; }

		/// <summary>
		/// Gets or sets the top coordinate of the frame.
		/// </summary>
		int Top
		{ get; set;}
		
		/// <param name="bitmap"> The destination bitmap. </param>
		void GetBitmap(Bitmap bitmap);

		/// <param name="bitmap"> The source bitmap. </param>
		void SetBitmap(Bitmap bitmap);

		/// <summary>
		/// Gets the frame thumbnail.
		/// </summary>
		/// <param name="bitmap"> The output bitmap. </param>
		/// <param name="width"> The required thumbnail width. </param>
		/// <param name="height"> The required thumbnail height. </param>
		void GetThumbnail(Bitmap bitmap, int width, int height);
		
		/// <summary>
		/// Imports a set of encoder options from an encoder.
		/// </summary>
		void ImportEncoderOptions(IEncoderOptions options);

		/// <summary>
		/// Applies the specified <see cref="IEncoderOptions"/> to the frame.
		/// </summary>
		void ExportEncoderOptions(IEncoderOptions options);		

		/// <summary>
		/// Exports the frame options to a instance of <see cref="IEncoderOptions"/>.
		/// </summary>
		IEncoderOptions ExportEncoderOptions();
	}

	/// <summary>
	/// Provides a method that allows a format codec to support read access to its XMP metadata.
	/// </summary>
	public interface IMetadataReadSupport
	{
		/// <summary>
		/// Returns the xmp packet of the frame.
		/// </summary>
		string Xmp
		{ get; }
	}

	/// <summary>
	/// Provides a method that allows a format codec to support to its XMP metadata.
	/// </summary>
	public interface IMetadataWriteSupport
	{
		/// <summary>
		/// Specifies the xmp packet of the frame.
		/// </summary>
		string Xmp
		{ get; set; }
	}

	/// <summary>
	/// Allows a format codec to support time reading.
	/// </summary>
	public interface ITimeReader
	{
		/// <summary>
		/// Gets the duration of frames.
		/// </summary>
		int Duration
		{ get; }

		/// <summary>
		/// Gets the number of frames per second.
		/// </summary>
		int FramesPerSecond
		{ get; }

		/// <summary>
		/// Converts time to a frame index.
		/// </summary>
		/// <param name="time"> Specifies the time. </param>
		/// <returns> A frame index. </returns>
		int TimeToFrameIndex(int time);

		/// <summary>
		/// Converts a frame index to time.
		/// </summary>
		/// <param name="frameIndex">  Specifies the frame index. </param>
		/// <returns> A time. </returns>
		int FrameIndexToTime(int frameIndex);
	}

	/// <summary>
	/// Allows a format codec to support time writing.
	/// </summary>
	public interface ITimeWriter
	{
		/// <summary>
		/// Gets or sets the number of frames per second.
		/// </summary>
		int FramesPerSecond
		{ get; set; }

		/// <summary>
		/// Converts time to a frame index.
		/// </summary>
		/// <param name="time"> Specifies the time. </param>
		/// <returns> A frame index. </returns>
		int TimeToFrameIndex(int time);

		/// <summary>
		/// Converts a frame index to time.
		/// </summary>
		/// <param name="frameIndex">  Specifies the frame index. </param>
		/// <returns> A time. </returns>
		int FrameIndexToTime(int frameIndex);
	}

	/// <summary>
	/// Defines Jpeg2k progression order.
	/// </summary>
	public enum Jpeg2kProgressionOrder : int
	{
		/// <summary>
		/// LRCP progression. 
		/// </summary>
		Lrcp = 0,
		/// <summary>
		/// RLCP progression. 
		/// </summary>
		Rlcp = 1,
		/// <summary>
		/// RPCL progression.
		/// </summary>
		Rpcl = 2,
		/// <summary>
		/// PCRL progression.
		/// </summary>
		Pcrl = 3,
		/// <summary>
		/// CPRL progression.
		/// </summary>
		Cprl = 4,
#pragma warning disable
		ResolutionScalable = Rlcp,
		/// <summary>
		/// This is an alias that equals Lrcp (0), which is also the default value of the enum.
		/// ToString on 0 may return either name.
		/// </summary>
		RateScalable = Lrcp,
#pragma warning restore
	}
}

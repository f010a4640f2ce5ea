using System;
using System.Drawing;

namespace Dalrivex.GraphicsMill.Codecs {
   /// <summary>
   /// BMP frame class.
   /// </summary>
   public sealed class BmpFrame : Frame    {

      /// <summary>
      /// False until the compression is set or read from the file; while false, reading
      /// _Compression asks the format reader to fill it in.
      /// </summary>
      bool m_bComressionTypeLoaded;
      CompressionType m_enCompressionType;

      #region Constructors
      // -----------------------------------------------------------------------
      // Constructor: BmpFrame( FormatReader reader, int index )
      // -----------------------------------------------------------------------
      internal BmpFrame( FormatReader reader, int index ) :
         base( reader, index )
      {
      }

      // -----------------------------------------------------------------------
      // Constructor: BmpFrame( Bitmap bitmap, CompressionType compression )
      // -----------------------------------------------------------------------
      /// <summary>
      /// Constructs an object, sets the specified bitmap and compression type.
      /// </summary>
      /// <param name="bitmap">Bitmap to set.</param>
      /// <param name="compression">Compression type to set.</param>
      public BmpFrame( Bitmap bitmap, CompressionType compression ) :
         base( bitmap )
      {
         _Compression = compression;
      }

      // -----------------------------------------------------------------------
      // Constructor: BmpFrame( CompressionType compression )
      // -----------------------------------------------------------------------
      /// <summary>
      /// Constructs an object, sets the specified compression type.
      /// </summary>
      /// <param name="compression">Compression type to set.</param>
      public BmpFrame( CompressionType compression )
      {
         _Compression = compression;
      }

      // -----------------------------------------------------------------------
      // Constructor: BmpFrame()
      // -----------------------------------------------------------------------
      /// <summary>
      /// Constructs an object, sets bitmap property to null.
      /// </summary>
      public BmpFrame()
      {
         // A frame built without a reader has nothing to load from, so it starts with the flag set
         // and no compression.
         m_bComressionTypeLoaded = true;
         m_enCompressionType = CompressionType.None;
      }

      #endregion // Constructors

      // -----------------------------------------------------------------------
      // Property: Compression
      // -----------------------------------------------------------------------
      /// <summary>
      /// Gets or sets compression type used for frame.
      /// </summary>
      public CompressionType Compression
      {
         get
         {
            // The public accessors take the frame lock; internal callers use _Compression directly
            // and are expected to hold the lock already.
            Lock();
            try { return _Compression; }
            finally { Unlock(); }
         }
         set
         {
            Lock();
            try { _Compression = value; }
            finally { Unlock(); }
         }
      }

      internal CompressionType _Compression
      {
         get
         {
            // Lazy load: only frames built from a reader reach this branch, since every other
            // constructor sets the flag through the setter or directly.
            if( m_bComressionTypeLoaded == false )
            {
               // The cast assumes a frame made from a reader was made by a BmpReader; any other
               // reader type throws InvalidCastException here.
               BmpReader rdr = (BmpReader)m_pFormatReader;
               rdr._FrameLoadCompression( this );
            }

            // The reader is expected to store the loaded value before this returns, typically
            // through the setter, which also sets the loaded flag.
            return m_enCompressionType;
         }
         set
         {
            // ValidateEnum only rejects values outside CompressionType; the switch then narrows
            // them to the two the bitmap format can hold.
            Validator.ValidateEnum(
               "compression",
               typeof( CompressionType ),
               value
            );
            switch( value )
            {
               case CompressionType.None:
               case CompressionType.Rle:
                  m_enCompressionType = value;
                  // Setting the flag here means a value assigned before the first read is never
                  // overwritten by a later load from the file.
                  m_bComressionTypeLoaded = true;
                  break;
               default:
                  throw new System.ArgumentException(
                     "The compression type you specified is not supported by bitmap format.",
                     "compression"
                  );
            }
         }
      }

      // -----------------------------------------------------------------------
      // Method: CreateEmptyEncoderOptions
      // -----------------------------------------------------------------------
      /// <summary>
      /// Create empty bmp encoder options.
      /// </summary>
      /// <returns>BmpEncoderOptions instance.</returns>
      protected internal sealed override IEncoderOptions CreateEmptyEncoderOptions()
      {
         return new BmpEncoderOptions();
      }

      // -----------------------------------------------------------------------
      // Method: OnImportEncoderOptions
      // -----------------------------------------------------------------------
      /// <summary>
      /// Imports BMP encoding options.
      /// </summary>
      /// <param name="options">IEncoderOptions object.</param>
      /// <exception cref="System.ArgumentNullException"><i>options</i> is null.</exception>
      protected internal sealed override void OnImportEncoderOptions( IEncoderOptions options )
      {
         if( options == null )
            throw new System.ArgumentNullException( "options" );

         // A non-BMP options object throws InvalidCastException instead of being ignored.
         BmpEncoderOptions opt = (BmpEncoderOptions)options;

         base.OnImportEncoderOptions( opt );
         // The base options are imported first, so a rejected compression value throws only after
         // they have been applied.
         _Compression = opt.Compression;
      }

      // -----------------------------------------------------------------------
      // Method: OnExportEncoderOptions
      // -----------------------------------------------------------------------
      /// <summary>
      /// Exports BMP encoding options.
      /// </summary>
      /// <param name="options">IEncoderOptions object.</param>
      /// <exception cref="System.ArgumentNullException"><i>options</i> is null.</exception>
      protected internal sealed override void OnExportEncoderOptions( IEncoderOptions options )
      {
         if( options == null )
            throw new System.ArgumentNullException( "options" );

         BmpEncoderOptions opt = (BmpEncoderOptions)options;

         // Reading _Compression here may trigger the lazy load from the reader.
         opt.Compression = _Compression;
      }
   }
}

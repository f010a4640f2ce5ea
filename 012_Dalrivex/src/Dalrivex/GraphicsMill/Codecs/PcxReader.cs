namespace Dalrivex.GraphicsMill.Codecs
{
   using System;

   /// <summary>
   /// Represents a PCX format reader class.
   /// </summary>
   /// <example>
   /// <code lang="CS">
   /// using System;
   /// using Dalrivex.GraphicsMill;
   /// using Dalrivex.GraphicsMill.Codecs;
   ///
   /// class PcxTest
   /// {
   ///    [STAThread]
   ///     static void Main()
   ///     {
   ///         Bitmap image = new Bitmap(@"..\..\..\..\..\..\Images\chat.pcx");
   ///         image.SaveJpeg(@"..\..\..\..\..\..\Images\chat.pcx.jpg", new JpegEncoderParams(80, JpegProgression.Progressive));
   ///     }
   /// }
   /// </code>
   /// </example>
   public sealed class PcxReader : FormatReader
   {
      /// <summary>
      /// Returns a copy of this object.
      /// </summary>
      /// <returns>Copy of this object</returns>
      public sealed override object Clone()
      {
         // The copy is a fresh reader built with the default constructor; nothing from this
         // instance is carried over.
         object clone = new PcxReader();
         return clone;
      }

      /// <summary>
      /// Returns pcx frame object
      /// </summary>
      /// <param name="index">Index of frame</param>
      /// <returns>IFrame</returns>
      protected internal sealed override IFrame OnFrameLoad(int index)
      {
         // Each call creates a new PcxFrame bound to this reader, so repeated loads of the same
         // index give separate frame objects.
         IFrame frame = new PcxFrame(this, index);
         return frame;
      }
   }
}

/*
 * Wraps a file stream so that, on first disposal, a file left empty is deleted once the stream
 * closes.
 */
using System.IO;
using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill
{
   internal class FileStream : System.IO.FileStream
   {
      protected bool m_bDisposed;


      public FileStream( string fileName, FileMode fileMode, FileAccess fileAccess )
         : base( fileName, fileMode, fileAccess )
      {
         m_bDisposed  = false;
      }

      protected override void Dispose( [MarshalAs( UnmanagedType.U1 )] bool bDisposing )
      {
         if( !m_bDisposed )
         {
            string name;
            long length;

            m_bDisposed  = true;

            name     = (string)( Name.Clone() );
            // Length is read before base disposal, which closes the stream; deletion waits until
            // the file is closed.
            length   = Length;

            base.Dispose( bDisposing );

            if( length == 0 )
            {
               File.Delete( name );
            }
         }
      }
   }
}

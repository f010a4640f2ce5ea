/*
 * Holds plain data about a stored image: its storage id, pixel width and height, name, page index
 * and whether it is vector.
 */
using System.Drawing;

namespace Dalrivex.DesignAtoms.Model.Items
{
  public class ImageMetaData
  {
    public class ImageSize
    {
      public int Width;
      public int Height;
      
      public ImageSize(Size size)
      {
        Width = size.Width;
        Height = size.Height;
      }
    }

    public string StorageId;
    public ImageSize Size;
    public string Name;
    public int PageIndex;
    public bool IsVector;
  }
}

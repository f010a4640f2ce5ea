/*
 * Web-backed file storage for SVG resources. Put copies a file into the public cache, re-encoding
 * formats outside the accepted list as PNG, and returns the cache-relative path. Get resolves a
 * URI back to a cached file and opens it for reading.
 */
using System;
using System.Linq;
using Dalrivex.Svg;
using System.IO;
using System.Web;
using System.Web.UI;
using Dalrivex.GraphicsMill.AjaxControls.VectorObjects;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects.Svg
{
  public class WebFileStorage : IFileStorage
  {
#region IFileStorage Members

    public string Put(string fileName)
    {
      IFileCache fc = FileCache.GetInstance();

      // The extension check is case-sensitive, so ".JPG" is not matched and the file is re-encoded
      // as PNG.
      string ext = Path.GetExtension(fileName);
      string resultUri;
      if(IsSupportedInWeb(ext))
      {
        resultUri = fc.GetPublicTempFileName(ext);
        File.Copy(fileName, fc.GetAbsolutePublicCachePath(resultUri));

        return fc.GetRelativePublicCachePath(resultUri);
      }
      else
      {
        // Decodes with the imaging library and saves under a new ".png" temp name.
        resultUri = fc.GetPublicTempFileName(".png");
        using(var bitmap = new GraphicsMill.Bitmap(fileName))
          bitmap.Save(fc.GetAbsolutePublicCachePath(resultUri));
        return fc.GetRelativePublicCachePath(resultUri);
      }
    }

    private bool IsSupportedInWeb(string ext)
    {
      return (new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp" }).Contains(ext);
    }

    public Stream Get(string uriStr)
    {
      // Relative URIs are resolved against the current request URL, so this needs an active
      // HttpContext.
      Uri uri = new Uri(HttpContext.Current.Request.Url,uriStr);
      string id;
      // Without a query, the file name is the last path segment, for example "cache/abc.png" gives
      // "abc.png". With a query, the "id" value is used, and GetFileName drops any directory part
      // of it.
      if (String.IsNullOrEmpty(uri.Query))
      {
        id = Path.GetFileName(uriStr);
      }
      else
      {
        id = System.Web.HttpUtility.ParseQueryString(uri.Query)["id"];
        if (id != null)
          id = Path.GetFileName(id);
      }
      id = FileCache.GetInstance().GetAbsolutePublicCachePath(id);
      return File.OpenRead(id);
    }

#endregion
  }
}

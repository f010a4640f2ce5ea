/*
 * Image vector object whose JSON state goes through PsdImageVObjectData instead of the base data
 * class, and which also carries OriginalPrivateCacheFileName.
 */
using Dalrivex.GraphicsMill.Transforms;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
  public class PsdImageVObject: ImageVObject
  {
    public override string Data
    {
      get
      {
        PsdImageVObjectData vodata = new PsdImageVObjectData(this);
        return (new System.Web.Script.Serialization.JavaScriptSerializer()).Serialize(vodata);
      }
      set
      {
        System.Web.Script.Serialization.JavaScriptSerializer jsSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
        PsdImageVObjectData vodata = jsSerializer.Deserialize<PsdImageVObjectData>(value);
        vodata.ApplyState(this);
      }
    }

    public override VObjectData GetVObjectData()
    {
      return new PsdImageVObjectData(this);
    }

    /// <summary>
    /// A plain stored string; no logic in this class reads it.
    /// </summary>
    public string OriginalPrivateCacheFileName { get; set; }
 
  }
}

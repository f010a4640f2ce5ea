/*
 * JSON snapshot of a PsdTextVObject: the base text state plus the Original values, the original
 * text and the CustomFont flag, under short property names. ApplyState copies them back onto an
 * object.
 */
using System;
using Dalrivex.GraphicsMill.Transforms;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
  public  class PsdTextVObjectData:TextVObjectData
  {

    /// <summary>
    /// Parameterless constructor for the JSON deserialiser.
    /// </summary>
    public PsdTextVObjectData():base()
    {
    }

    public PsdTextVObjectData(PsdTextVObject obj) : base(obj)
    {
      OB = obj.OriginalBold;
      OFN = obj.OriginalFontName;
      OFS = obj.OriginalFontSize;
      OI = obj.OriginalItalic;
      OU = obj.OriginalUnderline;
      OW = obj.OriginalWeight;
      OA = obj.OriginalAlignment;
      CF = obj.CustomFont;
      OT = obj.OriginalText;
    }

    public override void ApplyState(VObject obj)
    {
      // Throws InvalidCastException if given any other VObject type.
      PsdTextVObject o = (PsdTextVObject)obj;
      // CustomFont is set before base.ApplyState runs, so the flag is already in place when the
      // base text state reaches the object; the Original values are set after it.
      o.CustomFont = CF;
      base.ApplyState(obj);
      o.OriginalBold = OB;
      o.OriginalFontName = OFN;
      o.OriginalFontSize = OFS;
      o.OriginalItalic = OI;
      o.OriginalUnderline = OU;
      o.OriginalWeight = OW;
      o.OriginalAlignment = OA;
      o.OriginalText = OT;
    }

    public TextAlignment OA
    {
      get;
      set;
    }

    public bool OB
    {
      get;
      set;
    }

    public string OFN
    {
      get;
      set;
    }


    public float OFS
    {
      get;
      set;
    }

    public bool OI
    {
      get;
      set;
    }

    public bool OU
    {
      get;
      set;
    }

    public int OW
    {
      get;
      set;
    }

    public string OT
    {
      get;
      set;
    }

    public Boolean CF
    {
      get;
      set;
    }
  }
}

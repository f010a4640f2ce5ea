// Stand-in for the Dalrivex.ZintNetFork package (a fork of the ZintNet barcode library), which is not served: the option enums the design core sets.
namespace ZintNet
{
    public enum Symbology
    {
        DATABAR
    }

    public enum EncodingMode
    {
        Standard,
        GS1
    }

    public enum TextAlignment
    {
        Center,
        Left,
        Right
    }

    public enum TextPosition
    {
        Below,
        Above
    }
}

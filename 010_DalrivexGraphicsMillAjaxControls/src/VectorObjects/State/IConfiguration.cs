namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects.State
{
    /// <summary>
    /// A design configuration made by a ConfigFactoryMethod.
    /// </summary>
    public interface IConfiguration
    {
    }
}

namespace Dalrivex.DesignEditor.Code.IframeApiModel
{
    /// <summary>
    /// Name has both a setter and a getter so the component can be renamed after it is created.
    /// </summary>
    public interface IModelComponent
    {
        string Name { set; get; }
    }
}

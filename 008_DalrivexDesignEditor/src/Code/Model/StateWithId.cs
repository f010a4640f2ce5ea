namespace Dalrivex.DesignEditor.Code.Model
{
    /// <summary>
    /// A state together with the id it is (or is to be) stored under.
    /// </summary>
    public class StateWithId
    {
        public SpState State { get; set; }
        public string StateId { get; set; }
    }
}

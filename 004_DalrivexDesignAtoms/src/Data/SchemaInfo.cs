/*
 * Row recording one applied schema version; the highest Version is current.
 */
namespace Dalrivex.DesignAtoms.Data
{
    public class SchemaInfo
    {
        public int Id { get; set; }
        public int Version { get; set; }
    }
}

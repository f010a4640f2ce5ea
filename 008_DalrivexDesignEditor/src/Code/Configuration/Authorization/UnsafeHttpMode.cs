/*
 * Three-way setting whose first member, Default, is the zero value and so equals
 * default(UnsafeHttpMode).
 */
namespace Dalrivex.DesignEditor.Code.Configuration.Authorization
{
    public enum UnsafeHttpMode
    {
        Default,
        Enabled,
        Disabled,
    }
}

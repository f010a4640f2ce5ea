/*
 * Five modes, with Default first and therefore the enum's zero value.
 */
namespace Dalrivex.ImageUploader
{
    public enum DebugScriptMode
    {
        Default,

        Popup,

        Console,

        Alert,

        Disabled
    }
}

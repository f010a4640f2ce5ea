/*
 * Enums used as request options; the first member of each (Name, Name and Whole) is its zero value
 * and so default(T).
 */
namespace Dalrivex.DesignEditor.Code.Controllers
{
    public enum FileOrderBy
    {
        Name,
        Date,
        Size,
        Extension,
    }

    public enum FolderOrderBy
    {
        Name,
        Date,
    }

    public enum RequestDataMode
    {
        Whole,
        First,
        Rest,
    }
}

/*
 * Maps a user id, and for a single state also a state id and file extension, to storage folder and
 * file paths; GetStateFileCachePath takes no user at all.
 */
namespace Dalrivex.DesignEditor.Code
{
    public interface IUserDataPathResolver
    {
        string GetStateFolderPath(string userId);

        string GetStatePath(string userId, string stateId, string extension);

        string GetImageFolderPath(string userId);

        string GetUserFolderPath(string userId);
        
        string GetStateFileCachePath();
    }
}

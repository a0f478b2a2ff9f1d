/*
 * Reports revert settings for editor and runtime separately, and captures state as a RevertInfo
 * array.
 */
namespace CinemaDirector.Helpers {
    interface IRevertable {
        RevertMode EditorRevertMode { get; set; }
        RevertMode RuntimeRevertMode { get; set; }
        RevertInfo[] CacheState();
    }
}

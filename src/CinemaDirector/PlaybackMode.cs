/*
 * Playback settings; not a Flags enum, so RuntimeAndEdit is its own value.
 */
namespace CinemaDirector {
    public enum PlaybackMode {
        Disabled,
        Runtime,
        EditMode,
        RuntimeAndEdit
    }
}

/*
 * Two revert choices; the default value, 0, is Revert.
 */
namespace CinemaDirector {
    public enum RevertMode {
        Revert,
        Finalize
    }
}

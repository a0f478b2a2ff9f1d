/*
 * Delegate for the end of a shot, taking a sender and ShotEventArgs.
 */
namespace CinemaDirector {
    public delegate void ShotEndsEventHandler(object sender, ShotEventArgs e);
}

/*
 * Delegate for the start of a shot, taking a sender and ShotEventArgs.
 */
namespace CinemaDirector {
    public delegate void ShotBeginsEventHandler(object sender, ShotEventArgs e);
}

/*
 * Event delegate for cutscene notifications, taking a sender and CutsceneEventArgs.
 */
namespace CinemaDirector {
    public delegate void CutsceneHandler(object sender, CutsceneEventArgs e);
}

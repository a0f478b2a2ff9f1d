/*
 * Five track genres from GlobalTrack at 0 to ShotTrack at 4.
 */
namespace CinemaDirector {
    public enum TimelineTrackGenre {
        GlobalTrack,
        ActorTrack,
        MultiActorTrack,
        CharacterTrack,
        ShotTrack,
    }
}

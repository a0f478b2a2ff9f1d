/*
 * Kinds of cutscene items; a plain enum numbered from ActorItem at 0 to ComponentItem at 8.
 */
namespace CinemaDirector {
    public enum CutsceneItemGenre {
        ActorItem,
        AudioClipItem,
        CameraShot,
        CurveClipItem,
        GlobalItem,
        MecanimItem,
        MultiActorCurveClipItem,
        TransformItem,
        ComponentItem
    }
}

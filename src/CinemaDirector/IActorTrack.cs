/*
 * Interface for tracks that expose one actor as a read-only Transform.
 */
using UnityEngine;

namespace CinemaDirector {
    public interface IActorTrack {
        Transform Actor { get; }
    }
}

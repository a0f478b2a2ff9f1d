/*
 * Interface for tracks that expose several actors as a read-only Transform list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CinemaDirector {
    public interface IMultiActorTrack {
        List<Transform> Actors { get; }
    }
}

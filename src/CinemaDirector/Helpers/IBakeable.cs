/*
 * Interface for types with a parameterless Bake operation that returns nothing.
 */
namespace CinemaDirector.Helpers {
    interface IBakeable {
        void Bake();
    }
}

/*
 * Pairs a settable CanOptimize flag with an Optimize method that returns nothing.
 */
namespace CinemaDirector {
    interface IOptimizable {
        bool CanOptimize { get; set; }
        void Optimize();
    }
}

/*
 * Ways to start; the default is OnStart, and None comes last at 3.
 */
namespace CinemaDirector {
    public enum StartMethod {
        OnStart,
        OnTrigger,
        OnTriggerStayAndButtonDown,
        None
    }
}

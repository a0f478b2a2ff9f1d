/*
 * Property change kinds numbered implicitly: ForceUpdate as 0, Update as 1.
 */
namespace Jackpot {
    public enum PropertyChangedEventKind {
        ForceUpdate, Update
    }
}

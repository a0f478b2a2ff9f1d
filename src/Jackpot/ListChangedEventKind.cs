/*
 * List change kinds numbered implicitly, ForceUpdate as 0 through Edit as 4.
 */
namespace Jackpot {
    public enum ListChangedEventKind {
        ForceUpdate, Update, Add, Remove, Edit
    }
}

/*
 * Dictionary change kinds numbered implicitly, ForceUpdate as 0 through Edit as 4.
 */
namespace Jackpot {
    public enum DictionaryChangedEventKind {
        ForceUpdate, Update, Add, Remove, Edit
    }
}

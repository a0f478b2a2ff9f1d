/*
 * PlayerPrefs change kinds numbered implicitly: Update 0, Delete 1, DeletedAll 2.
 */
namespace Jackpot {
    public enum PlayerPrefsChangedEventKind {
        Update, Delete, DeletedAll
    }
}

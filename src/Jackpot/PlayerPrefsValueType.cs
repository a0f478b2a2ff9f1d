/*
 * PlayerPrefs value kinds: Undefined as 0, then int, float and string.
 */
namespace Jackpot {
    public enum PlayerPrefsValueType {
        Undefined, IntValue, FloatValue, StringValue
    }
}

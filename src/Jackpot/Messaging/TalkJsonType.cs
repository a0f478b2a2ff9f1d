/*
 * Talk JSON payload kinds: Talk as 1, Stamp as 2; no member is 0.
 */
namespace Jackpot.Messaging {
    public enum TalkJsonType {
        Talk = 0x01,
        Stamp = 0x02
    }
}

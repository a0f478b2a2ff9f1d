/*
 * Talk outcomes numbered implicitly: Success as 0, NgwordCheckError as 1.
 */
namespace Jackpot.Messaging {
    public enum TalkResultType {
        Success,
        NgwordCheckError
    }
}

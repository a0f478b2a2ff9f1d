/*
 * Messaging error codes: small values 0 to 5 for unknown, disconnect, send, login, talk and
 * mark-read failures, then codes grouped by thousands, 1000s general and maintenance, 2000s user,
 * 3000s channel, 4000s talk, 5000s stamp, 8000s reaction.
 */
namespace Jackpot.Messaging {
    public enum MessagingErrorKind {
        UnknownError = 0, DisConnected = 1, SendException = 2, LoginFailed = 3, TalkFailed = 4, MarkLastReadTalk = 5,
        Error = 1001, InvalidRequestParameter = 1002, InvalidAppId = 1003, Maintenance = 1004,
        InvalidUserId = 2001, AuthenticationError = 2002, BanUser = 2003,
        InvalidChannelId = 3001, NotJoinChannel = 3002, ClosedChannel = 3003, ReadOnlyChannel = 3004, JoinedChannel = 3005, CanNotJoinChannel = 3006, CanNotLeaveChannel = 3007,
        InvalidTalkId = 4001, OversizeMessage = 4002,
        NotFoundStamp = 5001, UnusableStamp = 5002, UnusablePeriodStamp = 5003,
        NotFoundReactionId = 8001, AlreadyReactioned = 8002
    }
}

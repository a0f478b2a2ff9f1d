/*
 * Callback receiving a user id and an array of channel ids on a WsClose notice.
 */
namespace Jackpot.Messaging {
    public delegate void ReceiveWsCloseDelegate(string userId, string[] channelIds);
}

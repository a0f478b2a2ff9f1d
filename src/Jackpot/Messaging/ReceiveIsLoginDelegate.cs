/*
 * Callback receiving the id string of a user in a login notice.
 */
namespace Jackpot.Messaging {
    public delegate void ReceiveIsLoginDelegate(string userId);
}

/*
 * Callback receiving a MessagingError that the server reported.
 */
namespace Jackpot.Messaging {
    public delegate void ReceiveServerErrorDelegate(MessagingError error);
}

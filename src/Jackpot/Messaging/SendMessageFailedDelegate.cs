/*
 * Callback receiving the MessagingError when sending a message fails.
 */
using Jackpot.Messaging;

namespace Jackpot.Messaging {
    public delegate void SendMessageFailedDelegate(MessagingError error);
}

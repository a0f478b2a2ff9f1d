/*
 * Callback receiving a Channel and the list of users removed from it.
 */
using System.Collections.Generic;

namespace Jackpot.Messaging {
    public delegate void ReceiveDeleteChannelUserDelegate(Channel channel, List<User> users);
}

/*
 * Callback receiving a Channel and the list of users added to it.
 */
using System.Collections.Generic;

namespace Jackpot.Messaging {
    public delegate void ReceiveAddChannelUserDelegate(Channel channel, List<User> users);
}

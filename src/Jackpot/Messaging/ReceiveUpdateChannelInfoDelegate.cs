/*
 * Callback receiving a list of Channel objects with updated channel info.
 */
using System.Collections.Generic;

namespace Jackpot.Messaging {
    public delegate void ReceiveUpdateChannelInfoDelegate(List<Channel> list);
}

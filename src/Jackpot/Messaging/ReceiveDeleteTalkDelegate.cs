/*
 * Callback receiving a list of Channel objects for deleted talks.
 */
using System.Collections.Generic;

namespace Jackpot.Messaging {
    public delegate void ReceiveDeleteTalkDelegate(List<Channel> list);
}

/*
 * Callback receiving a list of Channel objects as the unread count result.
 */
using System.Collections.Generic;

namespace Jackpot.Messaging {
    public delegate void GetUnreadCountFinishedDelegate(List<Channel> channels);
}

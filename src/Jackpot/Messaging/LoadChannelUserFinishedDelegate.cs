/*
 * Callback receiving a list of Channel objects after channel users load.
 */
using System.Collections.Generic;

namespace Jackpot.Messaging {
    public delegate void LoadChannelUserFinishedDelegate(List<Channel> channels);
}

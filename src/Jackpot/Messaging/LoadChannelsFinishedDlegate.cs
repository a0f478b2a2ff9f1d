/*
 * Callback receiving the list of Channel objects that was loaded.
 */
using System.Collections.Generic;

namespace Jackpot.Messaging {
    public delegate void LoadChannelsFinishedDlegate(List<Channel> list);
}

/*
 * Callback receiving a list of Channel objects as the login count result.
 */
using System.Collections.Generic;

namespace Jackpot.Messaging {
    public delegate void GetLoginCntFinishedDelegate(List<Channel> channels);
}

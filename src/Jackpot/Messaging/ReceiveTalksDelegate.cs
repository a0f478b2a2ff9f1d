/*
 * Callback receiving a list of incoming Talk objects.
 */
using System.Collections.Generic;

namespace Jackpot.Messaging {
    public delegate void ReceiveTalksDelegate(List<Talk> list);
}

/*
 * Callback receiving a list of updated Stamp objects.
 */
using System.Collections.Generic;

namespace Jackpot.Messaging {
    public delegate void ReceiveUpdateStampDelegate(List<Stamp> list);
}

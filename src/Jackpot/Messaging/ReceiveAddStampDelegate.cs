/*
 * Callback receiving a user id string and a list of added Stamp objects.
 */
using System.Collections.Generic;

namespace Jackpot.Messaging {
    public delegate void ReceiveAddStampDelegate(string userId, List<Stamp> stamps);
}

/*
 * Callback receiving the list of Reaction objects that was fetched.
 */
using System.Collections.Generic;

namespace Jackpot.Messaging {
    public delegate void GetReactionFinishedDelegate(List<Reaction> reactions);
}

/*
 * Callback given a talk id, its channel id and the reactions list after adding.
 */
using System.Collections.Generic;

namespace Jackpot.Messaging {
    public delegate void AddReactionFinishedDelegate(long talkId, string channelId, List<Reaction> reactions);
}

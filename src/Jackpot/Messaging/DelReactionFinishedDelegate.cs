/*
 * Callback given a talk id, its channel id and the reactions list after deleting.
 */
using System.Collections.Generic;

namespace Jackpot.Messaging {
    public delegate void DelReactionFinishedDelegate(long talkId, string channelId, List<Reaction> reactions);
}

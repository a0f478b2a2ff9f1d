/*
 * Callback receiving the resulting Talk once a talk request finishes.
 */
namespace Jackpot.Messaging {
    public delegate void TalkFinishedDelegate(Talk talk);
}

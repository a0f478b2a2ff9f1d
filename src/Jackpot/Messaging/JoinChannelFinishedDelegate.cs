/*
 * Callback receiving the Channel that a finished join produced.
 */
namespace Jackpot.Messaging {
    public delegate void JoinChannelFinishedDelegate(Channel channel);
}

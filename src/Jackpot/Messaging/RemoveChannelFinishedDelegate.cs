/*
 * Callback receiving the Channel that a finished removal produced.
 */
namespace Jackpot.Messaging {
    public delegate void RemoveChannelFinishedDelegate(Channel channel);
}

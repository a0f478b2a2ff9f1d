/*
 * Callback receiving an array of id strings of deleted stamps.
 */
namespace Jackpot.Messaging {
    public delegate void ReceiveDeleteStampDelegate(string[] delStampIds);
}

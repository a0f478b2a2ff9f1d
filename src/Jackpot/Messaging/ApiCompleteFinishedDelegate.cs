/*
 * Callback receiving a name string when an API call completes.
 */
namespace Jackpot.Messaging {
    public delegate void ApiCompleteFinishedDelegate(string name);
}

/*
 * Callback receiving a tester flag and a long virtual time offset.
 */
namespace Jackpot.Messaging {
    public delegate void GetTesterInfoFinishedDelegate(bool isTester, long virtualtimeOffset);
}

/*
 * Parameterless callback signature ConnectFinishedDelegate, run when connecting finishes.
 */
namespace Jackpot.Messaging {
    public delegate void ConnectFinishedDelegate();
}

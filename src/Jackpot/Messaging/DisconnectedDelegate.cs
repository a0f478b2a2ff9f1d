/*
 * Parameterless callback signature for a disconnection.
 */
namespace Jackpot.Messaging {
    public delegate void DisconnectedDelegate();
}

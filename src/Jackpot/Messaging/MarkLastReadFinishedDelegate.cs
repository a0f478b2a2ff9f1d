/*
 * Parameterless callback run when marking the last read talk finishes.
 */
namespace Jackpot.Messaging {
    public delegate void MarkLastReadTalkFinishedDelegate();
}

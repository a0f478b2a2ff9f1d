/*
 * Contract for handling a LoggerReport through its single HandleLog method.
 */
namespace Jackpot {
    public interface ILoggerHandler {
        void HandleLog(LoggerReport report);
    }
}

/*
 * Executor contract over a Context subtype T: CanExecute tests a context and Execute acts on it.
 */
namespace Jackpot {
    public interface IContextExecutor<T> where T : Context {
        bool CanExecute(T context);
        void Execute(T context);
    }
}

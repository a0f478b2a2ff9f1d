/// <summary>
/// Command execution results; the default value, 0, is Succ.
/// </summary>
public enum UsCmdExecResult
{
    Succ,
    Failed,
    HandlerNotFound
}

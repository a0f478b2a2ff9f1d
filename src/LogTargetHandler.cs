/// <summary>
/// Event-style delegate taking a sender and LogEventArgs, with no return value.
/// </summary>
public delegate void LogTargetHandler(object sender, LogEventArgs args);

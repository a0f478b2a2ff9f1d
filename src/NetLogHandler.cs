/// <summary>
/// Log delegate with a format string; params lets callers pass values without building an array.
/// </summary>
public delegate void NetLogHandler(string fmt, params object[] args);

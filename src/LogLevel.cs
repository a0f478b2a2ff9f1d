/// <summary>
/// Log levels in the order Error 0, Warning 1 and Info 2.
/// </summary>
public enum LogLevel {
    Error,
    Warning,
    Info
}

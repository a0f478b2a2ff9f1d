/// <summary>
/// Delegate handling an eNetCmd with its UsCmd and returning a bool.
/// </summary>
public delegate bool UsCmdHandler(eNetCmd cmd, UsCmd c);

/// <summary>
/// Two request kinds; the default value, 0, is Ordinary.
/// </summary>
public enum ResourceRequestType
{
    Ordinary,
    Async,
}

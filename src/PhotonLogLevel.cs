/// <summary>
/// Log verbosity choices from ErrorsOnly at 0 to Full at 2.
/// </summary>
public enum PhotonLogLevel
{
    ErrorsOnly, 
    Informational, 
    Full
}

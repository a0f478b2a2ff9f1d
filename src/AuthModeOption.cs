/// <summary>
/// Authentication choices; the default value is Auth, the first member.
/// </summary>
public enum AuthModeOption {
    Auth,
    AuthOnce,
    AuthOnceWss
}

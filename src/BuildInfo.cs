/// <summary>
/// Build identity as compile-time constants, a job name string and build number 7, inlined into
/// callers.
/// </summary>
public static class BuildInfo
{
    public const string JOB_NAME = "Build_Android_Release_Master_Production_NoSign";
    public const int BUILD_NUMBER = 7;
}

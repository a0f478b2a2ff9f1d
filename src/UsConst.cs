/*
 * Two adjacent ports, 39980 and 39981, and version parts that read as 0.1.0.
 */
using System;

public static class UsConst
{
    public const Int32 ServerPort = 39980;
    public const Int32 SimpleServerPort = 39981;
    public const Int32 VersionMajor = 0;
    public const Int32 VersionMinor = 1;
    public const Int32 VersionPatch = 0;
}

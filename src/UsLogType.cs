/*
 * Log types in the order Error, Assert, Warning, Log and Exception.
 */
using System;

public enum UsLogType
{
    Error,
    Assert,
    Warning,
    Log,
    Exception
}

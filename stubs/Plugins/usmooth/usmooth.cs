// Stand-in for the usmooth profiler's types named by src/Us*.cs and the log handlers
// (UsCmd, eNetCmd, LogEventArgs). Nothing in the game sends or receives a command.
using System;

public class UsCmd
{
}

public enum eNetCmd
{
}

public class LogEventArgs : EventArgs
{
}

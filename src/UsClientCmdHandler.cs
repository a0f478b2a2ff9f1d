/*
 * Delegate handling a client's command, given its id, an eNetCmd and a UsCmd, and returning a
 * bool.
 */
using System;

public delegate bool UsClientCmdHandler(String clientID, eNetCmd cmd, UsCmd c);

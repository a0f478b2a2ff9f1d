/*
 * Delegate handling a client console command, given its id and the argument strings, and returning
 * a bool.
 */
using System;

public delegate bool UsvClientConsoleCmdHandler(String clientID, String[] args);

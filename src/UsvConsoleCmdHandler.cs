/*
 * Delegate handling a console command given as argument strings and returning a bool.
 */
using System;

public delegate bool UsvConsoleCmdHandler(String[] args);

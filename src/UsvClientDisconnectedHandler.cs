/*
 * Delegate that receives the id of a disconnected client and returns nothing.
 */
using System;

public delegate void UsvClientDisconnectedHandler(String clientID);

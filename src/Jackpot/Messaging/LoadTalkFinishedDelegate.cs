/*
 * Callback receiving loaded Channel objects together with an isFuture flag.
 */
using System.Collections.Generic;

namespace Jackpot.Messaging {
    public delegate void LoadTalksDelegate(List<Channel> list, bool isFuture);
}

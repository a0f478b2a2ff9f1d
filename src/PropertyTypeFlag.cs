/*
 * Flags byte where GameAndActor combines both bits into 0x03, so a bitwise AND tests each part.
 */
using System;

[Flags]
public enum PropertyTypeFlag : byte
{
    None = 0x00,
    Game = 0x01,
    Actor = 0x02,
    GameAndActor = Game | Actor
}

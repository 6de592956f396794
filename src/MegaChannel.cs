/*
 * Serializable enum naming the four channels: red, green, blue and alpha.
 */
using System;

[Serializable]
public enum MegaChannel
{
    Red,
    Green,
    Blue,
    Alpha
}

/*
 * Serializable enum with three choices: Offset, Scale, or Both together.
 */
using System;

[Serializable]
public enum MegaAlter
{
    Offset,
    Scale,
    Both
}

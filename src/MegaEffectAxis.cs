/*
 * Serializable enum naming X, Y, or both together as XY.
 */
using System;

[Serializable]
public enum MegaEffectAxis
{
    X,
    Y,
    XY
}

/*
 * Serializable enum: single axes, axis pairs, all three, or None.
 */
using System;

[Serializable]
public enum MegaAffect
{
    X,
    Y,
    Z,
    XY,
    XZ,
    YZ,
    XYZ,
    None
}

/*
 * Serializable enum with three values: X, Y, and XY together.
 */
using System;

[Serializable]
public enum BallControlType
{
    X,
    Y,
    XY
}

/*
 * Serializable enum of six ball states, from idle through slingshot drag.
 */
using System;

[Serializable]
public enum BallState
{
    idleMode,
    dragMode,
    moveMode,
    parachute,
    slingshot,
    slingshotDrag
}

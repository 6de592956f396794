/*
 * Serializable enum of three deform types: Old, RayCast and NearPoint.
 */
using System;

[Serializable]
public enum MegaDeformType
{
    Old,
    RayCast,
    NearPoint
}

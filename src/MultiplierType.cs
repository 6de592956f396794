using System;

/// <summary>
/// Axis along which BallManager pushes its copy balls apart: x or y.
/// </summary>
[Serializable]
public enum MultiplierType
{
    xMultiply,
    yMultiply
}

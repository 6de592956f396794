/*
 * Serializable enum with two blend modes: Replace and Additive.
 */
using System;

[Serializable]
public enum MegaBlendAnimMode
{
    Replace,
    Additive
}

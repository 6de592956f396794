/*
 * Serializable enum offering two image formats to choose from: Tga and Jpg.
 */
using System;

[Serializable]
public enum IMGFormat
{
    Tga,
    Jpg
}

/*
 * Serializable enum of three levels: none, limited and total.
 */
using System;

[Serializable]
public enum InteractionLimit
{
    none,
    limited,
    total
}

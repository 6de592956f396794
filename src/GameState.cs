/*
 * Serializable enum of three game states: normal, pause and gameClear.
 */
using System;

[Serializable]
public enum GameState
{
    normal,
    pause,
    gameClear
}

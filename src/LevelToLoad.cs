/*
 * Selects which level to load: next, current, or by index.
 */
using UnityEngine;

internal enum LevelToLoad
{
    NextLevel,
    ThisLevel,
    LevelByIndex
}

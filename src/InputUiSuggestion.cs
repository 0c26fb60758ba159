/*
 * Internal enum listing the two input hint kinds, Wasd and Interact.
 */
using UnityEngine;

internal enum InputUiSuggestion
{
    Wasd,
    Interact
}

/*
 * Names six block kinds as enum values, Regular first at zero.
 */
using UnityEngine;

public enum BlockTypes
{
    Regular,
    Ladder,
    Heavy,
    Scaffold,
    Fragile,
    Spring,
}

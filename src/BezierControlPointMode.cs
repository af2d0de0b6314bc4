/*
 * Three control-point modes, Free, Aligned and Mirrored, stored as ints 0, 1 and 2.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public enum BezierControlPointMode
{
    Free,
    Aligned,
    Mirrored
}

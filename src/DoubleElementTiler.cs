/*
 * Declares an element tiler subclass that adds nothing to its base.
 */
using UnityEngine;

public class DoubleElementTiler : ElementTiler
{
}

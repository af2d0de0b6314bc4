/*
 * Chooses which dimension is derived from the other when scaling by aspect.
 */
using UnityEngine;

public enum AspectScaleMethod {
	WidthFromHeight,
	HeightFromWidth
}

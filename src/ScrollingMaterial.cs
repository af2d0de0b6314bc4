/*
 * A material with a scroll direction and speed; equal field values make equal dictionary keys.
 */
using UnityEngine;

public struct ScrollingMaterial
{
	public Material material;
	public Vector2 direction;
	public float speed;

	public ScrollingMaterial(Material mat, Vector2 dir, float spd)
	{
		material = mat;
		direction = dir;
		speed = spd;
	}
}

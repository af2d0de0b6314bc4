/*
 * Registers a scrolling entry for the assigned material with ScrollingMaterialManager on Start,
 * and removes it on destroy, which also resets the texture offset.
 */
using UnityEngine;

/* This simple script scrolls a texture on a material located
 * on the same object. */
public class ScrollTexture : MonoBehaviour 
{
	public Vector2 scrollDirection;

	public Material mat;

	public float speed = 1.0f;

	private ScrollingMaterial scrollMat;

	void Start()
	{
		scrollMat = new ScrollingMaterial(mat, scrollDirection, speed);

		ScrollingMaterialManager.AddMaterial(scrollMat);
	}

	void OnDestroy()
	{
		ScrollingMaterialManager.RemoveMaterial(scrollMat);
	}
}

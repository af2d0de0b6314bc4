/*
 * Keeps a static reference count of scrolling entries and advances each registered material's
 * texture offset once per frame. Entries with equal fields share one count, so a material used by
 * several ScrollTexture objects scrolls only once per frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScrollingMaterialManager : MonoBehaviour 
{
	private static Dictionary<ScrollingMaterial, int> _materials = new Dictionary<ScrollingMaterial, int>();

	public static void AddMaterial(ScrollingMaterial mat)
	{
		if (_materials.ContainsKey(mat))
		{
			_materials[mat] += 1;
		}
		else
		{
			_materials.Add(mat, 1);
		}
	}

	public static void RemoveMaterial(ScrollingMaterial mat)
	{
		if (_materials.ContainsKey(mat) == false)
			return;

		if (_materials[mat] == 1)
		{
			mat.material.mainTextureOffset = Vector2.zero;
			_materials.Remove(mat);
		}
		else
		{
			_materials[mat] -= 1;
		}
	}

	void Update()
	{
		foreach (ScrollingMaterial mat in _materials.Keys)
		{
			ScrollTexture(mat);
		}
	}

	private void ScrollTexture(ScrollingMaterial mat)
	{
		Vector2 offset = mat.direction * Time.deltaTime * mat.speed;

		// Reset the offset if greater than 1.
		offset.x = (mat.material.mainTextureOffset.x + offset.x) % 1;
		// For example, an offset of 0.9 plus a step of 0.2 gives 1.1 % 1 = 0.1.
		offset.y = (mat.material.mainTextureOffset.y + offset.y) % 1;

		mat.material.mainTextureOffset = offset;
	}
}

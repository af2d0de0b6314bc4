// This defines a basic uGUI element (Graphic) that can be rendered but has no content to do so.
// You can use it for invisible raycast targets or as a recepticle for stencil buffer raycasts.
//
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// ExecuteInEditMode makes the component's lifecycle callbacks run in the editor as well as in play
/// mode, so the empty element behaves the same while editing.
/// </summary>
[ExecuteInEditMode]
public class SimpleGraphic : Graphic
{
	// By overloading this method we prevent the base Graphic class from doing anything.
	// This means no geometry will be created, either for actual rendering or for the raycast hit test.
	protected override void OnFillVBO(System.Collections.Generic.List<UIVertex> vbo)
	{
		// Nothing gets rendered.
	}
}

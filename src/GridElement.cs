using UnityEngine;

public class GridElement : MonoBehaviour 
{
	//Should contain responsible code members that will control the current referenced type for a tile for visual observation type events
	public enum TilePosition
	{
		Above,
		Below,
		Right,
		Left
	}
	
	//State members
	public IGridElement node;
	
	//Init members
	public static GridElement Dispense (Sprite sprite, Vector2 tileSize, IntVector2 gridPosition)
	{
		//Create new element structure elements
		GameObject newObject = new GameObject ();
		
		GridElement newElement = newObject.AddComponent <GridElement> ();
		newElement.node = new GridEmptyElement ();
		newElement.node.Init ();
		
		BoxCollider collider = newObject.AddComponent <BoxCollider>();
		GridEmptyElement node = newElement.node as GridEmptyElement;
		node.Collider = collider;
		
		newElement.node.GridPosition = gridPosition;
		collider.size = tileSize;

		if (newElement == null) return null;
		newElement.node.Sprite = newObject.AddComponent <SpriteRenderer> ();
		newElement.node.Sprite.sprite = sprite;
		
		newElement.node.SpritePos = newObject.transform;
		
		return newElement;
	}
}

/*
 * Turns plain grid cells into typed puzzle nodes: start, collection, end, multi-end, blocked,
 * bridge and empty. Each Add method reads the cell's GridPosition from its current node, swaps in
 * the new element, and copies the position back. It then links the element to the cell's
 * SpriteRenderer and transform and calls Init. Start points also get a moving path object through
 * GridPathObjects. A single instance is found lazily in the scene and cached.
 */
using System.Collections.Generic;
using UnityEngine;

public class GridNodeInitialiser : MonoBehaviour {
    
    private static GridNodeInitialiser _instance;

    public static GridNodeInitialiser Instance {
        get {
            // The scene lookup runs only until an instance is found; a null result is not cached,
            // so the lookup repeats.
            if (_instance != null) return _instance;

            _instance = 
                FindObjectOfType(typeof(GridNodeInitialiser)) as GridNodeInitialiser;

            return _instance;
        }
    }

    public void AddPoint(int id, GridElement gridPoint, IGridElement element, int spriteId) {
        // The position has to be read before the node is replaced, because the new element is
        // created without it.
        IntVector2 gridPosition = gridPoint.node.GridPosition;

        gridPoint.node = element;
        gridPoint.node.Sprite =
            gridPoint.gameObject.GetComponent<SpriteRenderer>();

        gridPoint.node.GridPosition = gridPosition;
        GridStartElement startNode = element as GridStartElement;
        // The cast assumes the element passed in is a GridStartElement; Loadlevel always passes
        // one.
        startNode.SpriteId = spriteId;

        // Creates the line's moving object on this cell, bounded by the last grid column index.
        GridPathObjects.Instance.InitialisePointObject(id, gridPoint.gameObject.transform, gridPoint, Grid.GridSize.x-1, spriteId);
        gridPoint.node.SpritePos = gridPoint.transform;
        gridPoint.node.Init();
        gridPoint.node.LineIds[0] = id;
        gridPoint.node.UpdateGraphic();
    }

    public void AddCollectionPoint(int id, GridElement gridPoint, IGridElement element, int spriteId)
    {
        IntVector2 gridPosition = gridPoint.node.GridPosition;
        gridPoint.node = element;
        gridPoint.node.Sprite =
            gridPoint.gameObject.GetComponent<SpriteRenderer>();

        gridPoint.node.GridPosition = gridPosition;
        gridPoint.node.SpriteId = spriteId;
        gridPoint.node.Init();
        gridPoint.node.LineIds[0] = id;
        gridPoint.node.SpritePos = gridPoint.transform;
        gridPoint.node.UpdateGraphic();

        GridCollectionElement colNode = gridPoint.node as GridCollectionElement;
        // CollectionId is set to the line id, which ties the item to the line it belongs to.
        colNode.CollectionId = id;
    }

    public void AddEndElement(int id, GridElement gridPoint, IGridElement element, List<GridElement> requiredPoints, int spriteId)
    {
        IntVector2 gridPosition = gridPoint.node.GridPosition;
        gridPoint.node = element;
        gridPoint.node.Sprite =
            gridPoint.gameObject.GetComponent<SpriteRenderer>();

        gridPoint.node.GridPosition = gridPosition;
        gridPoint.node.SpriteId = spriteId;
        
        gridPoint.node.SpritePos = gridPoint.transform;
        gridPoint.node.Init();
        gridPoint.node.LineIds[0] = id;
        gridPoint.node.UpdateGraphic();

        GridEndElement endNode = gridPoint.node as GridEndElement;
        // Holds the line's collection cells gathered in Loadlevel, shared by reference with the
        // caller's list.
        endNode.RequiredCompletedPoints = requiredPoints;

        // A path object is created here only when the element is a start element.
        if (element.GetType() == typeof(GridStartElement))
        {
            GridPathObjects.Instance.InitialisePointObject(id, gridPoint.gameObject.transform, gridPoint, Grid.GridSize.x - 1, spriteId);
        }
    }

    public void AddMultiEndPoint(GridElement gridPoint, int id1, int id2, int spriteId)
    {
        IntVector2 gridPosition = gridPoint.node.GridPosition;
        gridPoint.node = new GridMultiEndElement();
        gridPoint.node.SpriteId = spriteId;
        gridPoint.node.SpritePos = gridPoint.transform;
        gridPoint.node.Init();
        // A multi-end cell holds two line ids, one in each of the first two LineIds slots.
        gridPoint.node.LineIds[0] = id1;
        gridPoint.node.LineIds[1] = id2;
        gridPoint.node.Sprite =
            gridPoint.gameObject.GetComponent<SpriteRenderer>();
        gridPoint.node.GridPosition = gridPosition;
        gridPoint.node.UpdateGraphic();
    }

    public void AddBlankPoint(GridElement gridPoint)
    {
        IntVector2 gridPosition = gridPoint.node.GridPosition;
        gridPoint.node = new GridBlockedElement();
        gridPoint.node.SpritePos = gridPoint.transform;
        gridPoint.node.Init();
        gridPoint.node.Sprite =
            gridPoint.gameObject.GetComponent<SpriteRenderer>();
        // Blocked cells clear their sprite, so nothing is drawn for them.
        gridPoint.node.Sprite.sprite = null;
        gridPoint.node.GridPosition = gridPosition;
        gridPoint.node.UpdateGraphic();
    }

    public void AddBridgePoint(GridElement gridPoint)
    {
        // Two copies of the bridge template are placed over the cell at different depths, and
        // their renderers become the bridge and horizontal sprites of the new element.
        GameObject bridgeLocation = Instantiate(Resources.Load<GameObject>("GameExtras/BridgeTemplate"), new Vector3(gridPoint.transform.position.x, gridPoint.transform.position.y, -1.0f), Quaternion.identity) as GameObject;
        GameObject horizontalLocation = Instantiate(Resources.Load<GameObject>("GameExtras/BridgeTemplate"), new Vector3(gridPoint.transform.position.x, gridPoint.transform.position.y, -1.5f), Quaternion.identity) as GameObject;
        IntVector2 gridPosition = gridPoint.node.GridPosition;
        gridPoint.node = new GridBridgeElement();
        gridPoint.node.GridPosition = gridPosition;
        gridPoint.node.Sprite =
            gridPoint.gameObject.GetComponent<SpriteRenderer>();
		GridBridgeElement bridgePoint = gridPoint.node as GridBridgeElement;
        bridgePoint.bridgeSprite = bridgeLocation.GetComponent<SpriteRenderer>();
		bridgePoint.horizontalSprite = horizontalLocation.GetComponent<SpriteRenderer>();
        gridPoint.node.SpritePos = gridPoint.transform;
        gridPoint.node.Init();
    }

    public void AddEmptyElement(GridElement gridPoint)
    {
        IntVector2 gridPosition = gridPoint.node.GridPosition;
        gridPoint.node = new GridEmptyElement();
        gridPoint.node.GridPosition = gridPosition;
        gridPoint.node.Init();
        gridPoint.node.Sprite =
            gridPoint.gameObject.GetComponent<SpriteRenderer>();

        // Empty cells show the blank tile sprite for sprite id 0.
        gridPoint.node.Sprite.sprite = GridSprites.Instance.GetSprite(0, SpriteDefinitions.SpriteTypes.BlankTile);
    }
}

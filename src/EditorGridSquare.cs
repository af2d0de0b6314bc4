/*
 * Per-cell editor state: the grid position, the owning line id (-99 when free) and the placement
 * flags, all drawn through the cell's SpriteRenderer.
 */
using UnityEngine;

public class EditorGridSquare : MonoBehaviour
{
    public IntVector2 gridPosition;
    private EditorGridInfo gridInfo;

    public int lineId;
    public int secondaryLineId;

    public bool isBridge = false;
    public bool isEmpty = false;
    public bool isBlocked = false;
    public bool isMultiEnd = false;
    public bool isStart = false;
    public bool isEnd = false;
    public bool isCollectable = false;

    public SpriteRenderer sprite;
    /// <summary>
    /// Needs a SpriteRenderer on the same object; the blank look is semi-transparent white with
    /// alpha 100.
    /// </summary>
    public void Init(IntVector2 position, EditorGridInfo info)
    {
        gridInfo = info;
        lineId = -99;
        gridPosition = position;
        sprite = gameObject.GetComponent<SpriteRenderer>();
        sprite.sprite = info.blankSprite;
        sprite.color = new Color32(255,255,255, 100);
    }

    /// <summary>
    /// Returns the cell to its Init look and clears the flags and both line ids; gridPosition is
    /// kept.
    /// </summary>
    public void ResetSquare()
    {
        lineId = -99;
        secondaryLineId = -99;

        isBridge = false;
        isEmpty = false;
        isBlocked = false;
        isMultiEnd = false;
        isStart = false;
        isEnd = false;

        isCollectable = false;

        sprite.sprite = gridInfo.blankSprite;
        sprite.color = new Color32(255, 255, 255, 100);
    }
}

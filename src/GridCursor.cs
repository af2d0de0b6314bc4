/*
 * Shows a translucent sprite that follows the mouse while a line is drawn, tinted by the line's
 * id. MoveMouseCursor shows it and turns on tracking in Update, setting the tint only on the first
 * call after EndMouseCursor. EndMouseCursor hides it and clears the tint flag, so the next drag
 * picks its colour again. Start must run before the first tint, because it caches the
 * SpriteRenderer that UpdateCursorColour writes to.
 */
using UnityEngine;

public class GridCursor : MonoBehaviour
{

	private Vector3 _mousePosition;
	public GameObject cursor;
	private bool _updateCursor;
    /// <summary>
    /// True once the tint is set for the current drag; only EndMouseCursor resets it.
    /// </summary>
    private bool _colorUpdated;
    private SpriteRenderer _rend;

    void Start()
	{
		cursor.gameObject.SetActive(false);
        _rend = cursor.gameObject.GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Can be called every frame of a drag; a different lineID has no effect until EndMouseCursor
    /// has run.
    /// </summary>
    public void MoveMouseCursor(int lineID)
    {
        cursor.gameObject.SetActive(true);
        _updateCursor = true;
        
        if (!_colorUpdated)
		{
            UpdateCursorColour(lineID);
		}
		_colorUpdated = true;
    }

	public void EndMouseCursor()
	{
		_updateCursor = false;
		cursor.gameObject.SetActive(false);
		_colorUpdated = false;
	}

	void Update()
	{
		if(_updateCursor)
		{
			_mousePosition = Input.mousePosition;
			// The mouse position has z 0, so the converted point depends on the camera; the next
			// line replaces its z anyway.
			_mousePosition = Camera.main.ScreenToWorldPoint (_mousePosition);
			// The cursor's depth is fixed at -1 whatever the camera's depth.
			_mousePosition = new Vector3(_mousePosition.x, _mousePosition.y, -1);
			cursor.transform.position = _mousePosition;
		}
	}

	/// <summary>
	/// Scales all three axes equally, so the cursor keeps its proportions.
	/// </summary>
	public void AdjustSize(float size)
	{
		cursor.transform.localScale = new Vector3(size, size, size);
	}

    /// <summary>
    /// Maps ids 0 to 8 to a colour, each with alpha 80 of 255; any other id leaves the renderer's
    /// current colour as it is.
    /// </summary>
    private void UpdateCursorColour(int id)
    {
        switch(id)
        {
            //Green
            case 0:
                var pastelGreen = new Color32(124, 209, 33, 80);
                _rend.color = pastelGreen;
                break;
            //Orange
            case 1:
                var pastelOrange = new Color32(239, 75, 0, 80);
                _rend.color = pastelOrange;
                break;
            //Yellow
            case 2:
                var pastelYellow = new Color32(221, 183, 38, 80);
                _rend.color = pastelYellow;
                break;
            //Blue
            case 3:
                var pastelBlue = new Color32(147, 155, 170, 80);
                _rend.color = pastelBlue;
                break;
            //Fuschia
            case 4:
                var pastelFuschia = new Color32(233, 80, 216, 80);
                _rend.color = pastelFuschia;
                break;
            //Brown
            case 5:
                var pastelBrown = new Color32(161, 112, 68, 80);
                _rend.color = pastelBrown;
                break;
            //Darkyellow
            case 6:
                var pastelDarkyellow = new Color32(192, 150, 76, 80);
                _rend.color = pastelDarkyellow;
                break;
            //Teal
            case 7:
                var pastelTeal = new Color32(0, 213, 221, 80);
                _rend.color = pastelTeal;
                break;
            //White
            case 8:
                var pastelWhite = new Color32(243, 245, 249, 80);
                _rend.color = pastelWhite;
                break;
        }
    }
}

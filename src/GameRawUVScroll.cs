/*
 * Scrolls a RawImage texture horizontally by shifting its UV rect each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameRawUVScroll : MonoBehaviour {

	[SerializeField][Header("X Scroll Per Second")]
	private float _amount;

	private RawImage _rawImage;
	
	private void Start ()
	{
		_rawImage = GetComponent<RawImage>();
	}

	private void Update ()
	{
		//Just scroll it
		float modXPos = (_rawImage.uvRect.x + _amount * Time.deltaTime) % 2.0f;
		// Only x changes; modulo 2 keeps it within (-2, 2).
		_rawImage.uvRect = new Rect(modXPos, _rawImage.uvRect.y, _rawImage.uvRect.width, _rawImage.uvRect.height);
	}
}

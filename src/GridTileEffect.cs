/*
 * Fades a sprite in over a tile's renderer, then copies the sprite onto that renderer if a
 * condition holds and destroys itself. Both Init overloads set the sprite, place the effect just
 * off the tile in z and start the fade. Passing a GridEmptyElement changes the copy condition.
 */
using System.Collections;
using UnityEngine;

public class GridTileEffect : MonoBehaviour
{
	[SerializeField]
	private SpriteRenderer _thisSprite;
    private SpriteRenderer _sourceNode;
    private GridEmptyElement _emptyElement;
    
    public void Init(Sprite sprite, Transform newPos, SpriteRenderer sourceNode)
    {
		_thisSprite.sprite = sprite;
		_sourceNode = sourceNode;
		// Sits 0.15 lower in z than the target transform.
		transform.position = new Vector3(newPos.position.x, newPos.position.y, newPos.position.z - .15f);
		StartCoroutine(FadeElementAlpha());
    }

    public void Init(Sprite sprite, Transform newPos, SpriteRenderer sourceNode, GridEmptyElement emptyElement)
    {
        _emptyElement = emptyElement;
        _thisSprite.sprite = sprite;
        _sourceNode = sourceNode;
        transform.position = new Vector3(newPos.position.x, newPos.position.y, newPos.position.z - .15f);
        StartCoroutine(FadeElementAlpha());
    }

    private IEnumerator FadeElementAlpha()
	{
		// The start colour's RGB is kept only for the first frame; each loop step then uses white.
		Color startColor = _thisSprite.color;
		_thisSprite.color = new Color(startColor.r, startColor.g, startColor.b, 0);
        
		float t = 0.0f;
		while (t < 1.0f)
		{
			// t grows by deltaTime / 0.3, so the fade takes about 0.3 seconds, about 18 frames at
			// 60 fps.
			Color newColor = new Color(1, 1, 1, Mathf.Lerp(0, 1, t));
			_thisSprite.color = newColor;

		    // A halt ends the fade early, but the copy, the colour reset and the destroy below
		    // still run.
		    if (GridEffects.Instance.haltEffect)
		    {
		        break;
		    }

			yield return null;
			t += Time.deltaTime / 0.3f;
		}

        if (_emptyElement == null)
        {
            // No copy if the tile has no sprite or its sprite name contains "FoodPickups".
            if (_sourceNode.sprite != null && _sourceNode.sprite.name.Contains("FoodPickups") == false)
            {
                _sourceNode.sprite = _thisSprite.sprite;
            }
        }
        else if (_sourceNode.sprite != null)
        {
            // With an empty element the copy happens only when GetTileOutput(null) returns
            // something.
            if (_emptyElement.GetTileOutput(null) != null)
            {
                _sourceNode.sprite = _thisSprite.sprite;
            }
        }
        
        // The tile's renderer is reset to opaque white whether or not the sprite was copied.
        _sourceNode.color = new Color(1, 1, 1, 1);
        Destroy(gameObject);
	}
}

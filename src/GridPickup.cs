/*
 * MonoBehaviour side of a pickup: Init places it over a grid element at z -1 and hands itself to
 * an IGridPickup node. When the fade timer ends, the node is asked to destroy the pickup.
 */
using System.Collections;
using UnityEngine;

public class GridPickup : MonoBehaviour 
{
	public IGridPickup node;
    private SpriteRenderer sprite;
	private float _timeRemaining;
    
	public void Init (GridElement element, IGridPickup pickup, float time)
	{
		node = pickup;
		sprite = gameObject.GetComponent<SpriteRenderer>();
		transform.position = new Vector3(element.gameObject.transform.position.x,
		                                 element.gameObject.transform.position.y,
		                                 -1);
		
		pickup.Init(this, time);
	}
	public void DestroyThisPickup ()
	{
		Destroy(gameObject);
	}

    public void StartTimer(float duration)
    {
        StartCoroutine(DurationTimer(duration));
    }

    public float TimeRemaining()
    {
        return _timeRemaining;
    }

    private IEnumerator DurationTimer(float duration)
    {
        var newColor = sprite.color;
        // Alpha drops linearly by 1/duration per second, for example 0.25 per second over 4
        // seconds. A duration of 0 or less skips the loop and destroys the pickup at once.
        var rate = 1.0f / duration;

        while (duration > 0)
        {
            duration -= Time.deltaTime;
            _timeRemaining = duration;

            newColor.a -= rate * Time.deltaTime;
            sprite.color = newColor;
            yield return null;
        }
        
        node.DestroyPickup();
    }
}

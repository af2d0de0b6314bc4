/*
 * Fades the black tint of the first material in covers to show or hide the cover objects under
 * coversParent. CoversOn cancels any pending fade-out, activates the parent and raises alpha from
 * 0 to 0.7 over 0.25 seconds. CoversOff lowers alpha from 0.7 to 0 over the same time and then
 * deactivates the parent. Start sets the tint to the full 0.7 alpha.
 */
using UnityEngine;
using System.Collections;

public class FadeCovers : MonoBehaviour 
{
	public Material[] covers;
	public GameObject coversParent;
	private Coroutine _fadeOut;

	// Use this for initialization
	void Start () 
	{
		Color col = new Color(0f,0f,0f,0.7f);

		covers[0].color = col;
	}

	public void CoversOn()
	{
		// Stopping the fade-out keeps its final SetActive(false) from hiding the covers right
		// after they were turned on again.
		if (_fadeOut != null) StopCoroutine(_fadeOut);
		coversParent.SetActive(true);
		StartCoroutine(FadeSideCoversIn(0.25f));
	}
	
	public void CoversOff()
	{
		_fadeOut = StartCoroutine(FadeSideCoversOut(0.25f));
	}

	// Sequences
	public IEnumerator FadeSideCoversIn(float time)
	{
		float degradeRate = 1/time;
		float index = 0;

		index = 0;

		while(index < 1)
		{
			index += degradeRate * Time.deltaTime;
			float lerp = Mathf.Lerp(0, 0.7f, index);
			Color newcol = new Color(0f,0f,0f,lerp);
			covers[0].color = newcol;

			yield return null;
		}
	}

	public IEnumerator FadeSideCoversOut(float time)
	{
		float degradeRate = 1/time;
		float index = 0;
		
		index = 0;
		
		while(index < 1)
		{
			index += degradeRate * Time.deltaTime;
			// Lerp clamps the factor, so the last frame lands on alpha 0 even when the index
			// passes 1.
			float lerp = Mathf.Lerp(0.7f, 0, index);
			Color newcol = new Color(0f,0f,0f,lerp);
			covers[0].color = newcol;
			
			yield return null;
		}
		coversParent.SetActive(false);
	}
}

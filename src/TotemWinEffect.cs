/*
 * Enabling the object starts a fade-in that raises both sprites' alpha from zero to targetAlpha
 * over fadeTime seconds. It then waits waitTime seconds, fades back to zero and deactivates the
 * object, so the next enable replays the whole cycle. Update spins the two sprites in opposite
 * directions the whole time.
 */
using System.Collections;
using UnityEngine;

public class TotemWinEffect : MonoBehaviour
{
	public SpriteRenderer winBackOne;
	public SpriteRenderer winBackTwo;
	public float targetAlpha;
	public float fadeTime;
	public float waitTime;
	/// <summary>
	/// Degrees per second; the second sprite turns at 80% of this, so 40 degrees per second.
	/// </summary>
	private float rate = 50f;

	void OnEnable ()
	{
		StartCoroutine (FadeIn (fadeTime));
	}

	private void DisableSprites ()
	{
		StartCoroutine (FadeOut (fadeTime));
	}

	void Update ()
	{
		winBackOne.gameObject.transform.Rotate (Vector3.forward * Time.deltaTime * rate);
		winBackTwo.gameObject.transform.Rotate (Vector3.back * Time.deltaTime * (rate * 0.8f));
	}


	public IEnumerator FadeIn (float time)
	{
		// With fadeTime 0.5, index grows 2 per second, so the fade takes about 30 frames at 60
		// fps.
		float degradeRate = 1f / time;
		float index = 0;
		while (index < 1) {
			index += degradeRate * Time.deltaTime;
			// Lerp clamps index to 1, so an overshoot on the last frame still lands exactly on
			// targetAlpha.
			float lerp = Mathf.Lerp (0f, targetAlpha, index);
			Color newcol = new Color (1f, 1f, 1f, lerp);
			winBackOne.color = newcol;
			winBackTwo.color = newcol;
			yield return null;
		}
		yield return new WaitForSeconds (waitTime);
		DisableSprites ();
	}

	public IEnumerator FadeOut (float time)
	{
		float degradeRate = 1f / time;
		float index = 0;
		while (index < 1) {
			index += degradeRate * Time.deltaTime;
			float lerp = Mathf.Lerp (targetAlpha, 0f, index);
			Color newcol = new Color (1f, 1f, 1f, lerp);
			winBackOne.color = newcol;
			winBackTwo.color = newcol;
			yield return null;
		}
		// Deactivating halts Update and this object's coroutines until OnEnable runs again.
		this.gameObject.SetActive (false);
	}
}

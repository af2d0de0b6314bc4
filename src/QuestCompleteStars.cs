/*
 * Plays a star-rating reveal. The animator gets the star count clamped to 0–3, then a coroutine
 * turns on the wood and star particles one star at a time, with optional sounds. Each ShowStars
 * call stops any reveal still running before it starts a new one.
 */
using UnityEngine;
using System.Collections;

public class QuestCompleteStars : MonoBehaviour {
	private const int _MIN_STARS = 0;
	private const int _MAX_STARS = 3;
	
	private const string _ANIMATOR_TAG = "Stars";
	private const float _START_DELAY = 0.2f;
	private const float _ENTRY = 0.05f;
	private const float _SPACING_DELAY = 0.2f;
	
	[SerializeField] private Animator _starAnimator;
	
	[SerializeField] private GameObject[] _woodParticles;
	[SerializeField] private GameObject[] _starParticles;
	
	private IEnumerator _playingAnimation;
	
	public void ShowStars(int amount, bool playSound = true) {
		if (_starAnimator == null) {
			Debug.LogError("No animator attached to star display!");
			return;
		}
		
		// Stopping the old coroutine keeps two reveals from interleaving their particle
		// activations.
		if (_playingAnimation != null) {
			StopCoroutine(_playingAnimation);
			_playingAnimation = null;
		}
		
		int starAmount = Mathf.Clamp(amount, _MIN_STARS, _MAX_STARS);
		_starAnimator.SetInteger(_ANIMATOR_TAG, starAmount);
		
		// The coroutine gets the unclamped amount, and the array length checks below keep the
		// particle indices in range.
		_playingAnimation = PlayAnimation(amount, playSound);
		
		StartCoroutine( _playingAnimation );
	}
	
	public void Empty() {
		ShowStars(0, true);
	}
	
	/// <summary>
	/// The timing is a 0.2 s delay, then 0.05 s between each wood particle and its star particle,
	/// then 0.15 s before the next star, so three stars finish at 0.8 s.
	/// </summary>
	private IEnumerator PlayAnimation(int amount, bool playSound) {
		yield return new WaitForSeconds(_START_DELAY);
		
		for (int i=0; i < amount; ++i) {
			if (playSound) {
				PlayStarSound(i);
			}
			
			if (i < _woodParticles.Length) {
				_woodParticles[i].SetActive(true);
			}
			
			yield return new WaitForSeconds(_ENTRY);
			
			if (i < _starParticles.Length) {
				_starParticles[i].SetActive(true);
			}
			
			yield return new WaitForSeconds(0.15f);
		}
		yield return null;
	}
	
	private void PlayStarSound(int index) {
		if (AudioPool.Instance != null) {
			// Indices 0 and 1 each have their own clip; index 2 and above all play star3.
			switch(index) {
			case 0:
				AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.star1);
				break;
			case 1:
				AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.star2);
				break;
			default:
				AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.star3);
				break;
			}
		} else {
			Debug.Log("Testing with no audio pool, in game it would play star sound " + index + " here!");
		}
	}
}

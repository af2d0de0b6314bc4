/*
 * Lets the player drag a UI slider to scrub the totem lever animation. Once the slider passes 30%
 * of the clip and a spin token is available, the lever plays out, one token is spent and
 * TotemMachine runs a spin. Init must be called first, because Update does nothing until it has
 * been.
 */
using UnityEngine;
using UnityEngine.UI;

public class TotemLever : MonoBehaviour
{
	public delegate void SpinsUpdated (int spins);
	public static event SpinsUpdated SpinsUpdatedEvent;

	public Slider animSlider;
	public Animation animation;
	/// <summary>
	/// allowPlay is true while a pull is playing out. It blocks all slider handling, including the
	/// release reset, until PlayoutAnimation finishes.
	/// </summary>
	bool allowPlay = false;
	public TotemMachine machine;
	private float threshHold;
	private bool _isInit = false;
	private bool _hasSpunOnce = false;

	public void Init (Slider slider)
	{
		animSlider = slider;
		_isInit = true;

		// The slider range equals the clip length, so slider values are clip times. For example, a
		// 2 s clip gives a range of 0 to 2 and a trigger threshold of 0.6.
		animSlider.maxValue = animation["Lever"].length;
		threshHold = animation ["Lever"].length * .3f;
		StartCoroutine (ResetAnim ());
	}

	void Update ()
	{
		if (!_isInit)
			return;

		// Releasing the mouse before a pull triggers snaps the slider and the lever pose back to
		// the start.
		if (Input.GetMouseButtonUp (0) && allowPlay == false) {
			animSlider.value = 0;
			AudioPool.Instance.LeverPull (false);
			animation ["Lever"].time = animSlider.value;
			StartCoroutine (ResetAnim ());
		}
		if (Input.GetMouseButtonDown (0)) {
			// Pressing gives the lever state full weight so scrubbing is visible. ResetAnim sets
			// the weight back to zero.
			animation ["Lever"].weight = 1;
		}
		if (!allowPlay) {
			if (animSlider.value > threshHold && ParseModule.GameStateController.GameState.SpinTokens > 0) {
				AudioPool.Instance.LeverPull (false);
				allowPlay = true;
				StartCoroutine (LeverSound ());
				StartCoroutine (PlayoutAnimation ());
				AchievementTriggers.ProgressTotemSpin ();
				// One token is spent per pull, and listeners get the reduced count.
				ParseModule.GameStateController.UpdateVirtualGoods (ParseModule.GameStateController.VirtualGoodType.SpinToken, -1);
				if (SpinsUpdatedEvent != null) {
					SpinsUpdatedEvent (ParseModule.GameStateController.GameState.SpinTokens);
				}
				int questsComp = AchievementTriggers.GetCompletedQuests ();
				// _hasSpunOnce limits this first-play analytics event to one per lever instance.
				if (FirstPlayAnalytics.IsFirstPlay () && questsComp < 10 && questsComp > FirstPlayAnalytics.totemSpins && !_hasSpunOnce) {
					_hasSpunOnce = true;
					AnalyticsEventHandler.firstPlay.FireEvent ("Spun The Totem After Quest " + AchievementTriggers.GetCompletedQuests ());
					FirstPlayAnalytics.totemSpins++;
				}
			} else if (animSlider.value > threshHold && ParseModule.GameStateController.GameState.SpinTokens == 0) {
				// Past the threshold with no tokens left, the no-spins sound plays and the lever
				// keeps following the slider instead of launching.
				AudioPool.Instance.PlaySingleSound (AudioPool.Instance.Clips.noSpins);
				if (animSlider.value > 0) {
					AudioPool.Instance.LeverPull (true);
				}
				animation ["Lever"].time = animSlider.value;
			} else {
				if (animSlider.value > 0) {
					AudioPool.Instance.LeverPull (true);
				}
				animation ["Lever"].time = animSlider.value;
			}
		}
	}

	System.Collections.IEnumerator LeverSound ()
	{
		AudioPool.Instance.PlaySound (AudioPool.Instance.Clips.totemLever);
		yield return new WaitForSeconds (AudioPool.Instance.Clips.totemLever.length);
		AudioPool.Instance.PlaySound (AudioPool.Instance.Clips.totemLeverClick);
	}

	System.Collections.IEnumerator PlayoutAnimation ()
	{
		// The slider is locked during the spin and reset to zero so it starts fresh afterwards.
		animSlider.interactable = false;
		animSlider.value = 0;
		animation.Play ("Lever");
		machine.RevealCovers ();
		yield return new WaitForSeconds (animation.GetClip ("Lever").length * .5f);
		// The machine spin starts halfway through the lever clip. GetClipLength is read only after
		// PullLever, because PullLever sets the clip that length comes from.
		machine.PullLever ();
		yield return new WaitForSeconds (machine.GetClipLength ());
		StartCoroutine (ResetAnim ());
		allowPlay = false;
		animSlider.interactable = true;
	}

	System.Collections.IEnumerator ResetAnim ()
	{
		// Keeps the lever state enabled for one frame and then drops its weight to zero, so it has
		// no effect until the next mouse press.
		animation ["Lever"].enabled = true;
		yield return null;
		animation ["Lever"].weight = 0;
	}
}

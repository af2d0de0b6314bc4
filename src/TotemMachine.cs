/*
 * Drives the three-row totem slot display. PullLever asks Slots for the three column results and
 * picks a spin clip. TotemRun then plays the clip, swaps each row's materials at timed delays,
 * fires the halt particles, shakes the camera and, on a win, processes the prize and shows the
 * glow. Optional start and end actions hook around each spin through a static Instance that is
 * found lazily.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class TotemMachine : MonoBehaviour {
	public static TotemMachine Instance;
	public Animation animation;
	public AnimationClip[] spinClips;
	/// <summary>
	/// Each entry pairs a clip with per-row material-swap delays and halt times. The last entry is
	/// kept for large wins.
	/// </summary>
	AnimationInfo[] spinAnimationClips;
	public CameraShake cameraShake;
	public FadeCovers fadeCovers;
	public MeshRenderer[] obscuredMats;

	public MeshRenderer topLeft;
	public MeshRenderer topRight;
	public MeshRenderer midLeft;
	public MeshRenderer midRight;
	public MeshRenderer lowLeft;
	public MeshRenderer lowRight;
	public MeshRenderer topFocus;
	public MeshRenderer middleFocus;
	public MeshRenderer lowFocus;
	private List<int> _machineDisplayResults;
	private AnimationClip currentClip;

	public ParticleSystem topStop;
	public ParticleSystem midStop;
	public ParticleSystem lowStop;

	public GameObject[] winObject;

	private bool _haveWon;

	private Action _endAction;
	private Action _startAction;

	public bool spinning = false;

	private void Start(){
		Instance = this;
		RandomStart ();
		RandomizeObscuredMats ();
		// spinClips must hold at least four clips. Arguments after the clip are three row-swap
		// waits, then three lock times. For example, the first entry swaps rows at 1, 1.5 and 2 s
		// and halts them at 3.16, 4 and 5.5 s.
		spinAnimationClips = new AnimationInfo[4] {
			new AnimationInfo ( spinClips [0], 1f, 1.5f, 2f, 3.16f, 4f, 5.5f),
			new AnimationInfo ( spinClips [1], 1f, 1f, 1f, 3.5f, 4.1f, 3.5f),
			new AnimationInfo ( spinClips [2], 2.5f, 1.5f, 1f, 3.55f, 3.1f, 2.6f),
			new AnimationInfo ( spinClips [3], 1.5f, 1.5f, 2.5f, 2.3f, 3.1f, 5.3f)
		};
	}

	//grabs the clip length for the lever to play next
	public float GetClipLength () {
		// currentClip is null until PullLever has chosen a clip.
		return currentClip.length;
	}

	//reveals covers for faster transition
	public void RevealCovers () {
		fadeCovers.CoversOff ();
	}

	//called by the lever to start the spin from the machine and calls all helper methods begin animations on the machine
	public void PullLever () {
		spinning = true;
		_machineDisplayResults = new List<int> ();
		// The copied results give the focus material ids for the top, middle and low rows, in that
		// order.
		List<int> toDisplay = Slots.GetSlotResults (3);
		for (int i = 0; i < toDisplay.Count; i++) {
			_machineDisplayResults.Add (toDisplay [i]);
		}
		// Slots sets slotPrize only when the spin wins, so it decides _haveWon.
		if (Slots.slotPrize == null) {
			_haveWon = false;
		} else if (Slots.slotPrize != null) {
			_haveWon = true;
		}

		// A large win, meaning prize ids 6 to 8, always uses the fourth clip.
		if (_haveWon && Slots.IsLargeWin ()) {
			AnimationInfo clipToPlay = spinAnimationClips [3];
			currentClip = clipToPlay.clip;
			StartCoroutine (TotemRun (clipToPlay));
		} else {
			StartCoroutine (TotemRun (GetSpinClip ()));
		}
	}

	//chooses a random spin clip to play
	AnimationInfo GetSpinClip () {
		// Random.Range with integers excludes its upper bound, so only indices 0 to 2 are chosen
		// and index 3 stays reserved for large wins.
		AnimationInfo newAnim = spinAnimationClips [UnityEngine.Random.Range (0, spinAnimationClips.Length - 1)];
		currentClip = newAnim.clip;
		return newAnim;
	}

	//called by totem run to play the desired clip.
	void PlayMachineSpin (AnimationInfo newClip) {
		// The audio is given the clip length and the three lock times so its row-stop sounds can
		// match the visuals.
		AudioPool.Instance.StartTotemSpin (newClip.clip.length, newClip.lock1, newClip.lock2, newClip.lock3);
		animation.clip = newClip.clip;
		animation.Play ();
		// The row materials are scheduled after the clip starts, using delays measured from that
		// moment.
		RandomizeObscuredMats ();
		DelayTopRow (newClip.group1Wait);
		DelayMidRow (newClip.group2Wait);
		DelayLowRow (newClip.group3Wait);
	}

	//sets materials when the totem has been scrubbed for animation
	void RandomStart () {
		StartCoroutine (DelayMatChange (0f, topLeft));
		StartCoroutine (DelayMatChange (0f, topRight));
		StartCoroutine (DelayMatChange (0f, midLeft));
		StartCoroutine (DelayMatChange (0f, midRight));
		StartCoroutine (DelayMatChange (0f, lowLeft));
		StartCoroutine (DelayMatChange (0f, lowRight));
		StartCoroutine (DelayMatChange (0f, topFocus));
		StartCoroutine (DelayMatChange (0f, middleFocus));
		StartCoroutine (DelayMatChange (0f, lowFocus));
	}

	//sets the materials when a randomization begins.
	void RandomizeObscuredMats () {
		for (int i = 0; i < obscuredMats.Length; i++) {
			Material newMat = Slots.GetRandomMat ();
			obscuredMats [i].material = newMat;
		}
	}

	//use this one to delay the set of the material in totem slots
	private IEnumerator DelayMatChange (float delay, MeshRenderer target, int targetId = -1) {
		yield return new WaitForSeconds (delay);
		if (targetId != -1) {
			// A non-negative targetId is used as an index into Slots' item list, so ids must match
			// list positions. A targetId of -1 picks a random material instead.
			target.material = Slots.GetMatById (targetId);
		} else {
			target.material = Slots.GetRandomMat ();
		}
	}

	//helper coroutine
	private IEnumerator TotemRun (AnimationInfo clipInfo) {
		CallStartActions ();
		float length = clipInfo.clip.length;
		// Picks laugh clip 0 or 1.
		AudioPool.Instance.PlaySound (AudioPool.Instance.Clips.totemLaugh[UnityEngine.Random.Range(0,2)]);
		PlayMachineSpin (clipInfo);
		StartCoroutine (SpinHaltEffect (clipInfo.lock1, clipInfo.lock2, clipInfo.lock3, clipInfo.clip.length));
		// The three waits are 20%, 50% and 30% of the clip, which add up to the full length. The
		// camera shakes from 20% to 70%, and the prize is handled at the end of the clip.
		yield return new WaitForSeconds (length * .2f);
		cameraShake.StartShake (1f, .02f);
		yield return new WaitForSeconds (length * .5f);
		cameraShake.EndShake (2f);
		yield return new WaitForSeconds (length * .3f);
		if (_haveWon) {
			// The prize is processed before SetGlowCounterpart, which reads Slots.slotPrize.
			Slots.ProcessSlotPrize ();
			SetGlowCounterpart ();
			for(int i = 0; i < winObject.Length; i++){
				GameObject newObject = winObject[i];
				newObject.SetActive (true);
			}
			AudioPool.Instance.PlaySound (AudioPool.Instance.Clips.totemWinSparkle);
			AudioPool.Instance.PlaySound (AudioPool.Instance.Clips.totemWinWoosh);
		}
		fadeCovers.CoversOn ();
		yield return new WaitForSeconds (.5f);
		// End actions run here only on a loss. After a win they are reached only through CallEnd.
		if (!_haveWon) {
			CallEndActions ();
		}
		spinning = false;
	}

	//These methods hook actions into the start and end of a spin.
	private static void FindInstance () {
		// FindInstance covers calls made before Start has set Instance. If no machine exists, the
		// setters and CallEnd silently do nothing.
		if (Instance != null) {
			return;
		}
		Instance = FindObjectOfType<TotemMachine> ();
	}

	public static void SetEndActions (Action endAction) {
		FindInstance ();
		if (Instance == null) {
			return;
		}
		// Setting an action replaces the previous one rather than adding to it.
		Instance._endAction = endAction;
	}

	public static void CallEnd () {
		FindInstance ();
		if (Instance == null) {
			return;
		}
		Instance.CallEndActions ();
	}

	private void CallEndActions () {
		if (_endAction != null) {
			_endAction.Invoke ();
		}
	}

	public static void SetStartActions (Action startAction) {
		FindInstance ();
		if (Instance == null) {
			return;
		}
		Instance._startAction = startAction;
	}

	private void CallStartActions () {
		if (_startAction != null) {
			_startAction.Invoke ();
		}
	}

	//sets materials on rows to test for completion target conditionals
	void DelayTopRow (float time) {
		StartCoroutine (DelayMatChange (time, topLeft));
		StartCoroutine (DelayMatChange (time, topRight));
		// The side slots get random materials, and the centre focus slot gets the result material
		// at the same moment.
		StartCoroutine (DelayMatChange (time, topFocus, _machineDisplayResults [0]));
	}

	void DelayMidRow (float time) {
		StartCoroutine (DelayMatChange (time, midLeft));
		StartCoroutine (DelayMatChange (time, midRight));
		StartCoroutine (DelayMatChange (time, middleFocus, _machineDisplayResults [1]));
	}

	void DelayLowRow (float time) {
		StartCoroutine (DelayMatChange (time, lowLeft));
		StartCoroutine (DelayMatChange (time, lowRight));
		StartCoroutine (DelayMatChange (time, lowFocus, _machineDisplayResults [2]));

	}

	//animation methods
	IEnumerator SpinHaltEffect (float topTim, float midTim, float lowTim, float time) {
		bool top = false, mid = false, low = false;

		// index rises from 0 to 1 over `time` seconds, so currentTime tracks elapsed clip time.
		// Each row's particles play once, when its lock time is reached. A lock time greater than
		// `time` never fires.
		float degradeRate = 1f / time;
		float index = 0f;
		float currentTime = 0f;
		while (index < 1f) {
			index += degradeRate * Time.deltaTime;
			currentTime = Mathf.Lerp (0f, time, index);
			if (topTim <= currentTime && !top) {
				top = true;
				topStop.Play ();
			}
			if (midTim <= currentTime && !mid) {
				mid = true;
				midStop.Play ();
			}
			if (lowTim <= currentTime && !low) {
				low = true;
				lowStop.Play ();
			}
			yield return null;
		}
	}

	//Changes the focus slots to the glowing material
	public void SetGlowCounterpart () {
		// slotPrize must be non-null here. All three focus slots get the prize's glow material.
		topFocus.material = Slots.GetMatGlowById (Slots.slotPrize.SlotItemId);
		middleFocus.material = Slots.GetMatGlowById (Slots.slotPrize.SlotItemId);
		lowFocus.material = Slots.GetMatGlowById (Slots.slotPrize.SlotItemId);
	}

	//helper class
	public class AnimationInfo {
		public AnimationClip clip;
		public float lock1;
		public float lock2;
		public float lock3;
		public float group1Wait;
		public float group2Wait;
		public float group3Wait;
		/// <summary>
		/// The parameter order is three waits, then three locks, while the fields are assigned in
		/// lock-first order.
		/// </summary>
		public AnimationInfo (AnimationClip cl, float w1, float w2, float w3, float l1, float l2, float l3) {
			clip = cl;
			lock1 = l1;
			lock2 = l2;
			lock3 = l3;
			group1Wait = w1;
			group2Wait = w2;
			group3Wait = w3;
		}
	}
}

/*
 * Forwards a toggle state to the Animator's Toggle bool, falling back to the Animator on this
 * object when none is assigned.
 */
using UnityEngine;

public class RoadblockToggleKnob : MonoBehaviour
{
	private void Start()
	{
		if (this._animator == null)
		{
			this._animator = base.GetComponent<Animator>();
		}
	}

	public void SetAnimationToggle(bool newToggle)
	{
		this._animator.SetBool("Toggle", newToggle);
	}

	[SerializeField]
	private Animator _animator;
}

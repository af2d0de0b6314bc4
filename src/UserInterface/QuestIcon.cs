using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UserInterface;
using UserInterface.System;
using I2.Loc;

namespace UserInterface
{
	/// <summary>
	/// The Icon that represents a Quest on the 3D Map.
	/// </summary>
	public class QuestIcon : Icon
	{
		#region Object Links

		/// <summary>
		/// Displayed when you have 3 stars.
		/// </summary>
		[SerializeField]
		private GameObject _crown;

		/// <summary>
		/// Displayed when you're unlocked.
		/// </summary>
		[SerializeField]
		private GameObject _starContainer;

		/// <summary>
		/// The three stars that can be lit up.
		/// </summary>
		[SerializeField]
		private SpriteRenderer[] _stars;

		/// <summary>
		/// The number we're displaying.
		/// </summary>
		[SerializeField]
		private TextMesh _text;

		#endregion
		/// <summary>
		/// The button's press animation.
		/// </summary>
		[SerializeField]
		private Animation anim;

		[SerializeField]
		private Renderer _buttonTop;

		/// <summary>
		/// What the top button should look like if it is locked.
		/// </summary>
		[SerializeField]
		private Material _greyedOut;

		/// <summary>
		/// What the top button should look like if it is unlocked.
		/// </summary>
		private Material _normalMat;

		/// <summary>
		/// Used to lerp this icon to its unlocked material.
		/// </summary>
		[SerializeField]
		private Material _lerpMaterial;

		private IEnumerator _unlocking;

		#region Events

		internal override void Open ()
		{
			PopupMachine.Spawn (new QuestPopup (_iconData, false), true);
            AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.panelWooshOn);
		}

		internal override void OpenLocked ()
		{
			if (_unlocking != null)
			{
				StopCoroutine (_unlocking);
				_buttonTop.material = _normalMat;
				SetLocked (false);
				_unlocking = null;
				Open ();
			} else {
				base.OpenLocked ();
			}
		}

		internal override void Refresh ()
		{
			_text.text = (_iconData.Global + 1).ToString ();
			base.Refresh ();
		}

		internal override void SetLocked (bool isLock = true)
		{
			ShowStars (!isLock);

			if (!isLock)
			{
				CalculateStars ();
			}

			// set the mat.
			if (_normalMat == null){
				_normalMat = _buttonTop.sharedMaterial;
			}

			SetMaterial (isLock);

			base.SetLocked (isLock);
		}

		private void SetMaterial (bool isLock)
		{
			// check mats of buttontop
			if (isLock && _buttonTop.sharedMaterial != _greyedOut)
			{
				_buttonTop.sharedMaterial = _greyedOut;
			} else if (!isLock && _buttonTop.sharedMaterial != _normalMat) {
				_buttonTop.sharedMaterial = _normalMat;
			} 
		}

		public void FadeUnlock ()
		{
			_unlocking = LerpUnlock ();
			StartCoroutine (_unlocking);
		}

		private IEnumerator LerpUnlock ()
		{
			yield return new WaitForSeconds (1f);

			_buttonTop.material = _lerpMaterial;

			float t = 0f;

			while (t < 1f)
			{
				t = Mathf.Min (t + Time.deltaTime, 1f);
				_lerpMaterial.SetFloat ("_Blend", t);
				yield return null;
			}

			_buttonTop.material = _normalMat;

			SetLocked (false);

            _unlocking = null;
        }

        #endregion
        #region Stars

        /// <summary>
        /// Calculates the amounts of stars for this level.
        /// </summary>
        private void CalculateStars ()
		{
			int score = StorageMediator.GetStarsAvg(_iconData.map, _iconData.quest);
			SetStarAmount (score);
		}

		/// <summary>
		/// Sets the crown.
		/// </summary>
		/// <param name="isCrown">Is the crown visible? </param>
		public void SetCrown (bool isCrown = true)
		{
			if (_crown == null)
			{
				return;
			}
			_crown.SetActive (isCrown);
		}

		/// <summary>
		/// Sets the star's visibility.
		/// </summary>
		/// <param name="isShown">Are the stars shown? </param>
		public void ShowStars (bool isShown = true)
		{
			if (_starContainer == null){
				return;
			}
			_starContainer.SetActive (isShown);
		}

		/// <summary>
		/// Sets the amount of stars.
		/// </summary>
		/// <param name="score">How many stars are lit up? </param>
		public void SetStarAmount (int score)
		{
			for (int i = 0; i < _stars.Length; i++)
			{
				_stars[i].color = i < score ? Color.white : Color.black;
			}
		}

		#endregion
		/// <summary>
		/// Called when the user presses the button.
		/// </summary>
		internal override void ButtonDown ()
		{
			anim.Play ("ButtonDown");
			base.ButtonDown ();
		}

		/// <summary>
		/// Called when the user releases the button.
		/// </summary>
		internal override void ButtonUp ()
		{
			anim.Play ("ButtonUp");
			base.ButtonUp ();
		}
	}
}

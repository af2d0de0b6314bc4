using UnityEngine;
using UnityEngine.UI;

namespace UserInterface.System
{
	/// <summary>
	/// Concrete implementation of black fading
	/// </summary>
	public class Fade : FadeBase 
	{
		/// <summary>
		/// A curve to arrange fading between
		/// </summary>
		[SerializeField]
		private AnimationCurve _fadeInterpolation;

		/// <summary>
		/// Gets the fading display.
		/// </summary>
		/// <value>The fade display.</value>
		private Image _fadeDisplay;
		/// <summary>
		/// Gets or sets the ticker.
		/// </summary>
		/// <value>The ticker.</value>
		private float _ticker;
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="UserInterface.System.Fade"/> to black.
		/// </summary>
		/// <value><c>true</c> if to black; otherwise, <c>false</c>.</value>
		private bool _toBlack;

		/// <summary>
		/// The callback to issue when done
		/// </summary>
		private global::System.Action _callback;

		/// <summary>
		/// The time to to fade
		/// </summary>
		private float _time;

		private Image FadeDisplay
		{
			get
			{
				if (_fadeDisplay == null)
				{
					_fadeDisplay = GetComponent<Image>();
				}
				return _fadeDisplay;
			}
		}

		private void Start()
		{
			SetFadeOpacity(0, false);
		}

		private void Update()
		{
			if (!IsActive)
			{
				return;
			}

			if (_ticker >= _time)
			{
				if (_toBlack)
				{
					SetFadeOpacity(1, !_toBlack);
				}
				else
				{
					Destroy(gameObject);
				}
				IsActive = false;
				if (_callback != null)
				{
					_callback();
				}
				return;
			}

			_ticker += Time.deltaTime;
			SetFadeOpacity(_ticker / _time, !_toBlack);
		}

		private void SetFadeOpacity(float interpolation, bool isInverse)
		{
			if (isInverse)
			{
				interpolation = 1 - interpolation;
			}

            FadeDisplay.enabled = !(interpolation < 0.01f);
            FadeDisplay.color = new Color(0, 0, 0, _fadeInterpolation.Evaluate(interpolation));
		}
		
		/// <summary>
		/// Called to fade in or out
		/// </summary>
		/// <param name="isFadeToBlack">Whether to fade to black or fade from black</param>
		/// <param name="callback">Returned method when finished</param>
		public override void StartFade(bool isFadeToBlack, global::System.Action callback, float time)
		{
			_toBlack = isFadeToBlack;
			_callback = callback;
			_time = time;
			_ticker = 0;
			IsActive = true;
		}
	}
}

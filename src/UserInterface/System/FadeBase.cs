using UnityEngine;

namespace UserInterface.System
{
	/// <summary>
	/// A base implementation of transition fading
	/// </summary>
	public abstract class FadeBase : MonoBehaviour
	{
		/// <summary>
		/// Called to fade in or out
		/// </summary>
		/// <param name="isFadeToBlack">Whether to fade to black or fade from black</param>
		/// <param name="callback">Returned method when finished</param>
		public abstract void StartFade(bool isFadeToBlack, global::System.Action callback, float time);

		public bool IsActive { get; protected set; }
	}
}

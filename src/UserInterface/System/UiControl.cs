namespace UserInterface.System
{
	using UnityEngine;

	public class UiControl : MonoBehaviour 
	{
		/// <summary>
		/// A delegate for a ScreenControl
		/// </summary>
		public delegate void UiDelegate();

		/// <summary>
		/// Called when this UiObject is destroyed
		/// </summary>
		public event UiDelegate OnClose;

		/// <summary>
		/// Called when ui is destroyed
		/// </summary>
		protected virtual void OnDestroy () 
		{
			if (OnClose != null)
			{
				OnClose();
			}
		}
	}
}

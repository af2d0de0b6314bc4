using UnityEngine;

namespace UserInterface.System
{
	public class DontDestroyOnLoad : MonoBehaviour
	{
		//~~~~~~~~~~~~~~~~~~~~~~~~
		#region Methods

		private void Start()
		{
			// This is a short-hand for things that should never be destroyed, ie: DataManager.
			DontDestroyOnLoad(gameObject);
			Destroy(this);
		}

		#endregion
	}
}

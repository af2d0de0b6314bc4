/*
 * Creates, on first access, one hidden GameObject that is not saved with the scene, adds a
 * CoroutineManager to it, and returns that same instance afterwards.
 */
using UnityEngine;

namespace I2.Loc
{
	public class CoroutineManager : MonoBehaviour
	{
		static CoroutineManager mInstance;
		public static CoroutineManager pInstance
		{ 
			get
			{
				if (mInstance == null)
				{ 
					var go = new GameObject("GoogleTranslation");
					go.hideFlags |= HideFlags.HideAndDontSave;
					mInstance = go.AddComponent<CoroutineManager>();
				}
				return mInstance; 
			}
		}
	}
}

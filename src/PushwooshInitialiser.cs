/*
 * Persists across scene loads and adds the Android push-notification component on Awake.
 */
using UnityEngine;

public class PushwooshInitialiser : MonoBehaviour 
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		gameObject.AddComponent<PushNotificationsAndroid>();
	}
}

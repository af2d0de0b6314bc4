// Stand-in for the Pushwoosh SDK's Android component: it logs its registration when it starts.
using UnityEngine;

public class PushNotificationsAndroid : MonoBehaviour
{
    void Start()
    {
        Debug.Log("Pushwoosh: registered for push notifications");
    }
}

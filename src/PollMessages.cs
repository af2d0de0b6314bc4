/*
 * While logged in, polls the message service on the configured interval. Plays a sound when the
 * count rises and raises OnMessagesUpdated with each result.
 */
using UnityEngine;
using UserInterface.System;

public class PollMessages : MonoBehaviour {
    public static PollMessages Instance;
    
    public delegate void MessageUpdatedHandler(int count);
    public event MessageUpdatedHandler OnMessagesUpdated;

    int _amount = 0;

    void Awake() {
        Instance = this;
    }

    void Start() {
        if (StateMachine.State == null)
            return;

        if (SocialModule.SocialNetwork.Service.IsLoggedIn) {
            int interval = ParseModule.ConfigController.Config.MessagePollRate;
            int elasped = (int)Time.realtimeSinceStartup - SocialConduit.LastMessageCheck;
            // The first poll waits for what remains of the interval since the last check. With a
            // 60-second interval and a check 45 seconds ago, it runs in 15 seconds; if overdue, it
            // runs at once.
            int firstWaitTime = Mathf.Max(interval - elasped, 0);
            if (OnMessagesUpdated != null) {
                OnMessagesUpdated(SocialConduit.MessageCount);
            }

            InvokeRepeating("Poll", firstWaitTime, interval);
        } else if (SocialConduit.LastMessageCheck < 0) {
            SocialConduit.LastMessageCheck = (int)Time.realtimeSinceStartup;
            Poll();
        }
    }

    void Poll() {
        if (!Reachability.IsServerReachable || !ParseModule.UserController.IsUserLoggedIn())
            return;

        SocialConduit.RetrieveMessages((count) => {
            // Skips the result if this component was destroyed while the request was pending.
            if (this == null)
                return;

            Debug.Log("Polled Messages: " + count);
            // _amount starts at 0, so the first result with any messages plays the sound.
            if (count > _amount) {
                AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.messageRecieved);
            }
            if (OnMessagesUpdated != null) {
                OnMessagesUpdated(count);
            }
            _amount = count;
        });
    }
}

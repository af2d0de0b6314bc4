/*
 * Sends a "Life" message to the friend whose id is set on this component, with no completion
 * callback.
 */
using UnityEngine;
using ParseModule;

public class FriendButton : MonoBehaviour {
  
    public string friendId;

    public void SendALife() {

        SocialConduit.SendMessage( friendId, new Message("Life"), null );
	
	}
}

/*
 * Sets up the friend picker to send UnlockRequest messages. An empty selection sends nothing, one
 * friend gets a single send and more friends get a batch send. The id predicate asks
 * MessageTimeGating whether an UnlockRequest may go to that friend.
 */
using UnityEngine;

	public class RequestTicketPopup : SelectFriendsPopup {
		
		public RequestTicketPopup() {
			_data = new SelectFriendData(
				(selected, onSent) => {
					if (selected.Count == 0) {
						return;
					}
					if (selected.Count == 1) {
						SocialConduit.SendMessage(selected[0], new ParseModule.Message("UnlockRequest"), onSent);
					} else {
						SocialConduit.SendMessages(selected, new ParseModule.Message("UnlockRequest"), onSent);
					}
				}, 
				"RBRT_Title", 
				"RBRT_Tagline", 
				"GENSF_Button",
				null,
				null,
				false,
				(id) => {
					return MessageTimeGating.CanSendMessage(id, "UnlockRequest");
				},
				"UnlockRequest"
			);
		}
	}

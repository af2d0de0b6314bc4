/*
 * Sets up the friend picker to send LifeRequest messages. An empty selection sends nothing, one
 * friend gets a single send and more friends get a batch send. The id predicate asks
 * MessageTimeGating whether a LifeRequest may go to that friend.
 */
using UnityEngine;

	public class RequestLivesPopup : SelectFriendsPopup {
		
		public RequestLivesPopup() {
			_data = new SelectFriendData(
				(selected, onSent) => {
					if (selected.Count == 0) {
						return;
					}
					if (selected.Count == 1) {
						SocialConduit.SendMessage(selected[0], new ParseModule.Message("LifeRequest"), onSent);
					} else {
						SocialConduit.SendMessages(selected, new ParseModule.Message("LifeRequest"), onSent);
					}
				}, 
				"RLIFE_Title", 
				"RLIFE_Tagline", 
				"GENSF_Button",
				null,
				null,
				false,
				(id) => {
					return MessageTimeGating.CanSendMessage(id, "LifeRequest");
				},
				"LifeRequest"
			);
		}
	}

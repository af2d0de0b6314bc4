/*
 * Friend picker that sends a "Moves" message to every chosen friend in one SendMessages call, even
 * for an empty selection. It has no accent, no enable check and the generic sent text.
 */
using System;
using System.Collections.Generic;
using ParseModule;
using SocialModule;

public class SendMovesPopup : SelectFriendsPopup
{
	public SendMovesPopup(ISocialUser[] friends = null)
	{
		Action<List<string>, Action<bool>> onSelect = delegate(List<string> selected, Action<bool> onSent)
		{
			SocialConduit.SendMessages(selected, new Message("Moves"), onSent);
		};
		_data = new SelectFriendData(onSelect, "SMVS_Title", "SMVS_Tagline", "GENSF_Button", null, friends, false, null, string.Empty);
	}
}

/*
 * Friend picker that sends a "Life" message to the chosen friends. It uses the SendLifeAccent
 * resource as its accent and enables only the friends MessageTimeGating allows to receive a Life
 * message.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using ParseModule;
using SocialModule;
using UnityEngine;
using UserInterface.System;

public class SendLivesPopup : SelectFriendsPopup
{
	public SendLivesPopup(ISocialUser[] friends = null)
	{
		Action<List<string>, Action<bool>> onSelect = delegate(List<string> selected, Action<bool> onSent)
		{
			// An empty selection returns without calling onSent, so the picker gets no completion.
			if (selected.Count == 0)
			{
				return;
			}
			// One friend goes through SendMessage; two or more go through a single SendMessages
			// call.
			if (selected.Count == 1)
			{
				SocialConduit.SendMessage(selected[0], new Message("Life"), onSent);
			}
			else
			{
				SocialConduit.SendMessages(selected, new Message("Life"), onSent);
			}
		};
		GameObject uiAccent = Resources.Load<GameObject>("SendLifeAccent");
		_data = new SelectFriendData(onSelect, "SLIFE_Title", "SLIFE_Tagline", "GENSF_Button", uiAccent, friends, false, (string id) => MessageTimeGating.CanSendMessage(id, "Life"), "Life");
	}
}

/*
 * Pairs a Message with its sender; SocialConduit leaves sender null for Support messages.
 */
using UnityEngine;
using ParseModule;
using SocialModule;

public class LinkedMessage
{
	public Message message;
	public ISocialUser sender;

	public LinkedMessage(Message message, ISocialUser sender)
	{
		this.message = message;
		this.sender = sender;
	}
}

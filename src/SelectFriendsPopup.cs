/*
 * Collects the settings for a friend picker in SelectFriendData and passes them to the picker's
 * control when the popup begins. The base constructor is protected and sets nothing, so subclasses
 * fill _data in their own constructors; Begin then hands the struct to
 * SelectFriendsPopupControl.Init.
 */
using System;
using System.Collections.Generic;
using SocialModule;
using UnityEngine;
using UserInterface.System;

public struct SelectFriendData
{
	/// <summary>
	/// Only onSelect has no default. The text parameters are localization terms with generic
	/// defaults, and a null friends array falls back to SocialNetwork.Service.Friends at
	/// construction time.
	/// </summary>
	public SelectFriendData(Action<List<string>, Action<bool>> onSelect, string titleCode = "GENSF_Title", string tagline = "GENSF_Tagline", string buttonText = "GENSF_Button", GameObject UiAccent = null, ISocialUser[] friends = null, bool downloadImages = false, FriendEnabledCheck friendEnabledCheck = null, string messageType = "")
	{
		this.titleCode = titleCode;
		this.tagline = tagline;
		this.buttonText = buttonText;
		this.onSelect = onSelect;
		this.UiAccent = UiAccent;
		this.friendPool = (friends ?? SocialNetwork.Service.Friends);
		this.downloadImages = downloadImages;
		this.friendEnabledCheck = friendEnabledCheck;
		this.messageType = messageType;
	}

	public string titleCode;

	public string tagline;

	public string buttonText;

	/// <summary>
	/// Called with the selected friend IDs and a completion action whose bool reports whether a
	/// message was sent.
	/// </summary>
	public Action<List<string>, Action<bool>> onSelect;

	public GameObject UiAccent;

	public ISocialUser[] friendPool;

	public bool downloadImages;

	/// <summary>
	/// Optional per-friend check passed on to the tiler; SendLivesPopup uses it for message time
	/// gating.
	/// </summary>
	public FriendEnabledCheck friendEnabledCheck;

	/// <summary>
	/// An empty value gives the generic sent text; any other value picks a MSGSENT_ term.
	/// </summary>
	public string messageType;
}

public class SelectFriendsPopup : Popup
{
	protected SelectFriendsPopup()
	{
	}

	protected override string UiToLoad
	{
		get
		{
			return "SelectFriendsPopup";
		}
	}

	public override void Begin()
	{
		base.Begin();
		SelectFriendsPopupControl control = base.GetControl<SelectFriendsPopupControl>();
		if (control == null)
		{
			return;
		}
		// If the control isn't found, the data is never passed on.
		control.Init(this._data);
	}

	internal SelectFriendData _data;
}

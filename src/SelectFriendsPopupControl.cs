/*
 * Fills the friend picker from SelectFriendData: the localized title, tagline and button text, the
 * friend tiler, and an optional accent object. Send passes the tiler's selection to the data's
 * onSelect along with a completion action. That action shows a sent confirmation when the send
 * succeeded and refreshes the tiler's states.
 */
using System;
using I2.Loc;
using SocialModule;
using UnityEngine;
using UnityEngine.UI;
using UserInterface.System;

public class SelectFriendsPopupControl : AnimatedPopupControl
{
	public void Send()
	{
		if (base.IsAnimating)
		{
			return;
		}
		if (this._data.onSelect != null)
		{
			// The completion can run later, after a send finishes. The confirmation is spawned
			// either way, but the tiler is touched only if this control still exists.
			this._data.onSelect(this._tiler.RetrieveSelected(), delegate(bool sent)
			{
				if (sent)
				{
					this.MessageSentPopup(this._data.messageType);
				}
				// Unity's overloaded == makes this true once the control has been destroyed.
				if (this == null)
				{
					return;
				}
				this._tiler.UpdateDataStates();
			});
		}
	}

	public void Init(SelectFriendData data)
	{
		this._title.text = ScriptLocalization.Get(data.titleCode, false);
		this._tagline.text = ScriptLocalization.Get(data.tagline, false);
		this._send.text = ScriptLocalization.Get(data.buttonText, false);
		this._tiler.SetUp(data.friendPool, data.downloadImages, false, data.friendEnabledCheck);
		if (data.UiAccent != null)
		{
			// A new copy of the accent prefab is made per Init and parented with its local layout
			// kept.
			GameObject accent = UnityEngine.Object.Instantiate<GameObject>(data.UiAccent);
			accent.transform.SetParent(this._accentParent, false);
		}
		// _data is stored last; Send later reads onSelect and messageType from it.
		this._data = data;
	}

	private void MessageSentPopup(string type)
	{
		// For example, messageType "Life" looks up MSGSENT_Life, while null or empty uses
		// BEATF_Sent.
		string text = string.IsNullOrEmpty(type) ? ScriptLocalization.Get("BEATF_Sent", false) : ScriptLocalization.Get(string.Format("MSGSENT_{0}", this._data.messageType), false);
		PopupMachine.Spawn(new GenericTextPopup(ScriptLocalization.Get("BEATF_Success", false), text, null), true);
	}

	[Header("Selection")]
	[SerializeField]
	private Toggle _selectAllButton;

	[Header("Scroll")]
	[SerializeField]
	private RectTransform _scrollTransform;

	[Header("Dynamic Text")]
	[SerializeField]
	private Text _title;

	[SerializeField]
	private Text _tagline;

	[SerializeField]
	private Text _send;

	[Header("Scroller")]
	[SerializeField]
	private FriendContentTiler _tiler;

	[Header("Accent")]
	[SerializeField]
	private Transform _accentParent;

	private SelectFriendData _data;
}

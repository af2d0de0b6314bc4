/*
 * Popup control that exposes a friend content tiler field to the inspector.
 */
using UnityEngine;

public class RequestTicketPopupControl : UserInterface.System.PopupControl {
	[SerializeField] private FriendContentTiler _contentHolder;
	
	public void SetUp() {
		
	}
}

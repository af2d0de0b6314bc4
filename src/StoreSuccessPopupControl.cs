/*
 * On open, writes the purchased product's name into the text field. This is skipped when the field
 * is unassigned or the popup isn't a StoreSuccessPopup.
 */
using UnityEngine;
using UnityEngine.UI;
using UserInterface.System;

public class StoreSuccessPopupControl : PopupControl
{
	public override void BeginPopup()
	{
		base.BeginPopup();
		if (this._goldDisplay == null)
		{
			return;
		}
		StoreSuccessPopup popup = base.GetPopup<StoreSuccessPopup>();
		if (popup == null)
		{
			return;
		}
		this._goldDisplay.text = popup.ProductData.product.name;
	}

	[SerializeField]
	private Text _goldDisplay;
}

/*
 * Popup descriptor for a finished store purchase that carries the bought product's slide data to
 * its control.
 */
using UnityEngine;
using UserInterface.ProductSlide;
using UserInterface.System;

public class StoreSuccessPopup : Popup
{
	public StoreSuccessPopup(ProductSlideData data)
	{
		this.ProductData = data;
	}

	protected override string UiToLoad
	{
		get
		{
			return "StoreSuccessPopup";
		}
	}

	public ProductSlideData ProductData { get; private set; }
}

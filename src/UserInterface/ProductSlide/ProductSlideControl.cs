/*
 * Fills one store product slide with the display name, an optional per-product icon, a popular or
 * best-value badge loaded from Resources, and the price. Fiat products show the large name; fiat
 * and ad-priced products show the main price container, and all others show the small one. Once
 * the product is consumed, found either at setup or later by Update, the button is disabled and
 * greyed and the price reads as owned, and _usingConsumedUi stops further checks. PurchaseProduct
 * starts a store purchase and only logs its result.
 */
using System;
using I2.Loc;
using Purchasing;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface.ProductSlide
{
	public class ProductSlideControl : MonoBehaviour
	{
		public virtual void SetData(ProductSlideData data)
		{
			this._data = data;
			string displayName = data.product.GetDisplayName();
			this._name.text = displayName;
			this._smallName.text = displayName;
			// The icon path is the product id under StoreIcons; a product with no such prefab gets
			// no icon.
			this._iconResource = Resources.Load<GameObject>("StoreIcons/" + data.product.id);
			if (this._iconResource != null)
			{
				this._iconSpawn = UnityEngine.Object.Instantiate<GameObject>(this._iconResource);
				if (this._iconSpawn != null)
				{
					// false keeps the prefab's local position, rotation and scale relative to the
					// slide.
					this._iconSpawn.transform.SetParent(base.transform, false);
				}
			}
			this.SpawnMiscIcon(data);
			bool isFiat = data.currency == Currency.Fiat;
			this.UseLargeText(isFiat);
			string price = data.product.GetPrice();
			this._price.text = price;
			this._priceSmall.text = price;
			// An ad-priced product also shows the main price container, even though its name uses
			// the small text.
			this.UseFiatPrice(isFiat || data.product.currency == Currency.Advertisment);
			// An already consumed product switches to the owned look at once instead of waiting
			// for Update.
			if (data.product.IsConsumed())
			{
				this.SetButtonPurchased();
			}
			// _data and _productSlideData hold the same value; Update reads the first and
			// PurchaseProduct the second.
			this._productSlideData = data;
		}

		private void SpawnMiscIcon(ProductSlideData data)
		{
			GameObject iconPrefab;
			switch (data.product.displayStatus)
			{
			case ProductDisplayStatus.Popular:
				iconPrefab = Resources.Load<GameObject>(POPULAR_RESOURCE);
				break;
			case ProductDisplayStatus.BestValue:
				iconPrefab = Resources.Load<GameObject>(BESTVALUE_RESOURCE);
				break;
			default:
				// Any other display status gets no badge.
				iconPrefab = null;
				break;
			}
			if (iconPrefab == null)
			{
				return;
			}
			GameObject icon = UnityEngine.Object.Instantiate<GameObject>(iconPrefab);
			if (icon != null)
			{
				icon.transform.SetParent(base.transform, false);
			}
		}

		private void UseLargeText(bool largeText)
		{
			this._name.gameObject.SetActive(largeText);
			this._smallName.gameObject.SetActive(!largeText);
		}

		private void UseFiatPrice(bool isFiat)
		{
			this._priceContainer.SetActive(isFiat);
			this._priceSmallContainer.SetActive(!isFiat);
		}

		public void PurchaseProduct()
		{
			Purchasing.Store.Purchase(this._productSlideData.product, delegate(PurchaseResult result)
			{
				Debug.Log("Purchase Complete: " + result);
			});
		}

		private void Update()
		{
			// After switching to the owned look, the per-frame consumed check stops.
			if (this._usingConsumedUi)
			{
				return;
			}
			// Polled every frame, so a product consumed while the slide is open switches to the
			// owned look.
			if (this._data.product.IsConsumed())
			{
				this.SetButtonPurchased();
			}
		}

		public void SetButtonPurchased()
		{
			this._usingConsumedUi = true;
			this._button.interactable = false;
			this._button.image.color = new Color(0.72f, 0.72f, 0.72f, 1f);
			// Forces the main price container because _price is the text that receives the owned
			// term.
			this.UseFiatPrice(true);
			this._price.text = ScriptLocalization.Get("BSTORE_OwnedItem", false);
		}

		private const string POPULAR_RESOURCE = "StoreIcons/Popular";

		private const string BESTVALUE_RESOURCE = "StoreIcons/BestValue";

		[Header("Name")]
		[SerializeField]
		private Text _name;

		[SerializeField]
		private Text _smallName;

		[Header("Price")]
		[SerializeField]
		private Text _price;

		[SerializeField]
		private Text _priceSmall;

		[SerializeField]
		private GameObject _priceContainer;

		[SerializeField]
		private GameObject _priceSmallContainer;

		[Header("Button")]
		[SerializeField]
		private Button _button;

		private ProductSlideData _data;

		private GameObject _iconResource;

		private GameObject _iconSpawn;

		private bool _usingConsumedUi;

		private ProductSlideData _productSlideData;
	}
}

/*
 * Builds a store popup from StoreData. Each product is wrapped with the store's currency and type
 * into ProductSlideData, the title and gold display are set by store type, and one
 * ProductSlideControl is spawned per product. Lists longer than _showScrollWhenAbove go into the
 * scroll container with the scroll view shown; shorter ones go into the plain container. The slide
 * prefab comes from the current UiState's resources when it has one, otherwise from Resources.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using UserInterface.ProductSlide;
using UserInterface.System;

namespace UserInterface.Store
{
	public class StorePopupControl : AnimatedPopupControl
	{
		public void Init(StoreData data)
		{
			List<ProductSlideData> list = new List<ProductSlideData>();
			// An empty product list spawns no slides but still sets the header.
			for (int i = 0; i < data.products.Count; i++)
			{
				list.Add(new ProductSlideData
				{
					product = data.products[i],
					currency = data.currency,
					type = data.type
				});
			}
			this.SetHeader(data.type);
			this.Spawn(list);
		}

		private void SetHeader(StoreType type)
		{
			// Without a title text, the gold display is left untouched as well.
			if (this._titleText == null)
			{
				return;
			}
			// The gold display is shown by default and hidden only for the gold store type.
			this._goldDisplay.SetActive(true);
			string term;
			switch (type)
			{
			case StoreType.Gold:
				term = "GSTORE_Title";
				this._goldDisplay.SetActive(false);
				break;
			case StoreType.Booster:
				term = "BSTORE_Title";
				break;
			default:
				term = "STORE_Store";
				break;
			}
			this._titleText.text = ScriptLocalization.Get(term, false);
		}

		private void Spawn(List<ProductSlideData> products)
		{
			bool useScroll;
			// With the default threshold of 7, eight products use the scroll view and seven use
			// the plain container.
			if (products.Count > this._showScrollWhenAbove)
			{
				this._scrollMain.SetActive(true);
				useScroll = true;
			}
			else
			{
				this._scrollMain.SetActive(false);
				useScroll = false;
			}
			ProductSlideControl prefab = null;
			UiState uiState = StateMachine.State as UiState;
			if (uiState != null)
			{
				// The as cast yields null when the resource isn't a ProductSlideControl, which
				// falls through to the Resources load.
				prefab = uiState.GetResource(_SLIDE_RESOURCE) as ProductSlideControl;
			}
			if (prefab == null)
			{
				prefab = Resources.Load<ProductSlideControl>(_SLIDE_RESOURCE);
			}
			for (int i = 0; i < products.Count; i++)
			{
				this.SpawnProduct(products[i], prefab, useScroll);
			}
		}

		private void SpawnProduct(ProductSlideData data, ProductSlideControl prefab, bool useScroll)
		{
			ProductSlideControl slide = UnityEngine.Object.Instantiate<ProductSlideControl>(prefab);
			if (slide == null)
			{
				Debug.LogError("Could not create slide prefab", this);
				return;
			}
			// false keeps the prefab's local layout under whichever container is chosen.
			slide.transform.SetParent(useScroll ? this._scrollContainer : this._container, false);
			slide.SetData(data);
		}

		public void OpenGoldStore()
		{
			StorePopup.SpawnGoldStore(true);
		}

		private const string _SLIDE_RESOURCE = "StoreSlide";

		[Header("Spawn Container")]
		[SerializeField]
		private RectTransform _container;

		[Header("Updateable Text")]
		[SerializeField]
		private Text _titleText;

		[Header("Gold Display")]
		[SerializeField]
		private GameObject _goldDisplay;

		[Header("Scroll")]
		[SerializeField]
		private GameObject _scrollMain;

		[SerializeField]
		private RectTransform _scrollContainer;

		[SerializeField]
		private int _showScrollWhenAbove = 7;
	}
}

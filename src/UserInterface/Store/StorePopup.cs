/*
 * Store popup descriptor that keeps a StoreData and hands it to StorePopupControl.Init when the
 * popup begins. Each static Spawn helper builds a StoreData for one product list and spawns the
 * popup through PopupMachine, with overlay defaulting to true.
 */
using Purchasing;
using UnityEngine;
using UserInterface.System;

namespace UserInterface.Store
{
	public class StorePopup : Popup
	{
		protected override string UiToLoad
		{
			get
			{
				return "StorePopup";
			}
		}

		public StorePopup(StoreData data)
		{
			this._storeData = data;
		}

		public override void Begin()
		{
			base.Begin();
			StorePopupControl control = base.GetControl<StorePopupControl>();
			if (control == null)
			{
				return;
			}
			control.Init(this._storeData);
		}

		public static void SpawnGoldStore(bool overlay = true)
		{
			// Only the gold store sets currency to Fiat, which gives its slides the large name and
			// main price. The gold store leaves type unset, while the other stores leave currency
			// unset.
			StorePopup popup = new StorePopup(new StoreData
			{
				currency = Currency.Fiat,
				products = ProductList.AcornStoreProducts
			});
			PopupMachine.Spawn(popup, overlay);
		}

		public static void SpawnBoosterStore(bool overlay = true)
		{
			StorePopup popup = new StorePopup(new StoreData
			{
				products = ProductList.BoosterStoreProducts,
				type = StoreType.Booster
			});
			PopupMachine.Spawn(popup, overlay);
		}

		public static void SpawnHintStore(bool overlay = true)
		{
			StorePopup popup = new StorePopup(new StoreData
			{
				products = ProductList.HintStoreProducts,
				type = StoreType.Hint
			});
			PopupMachine.Spawn(popup, overlay);
		}

		public static void SpawnTotemStore(bool overlay = true)
		{
			StorePopup popup = new StorePopup(new StoreData
			{
				products = ProductList.TotemStoreProducts,
				type = StoreType.Totem
			});
			PopupMachine.Spawn(popup, overlay);
		}

		private StoreData _storeData;
	}
}

/*
 * Startup UI state that shows a loading screen while social, game-service, ad, user-login,
 * product, billing and announcement setup run through callbacks. Each finished step calls
 * FinishLoad, which counts completions and ends the loader once the count reaches _loadsStarted;
 * no scene is loaded here.
 */
using UnityEngine;
using System.Collections.Generic;
using UserInterface.System;

namespace UserInterface
{
	public class FirstLoadState : UiState
	{
		private int _loadsStarted;
		private int _loadsEnded;
		private FirstLoadControl _loadControl;

		public override string SceneToLoad { get { return null; } } //Dont load scene here!
		protected override string UiToLoad { get { return "FirstLoadUi"; } }

		public FirstLoadState() : base() {}

		public override void BeginState()
		{
			base.BeginState();
			EscapeCatcher.Spawn();
			LanguageGlobal.AutoDetect(false);

			_loadsEnded = 0;

			// Six completions are expected: social init, the game-service login or failed init,
			// user login, the game-service check, product refresh, and announcements or their skip
			// when the server is unreachable; each path calls FinishLoad once per step.
			_loadsStarted = 6; //Making sure count is correct

			SocialConduit.Init(result => {
				if (Log.Validate(Log.Type.Social, Log.Verbosity.Info))
					Debug.Log(string.Format("Initialised Social Network: {0} - Error: {1}", result.Succeeded, result.error));

				SetAnalyticsDemographics();

				FinishLoad();
			});

			MapConstants.SetPuzzleBreakdown();

			SocialModule.GameService.Service.Init(GameServiceCallback);

			AdVendor.Init();

			BeginLoader();
			// Checked right away as well, in case every step already finished.
			CheckLoaded();
		}

		private void SetAnalyticsDemographics()
		{
			int age = -1;
			global::System.DateTime date;
			if (global::System.DateTime.TryParseExact(SocialModule.SocialNetwork.Service.Birthday, "MM/dd/yyyy", global::System.Globalization.CultureInfo.InvariantCulture, global::System.Globalization.DateTimeStyles.None, out date))
			{
				// Age uses calendar years alone; -1 is sent when the birthday is missing or not in
				// MM/dd/yyyy form.
				age = global::System.DateTime.Now.Year - date.Year;
			}
			LevelAnalytics.SetDemographicData(SocialModule.SocialNetwork.Service.Gender, age);
		}

		private void GameServiceCallback(SocialModule.Result initResult)
		{
			if (initResult.Succeeded)
			{
				SocialModule.GameService.Service.Login((loginResult, user) => {
					if (loginResult.Succeeded)
					{
						FinishLoad();
					}
					else
					{
						if (Log.Validate(Log.Type.Server, Log.Verbosity.Warning))
							Debug.LogWarning("FirstLoadState : GameService.Login() - Login failed with " + loginResult.error);

						FinishLoad();
					}
					// User login starts whatever the game-service login result, after that step is
					// counted.
					UserLogin();
				});
			}
			else
			{
				if (Log.Validate(Log.Type.Server, Log.Verbosity.Warning))
					Debug.LogWarning("FirstLoadState : GameService.Init() - Init failed with " + initResult.error);

				FinishLoad();
				UserLogin();
			}
		}

		private void UserLogin()
		{
			ParseModule.UserController.Login(() => {
				FinishLoad();

				ParseModule.UserController.CheckGameService(() => {
					FinishLoad();

					ParseModule.ProductController.CheckProductRefresh(() => {
						ProductList.SetProducts(ParseModule.ProductController.VirtualProducts);
						ProductList.SetProducts(ParseModule.ProductController.FiatProducts);

						Purchasing.Biller.Init(ProductList.GetDefinitions(), (state, prices) => {
							if (state == Purchasing.BillerState.Ready)
							{
								//Apply prices
								Dictionary<string, Purchasing.StoreProduct> products =
									new Dictionary<string, Purchasing.StoreProduct>();

								// Indexes store products by id so billing prices can be applied;
								// Dictionary.Add throws on a duplicate id, and prices for unknown
								// ids are skipped.
								for (int i = 0; i < ProductList.AcornStoreProducts.Count; i++)
									products.Add(ProductList.AcornStoreProducts[i].id, ProductList.AcornStoreProducts[i]);

								foreach (KeyValuePair<string, string> entry in prices)
								{
									if (products.ContainsKey(entry.Key))
										products[entry.Key].price = entry.Value;
								}
							}
						});

						// Counted right after Biller.Init is called, not when billing reports
						// ready.
						FinishLoad();
					});

					if (Reachability.IsServerReachable)
						ParseModule.AnnouncementDownloader.Fetch(FinishLoad);
					else
						FinishLoad();
				});
			});
		}

		private void FinishLoad()
		{
			_loadsEnded++;
			CheckLoaded();
		}

		public void CheckLoaded()
		{
			if (_loadsEnded >= _loadsStarted)
			{
				EndLoader();
			}
		}

		private void FindControl()
		{
			if (_loadControl == null)
				_loadControl = SpawnedUi.GetComponent<FirstLoadControl>();
		}

		private void BeginLoader()
		{
			FindControl();
			// With no FirstLoadControl on the spawned UI, the loader calls do nothing.
			if (_loadControl == null)
				return; //For editor
			_loadControl.BeginLoader();
		}

		private void EndLoader()
		{
			FindControl();
			if (_loadControl == null)
				return; //For editor

			_loadControl.EndLoader();
		}
	}
}

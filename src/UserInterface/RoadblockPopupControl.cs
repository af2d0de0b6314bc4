/*
 * Handles the roadblock popup's buttons: start a puzzle, ask friends, play roadblock levels, pay
 * gold to pass, or watch an ad. A finished ad updates the game state's RbFriendIDs list.
 * SetPictures draws that list as puzzle sprites for Quest entries and friend profile pictures for
 * the rest. The popup closes once the list reaches MapConstants.ROADBLOCK_PUZZLES entries, or
 * after a successful gold purchase. StartPuzzle and PlayPuzzles read _data, so SetData has to run
 * first.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using ParseModule;
using Purchasing;
using SocialModule;
using UnityEngine;
using UnityEngine.UI;
using UserInterface.System;

namespace UserInterface
{
	public class RoadblockPopupControl : AnimatedPopupControl
	{
		public void StartPuzzle()
		{
			if (base.IsAnimating)
			{
				return;
			}
			base.Close();
			// The game state gets a new LevelData built from the map alone, not the stored _data.
			StateMachine.LoadNewState(new GameState(new LevelData(this._data.map)));
		}

		public void AskFriends()
		{
			if (base.IsAnimating)
			{
				return;
			}
			// Logged-out players get a connect prompt with the roadblock term instead of the
			// ticket request.
			if (!SocialNetwork.Service.IsLoggedIn)
			{
				PopupMachine.Spawn(new ConnectHelpPopup("CONH_RoadblockPass"), true);
			}
			else
			{
				PopupMachine.Spawn(new RequestTicketPopup(), true);
			}
		}

		public void PlayPuzzles()
		{
			if (base.IsAnimating)
			{
				return;
			}
			// With no lives, the life popup opens and this popup stays open.
			if (LifeTracker.Instance.Life < 1)
			{
				PopupMachine.Spawn(new LifePopup(false), true);
				return;
			}
			base.Close();
			if (FirstPlayAnalytics.IsFirstPlay())
			{
				AnalyticsEventHandler.firstPlay.FireEvent("Play Roadblock Puzzle");
			}
			PopupMachine.Spawn(new RoadblockLevelsPopup(this._data), true);
		}

		public void UnlockGold()
		{
			if (base.IsAnimating)
			{
				return;
			}
			BoosterProduct passRoadblock = ProductList.PassRoadblock;
			if (passRoadblock == null)
			{
				Debug.LogError("Pass Roadblock product is null");
				return;
			}
			// With enough gold, a confirmation opens whose action buys the pass; otherwise the
			// gold store opens. For example, 50 gold against a virtualPrice of 80 goes to the gold
			// store.
			if (WalletController.Currency >= passRoadblock.virtualPrice)
			{
				PopupMachine.Spawn(new RoadblockSkipPopup(delegate
				{
					Purchasing.Store.Purchase(passRoadblock, delegate(PurchaseResult result)
					{
						// A purchase that doesn't succeed leaves the roadblock popup open.
						if (result != PurchaseResult.Succeeded)
						{
							return;
						}
						if (FirstPlayAnalytics.IsFirstPlay())
						{
							AnalyticsEventHandler.firstPlay.FireEvent("Pay To Pass Roadblock");
						}
						// This closes the roadblock popup; the skip popup's own Confirm closes the
						// skip popup after running this action.
						base.Close();
					});
				}), true);
			}
			else
			{
				Store.StorePopup.SpawnGoldStore(true);
			}
		}

		public void WatchAd()
		{
			if (AdVendor.IsAvailable())
			{
				AdVendor.IncentivisedAd(delegate(AdResult result)
				{
					// Only a finished ad counts; any other result changes nothing.
					if (result != AdResult.Finished)
					{
						return;
					}
					AnalyticsEventHandler.addPass.FireEvent("Pass Roadblock Stage");
					GameStateController.UpdateCompletedQuests(null);
					GameStateController.SetGateTimer(true, null);
					GameStateController.UpdateFriendIDs("Quest", null);
					// For example, if ROADBLOCK_PUZZLES is 3 and the list now holds 3 entries, the
					// popup closes; with 2 entries it only refreshes the icons.
					if (GameStateController.GameState.RbFriendIDs.Count >= MapConstants.ROADBLOCK_PUZZLES)
					{
						base.Close();
					}
					else
					{
						this.SetPictures();
					}
				});
			}
			else
			{
				PopupMachine.Spawn(new GenericTextPopup(ScriptLocalization.Get("GSTORE_Fail", false), ScriptLocalization.Get("ADFAIL_None", false), ScriptLocalization.Get("GSTORE_Okay", false), null), true);
			}
		}

		public void SetData(LevelData data)
		{
			this._data = data;
		}

		public override void BeginPopup()
		{
			base.BeginPopup();
			this.SetPictures();
			AudioPool.Instance.PlayGoblinLaughSound();
		}

		private void SetPictures()
		{
			List<string> rbFriendIDs = GameStateController.GameState.RbFriendIDs;
			if (rbFriendIDs == null)
			{
				return;
			}
			// At most one entry per icon is shown: 3 icons and 5 IDs fill 3 icons, while 5 icons
			// and 2 IDs fill 2 and leave the rest unchanged.
			int shown = Mathf.Min(this._icons.Length, rbFriendIDs.Count);
			for (int i = 0; i < shown; i++)
			{
				// A Quest entry gets the puzzle sprite instead of a profile picture.
				if (rbFriendIDs[i] == "Quest")
				{
					this._icons[i].sprite = this._puzzleSprite;
				}
				else
				{
					this.AssignFriendPic(this._icons[i], rbFriendIDs[i]);
				}
			}
		}

		private void AssignFriendPic(Image icon, string id)
		{
			// The picture arrives in a callback; on an error, the icon keeps its current sprite.
			SocialNetwork.Service.RetrieveProfilePicture(id, delegate(Result result, Texture2D texture)
			{
				if (string.IsNullOrEmpty(result.error))
				{
					icon.sprite = SpriteTools.SpriteFromTexture(texture);
				}
			});
		}

		private LevelData _data;

		[Header("Icon Textures")]
		[SerializeField]
		private Sprite _puzzleSprite;

		[SerializeField]
		private Sprite _unknownSprite;

		[Header("Icon Objects")]
		[SerializeField]
		private Image[] _icons;
	}
}

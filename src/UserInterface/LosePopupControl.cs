/*
 * Handles the lose popup's buttons. Returning to the map plays a life-loss sound and animation,
 * and only after it finishes loads the map and closes. Meanwhile _isLifeFalling blocks the other
 * guarded buttons and Close. Buying moves pays from the wallet when the player can afford it, or
 * opens the gold store otherwise. A finished ad grants one move, and retry restarts the level.
 */
using System.Collections;
using UnityEngine;
using UserInterface.Store;
using UserInterface.System;

namespace UserInterface
{
    public class LosePopupControl : AnimatedPopupControl
    {
        [SerializeField]
        private LifeLossFall _lifeFall;

        /// <summary>
        /// True while the life-loss animation runs. ReturnToMap, BuyMoves, OpenGoldStore, Close and
        /// Escape all return early while it is set.
        /// </summary>
        private bool _isLifeFalling;

        public void ReturnToMap()
        {
            if (_isLifeFalling)
            {
                return;
            }

            if (IsAnimating)
            {
                return;
            }

            AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.loseLife);
            // The map state loads before Close. Close only takes effect because the coroutine
            // clears _isLifeFalling before running this callback.
            StartCoroutine(ConfirmQuitCoroutine(() =>
                {
                    LosePopup popup = GetPopup<LosePopup>();

                    if (popup != null)
                    {
                        popup.MapReturn();
                    }

                    Close();
                }));
        }

        private IEnumerator ConfirmQuitCoroutine(global::System.Action callback)
        {
            _isLifeFalling = true;
            _lifeFall.StartLerp();
            // Waits the life fall's own WaitTime so the callback follows its animation.
            yield return new WaitForSeconds(_lifeFall.WaitTime);
            _isLifeFalling = false;
            if (callback != null)
            {
                callback();
            }
        }

        public void BuyMoves()
        {
            if (_isLifeFalling)
            {
                return;
            }

            if (IsAnimating)
            {
                return;
            }

            Purchasing.BoosterProduct moreMoves = ProductList.MoreMoves;

            if (moreMoves == null)
            {
                Debug.LogError("More Moves product is null");
                return;
            }

            // The wallet must cover the virtual price. For example, 50 coins against a price of 60
            // opens the gold store instead.
            if (ParseModule.WalletController.Currency >= moreMoves.virtualPrice)
            {
                Purchasing.Store.Purchase(moreMoves, result =>
                    {
                        // Only a successful purchase closes the popup. Any other result leaves it
                        // open.
                        if (result == Purchasing.PurchaseResult.Succeeded)
                        {
                            Close();
                        }
                    });
            }
            else
            {
                OpenGoldStore();
            }
        }

        public void WatchAd()
        {
            if (AdVendor.IsAvailable())
            {
                AdVendor.IncentivisedAd(result =>
                    {
                        // The result is acted on only when the ad finished and a puzzle instance
                        // exists. Then exactly one move is added, the analytics event fires and
                        // the popup closes.
                        if (result == AdResult.Finished)
                        {
                            if (Puzzle.Instance)
                            {
                                Puzzle.Instance.AddMovesContinue(1);
                                AnalyticsEventHandler.addPass.FireEvent("Add Extra Move");
                                Close();
                            }
                        }
                    });
            }
            else
            {
                // When no ad is available, a localized text popup explains the failure instead.
                PopupMachine.Spawn(new GenericTextPopup(I2.Loc.ScriptLocalization.Get("GSTORE_Fail"), 
                                                        I2.Loc.ScriptLocalization.Get("ADFAIL_None"),
                                                        I2.Loc.ScriptLocalization.Get("GSTORE_Okay")), true);
            }
        }

        public void OpenGoldStore()
        {
            if (_isLifeFalling)
            {
                return;
            }

            StorePopup.SpawnGoldStore(true);
        }

        public override void Close()
        {
            if (_isLifeFalling)
            {
                return;
            }

            base.Close();
        }

        public void Retry()
        {
            if (IsAnimating)
            {
                return;
            }

            LosePopup popup = GetPopup<LosePopup>();

            if (popup != null)
            {
                popup.RestartLevel();
            }

            Close();
        }

        public override void Escape()
        {
            if (_isLifeFalling)
            {
                return;
            }

            // Escape behaves like the map button, so it also plays the life-loss animation before
            // leaving.
            ReturnToMap();
        }
    }
}

/*
 * Tests the acorn wallet, the three stores, real-money and acorn purchases, boosters and rewarded
 * ads by driving a booted game through text commands. The assertions check the live state,
 * Bank.Gold and the saved copy returned by MapPlay.Saved. Most tests start from OnTheMap, which
 * scores the first level and lands on the map with the starting 30 acorns. Buy opens a store,
 * presses a product's button at the place Place finds, and then closes every popup. The acorn sums
 * asserted below are worked from the 30 start and the listed store prices.
 */
using System;
using System.Globalization;
using System.Linq;
using Host;
using ParseModule;
using Purchasing;
using UnityEngine;
using UnityEngine.UI;
using UserInterface.ProductSlide;
using UserInterface.Store;
using UserInterface.System;
using Xunit;

namespace Game.Tests
{
    /// <summary>Acorns, the stores, real-money and acorn purchases, boosters and rewarded ads (JOBS J50-J54).</summary>
    public class EconomyTests
    {
        #region Helpers

        /// <summary>Boots a player who has played the first puzzle, and takes them to the map.</summary>
        internal static GameHost OnTheMap()
        {
            var host = Play.Boot();
            // Two stars and a score of 100 for level 0,0,0 are written on the engine loop, so the
            // player has a played first puzzle before PlayNow is pressed.
            EngineLoop.Invoke(() =>
            {
                GameStateController.UpdateUserStarCount(0, 0, 0, 2);
                GameStateController.UpdateUserScore(new LevelData(0, 0, 0), 100f);
            });
            host.Command("click PlayNow");
            // The wait ends once a map control exists. A further "wait 1" command runs before the
            // host is handed back.
            Play.Until(() => UnityEngine.Object.FindObjectOfType<UserInterface.MapControl>() != null);
            host.Command("wait 1");
            return host;
        }

        /// <summary>From the map to the totem, its screen shown.</summary>
        static void ToTotem(GameHost host)
        {
            host.Command("click LoadTotemScene");
            Play.Until(() => UnityEngine.Object.FindObjectOfType<TotemControl>() != null);
        }

        /// <summary>The texts shown by the open popup of that control.</summary>
        internal static string[] TextsOf<T>() where T : Component
        {
            // Only the first control of that type is read. Texts under inactive objects and empty
            // texts are dropped, and the rest keep their hierarchy order, which the store listings
            // below depend on.
            return UnityEngine.Object.FindObjectOfType<T>().GetComponentsInChildren<Text>()
                .Where(t => t.gameObject.activeInHierarchy && !string.IsNullOrEmpty(t.text)).Select(t => t.text).ToArray();
        }

        static ParseModule.LocalData.GameState State
        {
            // Reads the local user's in-memory game state, not the saved copy that MapPlay.Saved
            // returns.
            get { return UserController.LocalUser.GameState; }
        }

        /// <summary>Opens a store and presses the buy button of one of its products.</summary>
        static void Buy(GameHost host, Action openStore, string productId)
        {
            openStore();
            // The product's place in the store, counted from 1, follows the command so that this
            // product's button is pressed rather than the one a bare press hits.
            host.Command("click PurchaseProduct " + Place(productId));
            host.Command("wait 1");
            // Every popup is closed so that the next store opens from a clear screen.
            Play.CloseAll(host);
        }

        /// <summary>Where the open store lists a product, from 1.</summary>
        static int Place(string productId)
        {
            // _data is private, so it is read by reflection. If the field is renamed, GetField
            // returns null and the GetValue call below throws.
            var field = typeof(ProductSlideControl).GetField("_data", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // Slides are ordered by sibling index to match the order on screen. A product that is
            // not listed gives IndexOf -1, and so a place of 0.
            return UnityEngine.Object.FindObjectsOfType<ProductSlideControl>().OrderBy(s => s.transform.GetSiblingIndex())
                .Select(s => ((ProductSlideData)field.GetValue(s)).product.id).ToList().IndexOf(productId) + 1;
        }

        #endregion

        #region J50 the acorn wallet

        [Fact]
        public void ANewPlayerHasThirtyAcorns()
        {
            Fresh.Run(() =>
            {
                var host = OnTheMap();
                host.Command("click OpenBoosterStore");
                // The booster store's gold display shows 30 for a new player, the same figure the
                // save holds.
                Assert.Equal("30", TextsOf<GoldDisplay>().Single());
                Assert.Equal(30, MapPlay.Saved().Wallet.Currency);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void NotEnoughAcornsTakesNothingAndOpensTheGoldStore()
        {
            Fresh.Run(() =>
            {
                var host = OnTheMap();
                host.Command("click OpenBoosterStore");
                // The first bare press buys unlimited lives for 25 acorns, leaving 30 - 25 = 5.
                // The second finds 5 too few, takes nothing and opens the gold store over the
                // booster store. That gives two store popups and still one virtual receipt.
                host.Command("click PurchaseProduct");
                host.Command("click PurchaseProduct");

                Assert.Equal(5, Bank.Gold);
                Assert.Single(UserController.LocalUser.Wallet.VirtualReceipts);
                Assert.Contains("GSTORE_Title", host.TextsShown());
                Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<StorePopupControl>().Length);
                Assert.Equal(5, MapPlay.Saved().Wallet.Currency);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion

        #region J51 the stores

        [Fact]
        public void EachStoreListsItsProductsInOrderWithTheirBadges()
        {
            Fresh.Run(() =>
            {
                var host = OnTheMap();
                host.Command("click OpenStore");
                // Texts come in screen order, with each product's texts together and a badge such
                // as Popular after the product it marks. The gold store's first pack is the
                // watched ad worth 3 acorns.
                Assert.Equal(new[] { "GSTORE_Title", "3", "GSTORE_WatchAd", "20", "$0.99", "60", "$1.99", "Popular", "150", "$2.99", "Best Value" },
                    TextsOf<StorePopupControl>());
                host.Command("click Close");

                host.Command("click OpenBoosterStore");
                // After the title and the wallet's 30, each booster's name comes with its acorn
                // price: hints 10, refill 12, extra lives 20, moves percent 30 and unlimited lives
                // 25.
                Assert.Equal(new[] { "BSTORE_Title", "30", "BSTORE_Hints", "10", "BSTORE_RefillLives", "12", "BSTORE_ExtraLives", "20", "Popular",
                    "BSTORE_MovesPercent", "30", "Best Value", "BSTORE_UnlimitedLives", "25" }, TextsOf<StorePopupControl>());
                host.Command("click Close");

                ToTotem(host);
                host.Command("click OpenStore");
                // The totem's store lists spin tokens and a watched ad after the wallet's 30.
                Assert.Equal(new[] { "STORE_Store", "30", "BSTORE_SpinTokens", "5", "BSTORE_SpinTokens", "GSTORE_WatchAd" }, TextsOf<StorePopupControl>());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void UnderADecimalCommaLanguageTheGoldStoreIsPriced()
        {
            Fresh.Run(() =>
            {
                // Both cultures are kept first and restored in finally, so the Russian setting
                // does not carry over into tests that run later.
                CultureInfo phone = CultureInfo.CurrentCulture, phoneUi = CultureInfo.CurrentUICulture;
                try
                {
                    // A phone set to Russian: the game is shown in it, and its numbers write "1,00".
                    CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
                    var host = OnTheMap();
                    host.Command("click OpenStore");
                    // The price text must stay "$0.99", written with a point under this culture,
                    // and opening the store must log no errors.
                    Assert.Contains("$0.99", TextsOf<StorePopupControl>());
                    Assert.Empty(EngineLoop.Errors);
                }
                finally
                {
                    CultureInfo.CurrentCulture = phone;
                    CultureInfo.CurrentUICulture = phoneUi;
                }
            });
        }

        #endregion

        #region J52 real-money purchases

        [Fact]
        public void AnUnpaidPurchaseIsRecordedAsFailedAndSaysSo()
        {
            Fresh.Run(() =>
            {
                var host = OnTheMap();
                host.Command("click OpenStore");
                // The bare press buys the 150-acorn pack. With no payment made, closing the store
                // leaves only the failure popup.
                host.Command("click PurchaseProduct");
                host.Command("click Close");

                Assert.Equal(new[] { "GenericTextPopup" }, host.OpenPopups());
                Assert.Contains("GSTORE_Fail", host.TextsShown());
                // Nothing is credited and no fiat receipt is kept. The save's support record holds
                // one failed entry naming the product and marked unpaid.
                Assert.Equal(30, Bank.Gold);
                Assert.Empty(UserController.LocalUser.Wallet.FiatReceipts);
                string failed = MapPlay.Saved().Support.FailedPurchases.Single();
                Assert.Contains("foresthome.acorns.150", failed);
                Assert.Contains("unpaid", failed);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void APaidPurchaseCreditsTheAcornsAndKeepsTheReceipt()
        {
            Fresh.Run(() =>
            {
                // The flag is set before the host boots, and the purchase below then succeeds.
                Unibiller.PaidForTests = true;
                var host = OnTheMap();
                host.Command("click OpenStore");
                host.Command("click PurchaseProduct");
                host.Command("click Close");

                Assert.Equal(new[] { "PurchaseSuccessPopup" }, host.OpenPopups());
                Assert.Contains("150 GLOBAL_Acorns", host.TextsShown());
                var saved = MapPlay.Saved();
                // 30 starting acorns plus the 150 pack make 180, and the receipt names that pack.
                Assert.Equal(180, saved.Wallet.Currency);
                Assert.Contains("foresthome.acorns.150", saved.Wallet.FiatReceipts.Single());
                Assert.Empty(saved.Support.FailedPurchases);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion

        #region J53 acorn purchases and boosters

        [Fact]
        public void UnlimitedLivesBoughtInTheBoosterStoreLastTwoHours()
        {
            Fresh.Run(() =>
            {
                var host = OnTheMap();
                // Two lives are taken first, so the check below shows the purchase bringing lives
                // back to 5.
                EngineLoop.Invoke(() => LifeTracker.Instance.TakeLife(2));
                host.Command("click OpenBoosterStore");
                host.Command("click PurchaseProduct");
                host.Command("click Close");

                Assert.Equal(new[] { "PurchaseSuccessPopup" }, host.OpenPopups());
                Assert.Contains("BSTORE_UnlimitedLives", host.TextsShown());
                // 30 - 25 = 5 acorns remain after the unlimited-lives price.
                Assert.Equal(5, Bank.Gold);
                Assert.Equal(5, State.Lives);
                Assert.True(LifeTracker.Instance.UnlimitedLives());
                double hours = (State.UnlimitedLivesTimeOut - DateTime.UtcNow).TotalHours;
                // The timeout lies two hours after the purchase. The lower bound of 1.99 hours
                // allows for the time that passes between buying and this check.
                Assert.InRange(hours, 1.99, 2.0);
                var saved = MapPlay.Saved();
                Assert.Equal(5, saved.Wallet.Currency);
                Assert.Contains("foresthome.virtual.unlimitedLives", saved.Wallet.VirtualReceipts.Single());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void EachBoosterGivesWhatItSaysForItsPrice()
        {
            Fresh.Run(() =>
            {
                var host = OnTheMap();
                // 100 acorns are added to the starting 30 so that all three boosters can be paid.
                // Three lives are taken so the refill has something to restore.
                EngineLoop.Invoke(() => Bank.CreditBalance(100));
                EngineLoop.Invoke(() => LifeTracker.Instance.TakeLife(3));
                Buy(host, () => host.Command("click OpenBoosterStore"), "foresthome.virtual.refillLives");
                Assert.Equal(5, State.Lives);
                Buy(host, () => host.Command("click OpenBoosterStore"), "foresthome.virtual.extraLives");
                // Extra lives raises the maximum from 5 to 8 and fills lives up to it.
                Assert.Equal(8, State.MaxLives);
                Assert.Equal(8, State.Lives);
                ToTotem(host);
                Buy(host, () => host.Command("click OpenStore"), "foresthome.virtual.spinToken.1");
                Assert.Equal(1, State.SpinTokens);
                // 130 minus the refill's 12, extra lives' 20 and one spin token's 5 leaves 93,
                // with one virtual receipt per purchase.
                Assert.Equal(130 - 12 - 20 - 5, Bank.Gold);
                Assert.Equal(3, MapPlay.Saved().Wallet.VirtualReceipts.Count);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void WithNoHintsLeftTheHintButtonSellsHints()
        {
            Fresh.Run(() =>
            {
                GameHost host = PuzzleTests.Open(0, 0, 3);
                host.Command("click Close");
                EngineLoop.Invoke(() => State.Hints = 0);
                host.Command("click Hint");
                // With hints at 0, the hint button opens a store holding only the hints pack at 10
                // acorns.
                Assert.Equal(new[] { "STORE_Store", "30", "BSTORE_Hints", "10" }, TextsOf<StorePopupControl>());
                host.Command("click PurchaseProduct");

                // The pack gives 3 hints for 10 acorns, leaving 20 of the 30.
                Assert.Equal(3, State.Hints);
                Assert.Equal(20, Bank.Gold);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void OutOfMovesThreeMoreAreBoughtForAcornsOrTheGoldStoreOpens()
        {
            Fresh.Run(() =>
            {
                GameHost host = PuzzleTests.Open(0, 0, 0);
                PuzzleEndTests.SpendAllMoves(host);
                // 7 acorns are one short of the 8 that three moves cost, so BuyMoves opens the
                // gold store on top of the lose popup.
                EngineLoop.Invoke(() => WalletController.Currency = 7);
                host.Command("click BuyMoves");
                Assert.Equal(new[] { "StorePopup", "LosePopup" }, host.OpenPopups().Take(2));
                Assert.Contains("GSTORE_Title", host.TextsShown());
                host.Command("click Close");

                EngineLoop.Invoke(() => WalletController.Currency = 30);
                host.Command("click BuyMoves");
                // With 30 acorns the moves are bought and the lose popup closes. The puzzle then
                // allows 3 turns, 30 - 8 = 22 acorns remain and grid input is back on.
                Play.Until(() => !host.OpenPopups().Contains("LosePopup"));
                Assert.Equal(3, Puzzle.Instance.AllowedTurns);
                Assert.Equal(30 - 8, Bank.Gold);
                Assert.False(GridInput.Instance.inputStopped);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void TheRoadblockIsPassedForAcornsOrAStageForAnAd()
        {
            Fresh.Run(() =>
            {
                // Map 0 finished: its roadblock stands on the map before map 1.
                var host = Play.Boot();
                PuzzleTests.Played(10);
                MapPlay.ToMap(host);
                host.Command("tap Roadblock(Clone)");
                // The watched ad completes one quest stage and records "Quest" as its friend id,
                // at no acorn cost.
                host.Command("click WatchAd");
                Assert.Equal(1, State.RbQuestsCompleted);
                Assert.Equal(new[] { "Quest" }, State.RbFriendIDs);
                Assert.Equal(30, Bank.Gold);

                host.Command("click UnlockGold");
                Assert.Equal("RoadblockSkipPopup", host.OpenPopups().First());
                // Confirming the skip pays 20 acorns, completes the roadblock, sets the quest
                // stages back to 0 and leaves no popup open.
                host.Command("click Confirm");
                host.Command("wait 1");
                Assert.Empty(host.OpenPopups());
                Assert.Equal(1, State.RoadblocksCompleted);
                Assert.Equal(0, State.RbQuestsCompleted);
                Assert.Equal(30 - 20, MapPlay.Saved().Wallet.Currency);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void MorePercentMovesAreOwnedOnceAndShownAsOwned()
        {
            Fresh.Run(() =>
            {
                var host = OnTheMap();
                // Moves percent costs 30, the whole starting balance, and sets the boost to 1.
                Buy(host, () => host.Command("click OpenBoosterStore"), "foresthome.virtual.movesPercent");
                Assert.Equal(1, State.MovesBoost);
                Assert.Equal(0, Bank.Gold);

                host.Command("click OpenBoosterStore");
                var owned = UnityEngine.Object.FindObjectsOfType<ProductSlideControl>()
                    .Single(s => s.GetComponentsInChildren<Text>().Any(t => t.text == "BSTORE_MovesPercent"));
                // The owned product's slide shows the owned label among its active texts.
                Assert.Contains("BSTORE_OwnedItem", owned.GetComponentsInChildren<Text>().Where(t => t.gameObject.activeInHierarchy).Select(t => t.text));
                // 30 acorns are credited so that the refused press below cannot come from an empty
                // wallet. The balance staying at 30 then shows that nothing was taken.
                EngineLoop.Invoke(() => Bank.CreditBalance(30));
                Assert.Equal("can't press PurchaseProduct", host.Command("click PurchaseProduct " + Place("foresthome.virtual.movesPercent")));
                Assert.Equal(30, Bank.Gold);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion

        #region J54 rewarded ads

        [Fact]
        public void AWatchedAdGivesASpinTokenForNoAcorns()
        {
            Fresh.Run(() =>
            {
                var host = OnTheMap();
                ToTotem(host);
                host.Command("click OpenStore");
                // Here the bare press is the watched ad. It gives one spin token, spends no acorns
                // and leaves a receipt carrying a time field.
                host.Command("click PurchaseProduct");

                Assert.Equal(1, State.SpinTokens);
                Assert.Equal(30, Bank.Gold);
                Assert.Contains("\"time\"", MapPlay.Saved().Wallet.VirtualReceipts.Single());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void TheWatchAdAcornPackCreditsItsAcornsWithoutBilling()
        {
            Fresh.Run(() =>
            {
                var host = OnTheMap();
                // The ad pack adds 3 acorns, taking 30 to 33, and leaves neither a fiat receipt
                // nor a failed purchase behind.
                Buy(host, () => host.Command("click OpenStore"), "foresthome.acorns.ad");
                Assert.Equal(33, MapPlay.Saved().Wallet.Currency);
                Assert.Empty(UserController.LocalUser.Wallet.FiatReceipts);
                Assert.Empty(UserController.LocalUser.Support.FailedPurchases);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion
    }
}

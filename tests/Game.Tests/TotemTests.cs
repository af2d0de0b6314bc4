/*
 * Exercises the totem scene: spending a spin token with the lever slider, the tutorial shown once,
 * the win rate and prize weights of the slot draw, where each prize type lands and that it is
 * saved, and the prize popup text. Each test runs inside Fresh.Run and boots the game, wraps
 * engine calls in EngineLoop.Invoke, drives the UI with host commands and waits with Play.Until.
 * Win forces a chosen prize and then CloseTheDisplayedPrize dismisses its popup, so prizes can be
 * awarded one after another.
 */
using System.Collections.Generic;
using System.Linq;
using ParseModule;
using UnityEngine;
using UnityEngine.UI;
using UserInterface.System;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The totem (J15) and its spin tokens (J56). The lever is a slider: the player drags it past its threshold.
    /// </summary>
    public class TotemTests
    {
        [Fact]
        public void TheLeverTakesATokenAndSpinsTheTotem()
        {
            Fresh.Run(() =>
            {
                Parse.ParseStore.Config["totemWinChance"] = 0; // no prize: a won spin token would stand for the one spent
                var host = Play.Boot();
                MapPlay.Score(0, 3);
                // Exactly one token is granted, so the first pull spends it and the second finds
                // none.
                EngineLoop.Invoke(() => GameStateController.UpdateVirtualGoods(GameStateController.VirtualGoodType.SpinToken, 1));
                MapPlay.ToMap(host);
                host.Command("click LoadTotemScene");
                MapPlay.Reach("Totem");
                Assert.True(Part("Tutorial").GetVisible()); // the first time, with a token to spend
                Assert.False(Part("Continue").GetVisible());

                PullLever(host);
                // The single token is gone, and the first pull has written the tutorial key to
                // PlayerPrefs.
                Assert.Equal(0, GameStateController.GameState.SpinTokens);
                Assert.True(PlayerPrefs.HasKey("TotemTutorialComplete"));
                Assert.False(Part("Tutorial").GetVisible());
                Play.Until(() => !TotemMachine.Instance.spinning);
                Assert.True(Part("Continue").GetVisible()); // no token left: only the way out

                PullLever(host); // no token: the lever only creaks
                Assert.False(TotemMachine.Instance.spinning);

                host.Command("click BackToMap");
                MapPlay.Reach("Map");
                // A token is granted again so the second visit matches the first except for the
                // saved tutorial key.
                EngineLoop.Invoke(() => GameStateController.UpdateVirtualGoods(GameStateController.VirtualGoodType.SpinToken, 1));
                host.Command("click LoadTotemScene");
                MapPlay.Reach("Totem");
                Assert.False(Part("Tutorial").GetVisible()); // the tutorial is shown once
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void SpinsWinAtTheConfiguredChanceAndPayTheWeightedPrizes()
        {
            Fresh.Run(() =>
            {
                Parse.ParseStore.Config["totemWinChance"] = 60;
                Play.Boot();
                // Prize ids run from 0 to 8, so nine counters indexed by SlotItemId cover every
                // prize.
                const int spins = 20000;
                var won = new int[9];
                EngineLoop.Invoke(() =>
                {
                    // The draws call the slot logic directly, with no reel animation, all inside
                    // one engine call.
                    for (int i = 0; i < spins; i++)
                    {
                        List<int> reels = Slots.GetSlotResults(3);
                        if (Slots.slotPrize == null)
                        {
                            Assert.False(reels.All(r => r == reels[0]), "a lost spin never shows three alike");
                            continue;
                        }
                        Assert.True(reels.All(r => r == Slots.slotPrize.SlotItemId), "a win shows its prize three times");
                        won[Slots.slotPrize.SlotItemId]++;
                    }
                });

                // At 60% over 20000 spins the standard deviation of the rate is about 0.0035, so
                // the two-point band is nearly six deviations wide.
                Assert.InRange(won.Sum() / (float)spins, 0.58f, 0.62f);
                int[] weights = { 30, 25, 15, 10, 10, 4, 3, 2, 1 }; // spin, 1 acorn, lives, hint, 3, 5, 10, 20, 50 acorns
                for (int id = 0; id < weights.Length; id++)
                {
                    // The weights sum to 100, so each weight over 100 is that prize's expected
                    // share of wins, within 1.5 points. For example, id 0 must fall between 0.285
                    // and 0.315, which is about 3.6 deviations with some 12000 wins.
                    Assert.InRange(won[id] / (float)won.Sum(), weights[id] / 100f - 0.015f, weights[id] / 100f + 0.015f);
                }
            });
        }

        [Fact]
        public void EachPrizeLandsWhereItBelongsAndIsSaved()
        {
            Fresh.Run(() =>
            {
                var host = Play.Boot();
                MapPlay.Score(0, 3);
                MapPlay.ToMap(host);
                host.Command("click LoadTotemScene");
                MapPlay.Reach("Totem");
                // Two lives are taken so the extra-life prize has lives to restore.
                EngineLoop.Invoke(() => LifeTracker.Instance.TakeLife(2));
                // Baselines are read after the lives change and before any prize.
                int acorns = WalletController.Wallet.Currency, hints = GameStateController.GameState.Hints;

                // As the asserts show, the last constructor argument is the amount credited: 10
                // acorns here.
                Win(host, new RewardAcorns("", 6, 3, 10));
                Assert.Equal(acorns + 10, WalletController.Wallet.Currency);
                // MapPlay.Saved checks the stored state as well as the live one.
                Assert.Equal(acorns + 10, MapPlay.Saved().Wallet.Currency);
                Win(host, new RewardSpins("", 0, 30, 1));
                Assert.Equal(1, GameStateController.GameState.SpinTokens);
                Assert.Equal(1, MapPlay.Saved().GameState.SpinTokens);
                Win(host, new RewardHint("", 3, 10, 1));
                Assert.Equal(hints + 1, MapPlay.Saved().GameState.Hints);
                // Seven lives against two missing leaves lives full, and the saved value equals
                // MaxLives, not more.
                Win(host, new RewardExtraLife("", 2, 15, 7));
                Assert.True(LifeTracker.Instance.LivesFull);
                Assert.Equal(LifeTracker.MaxLives, MapPlay.Saved().GameState.Lives);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void TheTotemPrizeShowsItsNameAndCountsTheAcornsUp()
        {
            Fresh.Run(() =>
            {
                var host = EconomyTests.OnTheMap();
                host.Command("click LoadTotemScene");
                MapPlay.Reach("Totem");
                int acorns = WalletController.Wallet.Currency;

                // The reels stop on three acorns.
                EngineLoop.Invoke(() =>
                {
                    Slots.slotPrize = new RewardAcorns("", 4, 10, 3);
                    Slots.ProcessSlotPrize();
                });
                Play.Until(() => host.OpenPopups().Contains("PurchaseSuccessPopup"));
                // The wait lets the acorn count-up finish, so the second text is the final total.
                host.Command("wait 3");
                // Texts are the prize count with its localization key, then the new acorn total.
                Assert.Equal(new[] { "3 GLOBAL_Acorns", (acorns + 3).ToString() }, EconomyTests.TextsOf<PurchaseSuccessPopupControl>());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        /// <summary>The machine stops on the prize: the prize is given, saved and shown, and the popup is closed.</summary>
        private static void Win(Host.GameHost host, ISlotItem prize)
        {
            // Setting slotPrize before ProcessSlotPrize skips the random draw, so the test chooses
            // the prize.
            EngineLoop.Invoke(() =>
            {
                Slots.slotPrize = prize;
                Slots.ProcessSlotPrize();
            });
            CloseTheDisplayedPrize(host);
        }

        private static void CloseTheDisplayedPrize(Host.GameHost host)
        {
            Play.Until(() => host.OpenPopups().Contains("PurchaseSuccessPopup"));
            host.Command("wait 2"); // the totem's prize shows after the reels' glow
            host.Command("click Close");
            // Waiting until no popup is active keeps the next Win from finding this popup still
            // open.
            Play.Until(() => !PopupMachine.IsPopupActive);
        }

        private static LerpCanvasGroup Part(string name)
        {
            // The named child of the TotemControl object is looked up by its transform and its
            // LerpCanvasGroup returned, whose GetVisible the tests assert on.
            return Object.FindObjectOfType<TotemControl>().transform.Find(name).GetComponent<LerpCanvasGroup>();
        }

        /// <summary>The player pulls the lever: its slider moved to the end.</summary>
        private static void PullLever(Host.GameHost host)
        {
            // The host answers "typed Lever" when the command is accepted, and 1 puts the slider
            // at its end.
            Assert.Equal("typed Lever", host.Command("type Lever 1"));
        }
    }
}

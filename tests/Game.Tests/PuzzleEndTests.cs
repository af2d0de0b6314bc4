/*
 * Plays the first quest's puzzles through the host and checks how a puzzle ends and what its end
 * buttons do. This covers the win popup's next and close, the star count, quest completion, the
 * lose popup's retry, return, ad and bought moves, quitting or retrying mid-puzzle, and hints.
 * Moves are made by dragging cells of the level plan's lines, using the helpers statically
 * imported from PuzzleTests. Playing is the shared wait for a new puzzle to be ready.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using ParseModule;
using UnityEngine;
using UserInterface;
using UserInterface.System;
using Xunit;
using static Game.Tests.PuzzleTests;

namespace Game.Tests
{
    /// <summary>The end of a puzzle and the buttons around it: win and lose popups, quitting, hints (JOBS J24-J27).</summary>
    public class PuzzleEndTests
    {
        #region Helpers

        /// <summary>Uses up the first puzzle's four moves without connecting a line.</summary>
        internal static void SpendAllMoves(GameHost host)
        {
            for (int move = 0; move < 4; move++)
            {
                Drag(host, Line(0).Take(2 + move % 2));
            }
            Play.Until(() => host.OpenPopups().Contains("LosePopup"));
        }

        /// <summary>Waits for the win popup to be shown and still.</summary>
        static void Won(GameHost host)
        {
            Play.Until(() => host.TextsShown().Contains("WIN_TitleYouWin"));
            // One more second lets the popup settle before its texts and buttons are used.
            EngineLoop.Run(1f);
        }

        static bool Playing(int quest, int level)
        {
            var state = StateMachine.State as GameState;
            // Requires a GameState on this quest and level and a loaded puzzle. Matching the
            // plan's width to the grid's and requiring input to be on waits until the new level's
            // grid is built and playable, not the old one.
            return state != null && state.LevelData.quest == quest && state.LevelData.level == level
                && Puzzle.Instance != null && Plan() != null && Plan().gridSize.x == Grid.GridSize.x && !GridInput.Instance.inputStopped;
        }

        #endregion

        #region J24 Win popup and level-end navigation

        [Fact]
        public void TheWinPopupLeadsToTheNextPuzzleOrBackToTheMap()
        {
            Fresh.Run(() =>
            {
                GameHost host = Open(0, 0, 0);
                int lives = LifeTracker.Instance.Life;
                Solve(host);
                Won(host);
                // A full solve shows 12/12 and records three stars for quest 0, level 0; a win
                // leaves the life count unchanged.
                Assert.Contains("12/12", host.TextsShown());
                Assert.Equal(3, GameStateController.GameState.Stars[0][0][0]);
                Assert.Equal(lives, LifeTracker.Instance.Life);

                // ExitGame on the win popup moves on to level 1 of the same quest; the popup open
                // over it is closed before solving.
                host.Command("click ExitGame");
                Play.Until(() => Playing(0, 1));
                host.Command("click Close");
                Solve(host);
                Won(host);

                // CloseButton returns to the map instead.
                host.Command("click CloseButton");
                Play.Until(() => StateMachine.State is MapState);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void WinningTheQuestsLastPuzzleGivesASpinTokenAndTheQuestCompletePopup()
        {
            Fresh.Run(() =>
            {
                GameHost host = Play.Boot();
                // With four puzzles played, level 4 is the quest's last, and winning it sets
                // FinishedQuest on the state.
                Played(4);
                int tokens = GameStateController.GameState.SpinTokens;
                Load(0, 0, 4);
                host.Command("click Close");
                Solve(host);
                Won(host);
                Assert.True(((GameState)StateMachine.State).FinishedQuest);

                host.Command("click ExitGame");
                Play.Until(() => host.OpenPopups().Contains("QuestCompletePopup"));
                // Leaving the win popup then shows the quest-complete popup and adds one spin
                // token.
                Assert.Equal(tokens + 1, GameStateController.GameState.SpinTokens);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void TheWinPopupsStarTotalCountsEachStarGained()
        {
            Fresh.Run(() =>
            {
                // A first win with one star (line A skips two cells), then the same puzzle again with three.
                GameHost host = Open(0, 0, 0);
                List<IntVector2> a = Line(0);
                // Cells 3 and 4 of line A are left out, giving a one-star result titled
                // WIN_TitleResult; the popup's second text is the star count.
                Drag(host, new[] { a[0], a[1], a[2], a[5], a[6], a[7] });
                Drag(host, Line(1));
                Play.Until(() => host.TextsShown().Contains("WIN_TitleResult"));
                EngineLoop.Run(2f);
                Assert.Equal(new[] { "WIN_TitleResult", "1" }, EconomyTests.TextsOf<WinPopupControl>().Take(2));

                Puzzle first = Puzzle.Instance;
                // RestartLevel builds a new puzzle instance, and comparing references waits for it
                // rather than the old one.
                host.Command("click RestartLevel");
                Play.Until(() => Playing(0, 0) && !ReferenceEquals(Puzzle.Instance, first));
                Solve(host);
                Won(host);
                EngineLoop.Run(1f);
                // Solving the same puzzle fully then shows three stars under the winning title.
                Assert.Equal(new[] { "WIN_TitleYouWin", "3" }, EconomyTests.TextsOf<WinPopupControl>().Take(2));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion

        #region J25 Lose popup

        [Fact]
        public void TheLosePopupRetriesOrGoesBackToTheMap()
        {
            Fresh.Run(() =>
            {
                GameHost host = Open(0, 0, 0);
                SpendAllMoves(host);
                Puzzle lost = Puzzle.Instance;
                host.Command("click Retry");
                // Retry from the lose popup loads a fresh copy of the puzzle with its four moves
                // restored.
                Play.Until(() => Playing(0, 0) && !ReferenceEquals(Puzzle.Instance, lost));
                Assert.Equal(4, Puzzle.Instance.AllowedTurns);

                SpendAllMoves(host);
                int lives = LifeTracker.Instance.Life;
                // Returning to the map after a loss does not take another life.
                host.Command("click ReturnToMap");
                Play.Until(() => StateMachine.State is MapState);
                Assert.Equal(lives, LifeTracker.Instance.Life);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void AWatchedAdGivesOneMoreMoveAndAcornsBuyMore()
        {
            Fresh.Run(() =>
            {
                GameHost host = Open(0, 0, 0);
                SpendAllMoves(host);
                // Watching the ad closes the lose popup and gives one move with input enabled
                // again.
                host.Command("click WatchAd");
                Play.Until(() => !host.OpenPopups().Contains("LosePopup"));
                Assert.Equal(1, Puzzle.Instance.AllowedTurns);
                Assert.False(GridInput.Instance.inputStopped);

                Drag(host, Line(0).Take(2));
                Play.Until(() => host.OpenPopups().Contains("LosePopup"));
                int acorns = WalletController.Currency;
                // Spending that move opens the lose popup again. Buying moves costs acorns, sets
                // three moves and closes the popup.
                host.Command("click BuyMoves");
                Assert.Equal(3, Puzzle.Instance.AllowedTurns);
                Assert.True(WalletController.Currency < acorns);
                Assert.DoesNotContain("LosePopup", host.OpenPopups());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion

        #region J26 Quit or retry while playing

        [Fact]
        public void LeavingAPuzzleInPlayAsksFirstAndTheLifeStaysSpent()
        {
            Fresh.Run(() =>
            {
                GameHost host = Open(0, 0, 0);
                Drag(host, Line(0).Take(3));
                int lives = LifeTracker.Instance.Life;

                // Back while a line is half drawn asks to quit first. Confirming returns to the
                // map, and the life spent at the start stays spent.
                host.Command("back");
                Assert.Equal("QuitConfirmationPopup", host.OpenPopups()[0]);
                host.Command("click ConfirmQuit");
                Play.Until(() => StateMachine.State is MapState);
                Assert.Equal(lives, LifeTracker.Instance.Life);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void RetryingAPuzzleInPlayAsksFirstAndNeedsALife()
        {
            Fresh.Run(() =>
            {
                GameHost host = Open(0, 0, 0);
                Drag(host, Line(0).Take(3));
                Puzzle first = Puzzle.Instance;
                host.Command("click Retry");
                Assert.Equal("QuitConfirmationPopup", host.OpenPopups()[0]);
                host.Command("click ConfirmQuit");
                Play.Until(() => Playing(0, 0) && !ReferenceEquals(Puzzle.Instance, first));

                Drag(host, Line(0).Take(3));
                // All lives are taken, so confirming the retry shows the life popup and the puzzle
                // stays open.
                EngineLoop.Invoke(() => LifeTracker.Instance.TakeLife(LifeTracker.Instance.Life));
                host.Command("click Retry");
                host.Command("click ConfirmQuit");
                Assert.Equal("LifePopup", host.OpenPopups()[0]);
                Assert.IsType<GameState>(StateMachine.State);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion

        #region J27 Hints

        [Fact]
        public void AHintDrawsTheLongestUnsolvedLineForOneHint()
        {
            Fresh.Run(() =>
            {
                GameHost host = Open(0, 0, 3);
                host.Command("click Close");
                int hints = GameStateController.GameState.Hints;
                List<List<IntVector2>> lines = Plan().lineData;
                // Index of the longest line in the plan; if several tie, it is the first of them.
                int longest = lines.IndexOf(lines.OrderByDescending(l => l.Count).First());

                // A hint costs one hint and draws that whole line, so one point is completed and
                // every cell of the line carries the line's id.
                host.Command("click Hint");
                EngineLoop.Run(2f);
                Assert.Equal(hints - 1, GameStateController.GameState.Hints);
                Assert.Equal(1, Puzzle.Instance.CompletedPoints);
                Assert.All(Line(longest), c => Assert.Contains(longest, Node(c).LineIds));

                // With no hints left, the button opens the store and draws nothing.
                GameStateController.GameState.Hints = 0;
                host.Command("click Hint");
                Assert.Equal("StorePopup", host.OpenPopups()[0]);
                Assert.Equal(1, Puzzle.Instance.CompletedPoints);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void AHintAfterALineIsRedrawnTheShortWayDrawsThatLine()
        {
            Fresh.Run(() =>
            {
                // Line 0, the longest, drawn along its solution, then home the short way: its start and home are neighbours.
                GameHost host = Play.Boot();
                Played(5);
                Load(0, 1, 0);
                Drag(host, Line(0));
                Drag(host, new[] { Line(0)[0], Line(0).Last() });

                host.Command("click Hint");
                EngineLoop.Run(2f);
                Assert.All(Line(0).Skip(1), c => Assert.NotNull(Node(c).TileInputs[0]));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion
    }
}

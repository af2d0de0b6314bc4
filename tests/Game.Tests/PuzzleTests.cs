using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Host;
using ParseModule;
using UnityEngine;
using UserInterface;
using UserInterface.System;
using Xunit;

namespace Game.Tests
{
    /// <summary>Playing a level: loading it, drawing its lines, moves, winning and losing (JOBS J20-J23).</summary>
    public class PuzzleTests
    {
        #region Helpers

        /// <summary>Boots the game and opens a level the way the map's quest popup does (GameState of that level).</summary>
        internal static GameHost Open(int map, int quest, int level)
        {
            GameHost host = Play.Boot();
            Load(map, quest, level);
            return host;
        }

        /// <summary>Switches to a level and waits until it takes input (after any animal introduction).</summary>
        internal static void Load(int map, int quest, int level)
        {
            Puzzle before = Puzzle.Instance;
            EngineLoop.Invoke(() => StateMachine.LoadNewState(new GameState(new LevelData(map, quest, level))));
            Play.Until(() => Puzzle.Instance != null && !ReferenceEquals(Puzzle.Instance, before) && Plan() != null);
            Play.Until(() => !GridInput.Instance.inputStopped);
            EngineLoop.Run(1f);
        }

        /// <summary>The loaded level as the puzzle keeps it, after DistortPuzzle turned it: the solution paths on the grid.</summary>
        internal static PuzzleData Plan()
        {
            if (Puzzle.Instance == null)
            {
                return null;
            }
            return (PuzzleData)typeof(Puzzle).GetField("_puzzleData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Puzzle.Instance);
        }

        /// <summary>The solution path of a line.</summary>
        internal static List<IntVector2> Line(int id)
        {
            return Plan().lineData[id];
        }

        /// <summary>A player's drag through the cells.</summary>
        internal static string Drag(GameHost host, IEnumerable<IntVector2> cells)
        {
            return host.Command("drag " + string.Join(" ", cells.Select(c => c.x + "," + c.y)));
        }

        /// <summary>Draws every line of the level along its solution path.</summary>
        internal static void Solve(GameHost host)
        {
            for (int i = 0; i < Plan().lineData.Count; i++)
            {
                Drag(host, Line(i));
            }
        }

        internal static IGridElement Node(IntVector2 cell)
        {
            return Grid.Get(cell).node;
        }

        static bool Adjacent(IntVector2 a, IntVector2 b)
        {
            return System.Math.Abs(a.x - b.x) + System.Math.Abs(a.y - b.y) == 1;
        }

        /// <summary>Set-up: a player who has already won the first puzzles of map 0, in order.</summary>
        internal static void Played(int puzzles)
        {
            EngineLoop.Invoke(() =>
            {
                for (int n = 0; n < puzzles; n++)
                {
                    var level = new LevelData(0, n / 5, n % 5);
                    GameStateController.UpdateLevelAttempts(level);
                    GameStateController.UpdateUserStarCount(0, level.quest, level.level, 3);
                    GameStateController.UpdateUserScore(level, 1000f);
                }
            });
        }

        static PathObject Animal(int line)
        {
            return Object.FindObjectsOfType<PathObject>().Single(p => p.GetId() == line);
        }

        static ParseModule.LocalData.GameState Saved()
        {
            return GameStateController.GameState;
        }

        #endregion

        #region J20 Load a level

        [Fact]
        public void FirstPlayOpensThePuzzleWithEachAnimalAndItsHome()
        {
            Fresh.Run(() =>
            {
                GameHost host = Play.Boot();
                host.Command("click PlayNow");
                host.Command("click TreeExit");
                Play.Until(() => StateMachine.State is GameState && Plan() != null);

                // The file's lines, turned as a whole by DistortPuzzle: same lengths, each start and home in place.
                PuzzleData file = FileIO.Deserialize<PuzzleData>(Resources.Load<TextAsset>("Levels/level_0_0_0").bytes, true);
                Assert.Equal(file.lineData.Select(l => l.Count), Plan().lineData.Select(l => l.Count));
                Assert.Equal(new IntVector2(4, 4), Grid.GridSize);
                for (int i = 0; i < Plan().lineData.Count; i++)
                {
                    Assert.IsType<GridStartElement>(Node(Line(i)[0]));
                    Assert.Equal(i, Node(Line(i)[0]).LineIds[0]);
                    Assert.IsType<GridEndElement>(Node(Line(i).Last()));
                    Assert.Equal(i, Node(Line(i).Last()).LineIds[0]);
                }
                Assert.Contains("4", host.TextsShown());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void FoodMultiEndBridgeAndBlockedCellsAreWhereTheFilesSay()
        {
            Fresh.Run(() =>
            {
                Open(0, 0, 1);
                CollectionItem food = Plan().collectionItems.Single();
                Assert.IsType<GridCollectionElement>(Node(food.position));
                Assert.Equal(food.id, Node(food.position).LineIds[0]);

                Load(0, 0, 2);
                IntVector2 home = Line(0).Last();
                Assert.Equal(home, Line(1).Last());
                Assert.IsType<GridMultiEndElement>(Node(home));
                Assert.Equal(new[] { 0, 1 }, Node(home).LineIds.Take(2));

                Load(0, 0, 3);
                IntVector2 bridge = Line(0).Intersect(Line(1)).Single();
                Assert.IsType<GridBridgeElement>(Node(bridge));
                Assert.Equal(1, Puzzle.Instance.Bridges);

                Load(0, 0, 4);
                var onLines = new HashSet<IntVector2>(Plan().lineData.SelectMany(l => l));
                var blocked = Enumerable.Range(0, 25).Select(i => new IntVector2(i % 5, i / 5)).Where(c => !onLines.Contains(c)).ToList();
                Assert.Single(blocked);
                Assert.IsType<GridBlockedElement>(Node(blocked[0]));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void AMissingLevelFileCountsAsAOneStarWin()
        {
            Fresh.Run(() =>
            {
                string file = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources", "Levels", "level_0_0_0.bytes");
                System.IO.File.Move(file, file + ".away");
                try
                {
                    GameHost host = Play.Boot();
                    EngineLoop.Invoke(() => StateMachine.LoadNewState(new GameState(new LevelData(0, 0, 0))));
                    Play.Until(() => host.TextsShown().Contains("WIN_TitleResult"));
                    Assert.Equal(1, Saved().Stars[0][0][0]);
                    Assert.Contains("WIN_TitleResult", host.TextsShown());
                    Assert.Empty(EngineLoop.Errors);
                }
                finally
                {
                    System.IO.File.Move(file + ".away", file);
                }
            });
        }

        #endregion

        #region J21 Draw paths

        [Fact]
        public void DrawingALineToItsHomeConnectsItForOneMove()
        {
            Fresh.Run(() =>
            {
                GameHost host = Open(0, 0, 0);
                int lives = LifeTracker.Instance.Life;

                Drag(host, Line(0));

                Assert.Equal(1, Puzzle.Instance.CompletedPoints);
                Assert.Equal(3, Puzzle.Instance.AllowedTurns);
                Assert.Contains("3", host.TextsShown());
                Assert.True(Puzzle.Instance.PuzzleActive);
                Assert.Equal(lives - 1, LifeTracker.Instance.Life);
                Assert.All(Line(0), c => Assert.Equal(0, Node(c).LineIds[0]));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void BacktrackingShortensTheLineAndCrossingCutsTheOther()
        {
            Fresh.Run(() =>
            {
                GameHost host = Open(0, 0, 0);
                List<IntVector2> a = Line(0), b = Line(1);

                // Out four cells and back two: the line ends on its third cell.
                Drag(host, new[] { a[0], a[1], a[2], a[3], a[2], a[1] });
                Assert.Equal(0, Node(a[1]).LineIds[0]);
                Assert.Null(Node(a[2]).TileInputs[0]);
                Assert.Equal(3, Puzzle.Instance.AllowedTurns);

                // Line A drawn home; line B steps onto it and cuts it there.
                Drag(host, a);
                Assert.Equal(1, Puzzle.Instance.CompletedPoints);
                IntVector2 cross = a.Skip(1).Take(a.Count - 2).First(c => Adjacent(c, b[1]));
                int at = a.IndexOf(cross);
                Drag(host, new[] { b[0], b[1], cross });
                Assert.Equal(0, Puzzle.Instance.CompletedPoints);
                Assert.Equal(1, Node(cross).LineIds[0]);
                Assert.NotNull(Node(a[at - 1]).TileInputs[0]);
                Assert.Null(Node(a[at - 1]).TileOutputs[0]);
                Assert.Null(Node(a[at + 1]).TileInputs[0]);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void BridgesMultiEndsAndFoodFollowTheirRules()
        {
            Fresh.Run(() =>
            {
                // Food: the short way home is refused until the food is on the path.
                GameHost host = Open(0, 0, 1);
                host.Command("click Close");
                List<IntVector2> fed = Line(0);
                Assert.True(Adjacent(fed[0], fed.Last()));
                Drag(host, new[] { fed[0], fed.Last() });
                Assert.Equal(0, Puzzle.Instance.CompletedPoints);
                Assert.Contains("GAME_MissedFood", host.TextsShown());
                Drag(host, fed);
                Assert.Equal(1, Puzzle.Instance.CompletedPoints);

                // Multi-end: two animals go into one home.
                Load(0, 0, 2);
                host.Command("click Close");
                Drag(host, Line(0));
                Drag(host, Line(1));
                Assert.Equal(2, Puzzle.Instance.CompletedPoints);

                // Bridge: crossed once one way, then once the other.
                Load(0, 0, 3);
                host.Command("click Close");
                IntVector2 bridge = Line(0).Intersect(Line(1)).Single();
                Drag(host, Line(1));
                Drag(host, Line(0));
                Assert.Equal(2, Puzzle.Instance.CompletedPoints);
                Assert.Equal(new[] { 0, 1 }, Node(bridge).LineIds.OrderBy(id => id));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void AnAnimalPutBackByABacktrackWalksOnFromThereFacingAlongItsLine()
        {
            Fresh.Run(() =>
            {
                // Line A drawn round in a loop; a straight jump runs back over its last cell but one and on into B's side,
                // in one frame, while the animal still walks: it is put back there and walks on, one walk at a time.
                GameHost host = Open(0, 0, 0);
                List<IntVector2> a = Line(0), b = Line(1);
                Drag(host, new[] { a[0], a[1], a[6], a[5], a[2] });
                Drag(host, new[] { a[2], b[5] });
                EngineLoop.Run(3f);
                Assert.Equal(a[5], Node(b[2]).TileInputs[0].node.GridPosition);
                // Its last walk ends a fifteenth of a cell short, as every walk does; one cut short ends a third short.
                Vector3 at = Animal(0).transform.position, tile = Grid.Get(b[2]).transform.position;
                float off = Mathf.Abs(at.x - tile.x) + Mathf.Abs(at.y - tile.y);
                Assert.True(off < 0.1f, "the animal stands " + off + " from its cell");

                // Line A drawn on round a corner; once its animal is there, back two cells and on: the animal, put back,
                // faces the way its line comes into that cell, not back where it stood.
                Load(0, 0, 0);
                a = Line(0);
                b = Line(1);
                Drag(host, new[] { a[0], a[1], a[6], b[1], b[2] });
                EngineLoop.Run(3f);
                Drag(host, new[] { b[2], b[1], a[6], a[5] });
                EngineLoop.Run(3f);
                PathRotation turns = GridPathObjects.Instance.AnimalRotations[0];
                float[] along = new Dictionary<PathObject.TilePosition, float[]>
                {
                    { PathObject.TilePosition.Above, turns.UpRotation }, { PathObject.TilePosition.Below, turns.DownRotation },
                    { PathObject.TilePosition.Left, turns.LeftRotation }, { PathObject.TilePosition.Right, turns.RightRotation }
                }[PathObject.GetTilePosition(a[1], a[6])];
                Quaternion facing = Animal(0).GetComponentInChildren<Animation>().transform.rotation;
                Assert.True(Mathf.Abs(Quaternion.Dot(facing, Quaternion.Euler(along[0], along[1], along[2]))) > 0.999f, "the animal faces " + facing.eulerAngles);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion

        #region J22 Moves, time, losing

        [Fact]
        public void RunningOutOfMovesWithLinesMissingLoses()
        {
            Fresh.Run(() =>
            {
                GameHost host = Open(0, 0, 0);
                List<IntVector2> a = Line(0);
                for (int move = 0; move < 4; move++)
                {
                    Drag(host, a.Take(2 + move % 2));
                }

                Assert.Equal(0, Puzzle.Instance.AllowedTurns);
                Assert.Equal(new[] { "LosePopup" }, host.OpenPopups());
                Assert.True(GridInput.Instance.inputStopped);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void TheMovesBoosterGivesATwentyPercentMore()
        {
            Fresh.Run(() =>
            {
                Play.Boot();
                Played(9);
                Saved().MovesBoost = 1; // the permanent booster, bought
                // 8 moves in the file, times 1.2, rounded.
                Load(0, 1, 4);
                Assert.Equal(10, Puzzle.Instance.AllowedTurns);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void ARoadblockLevelIsLostWhenTheGoblinsTimeRunsOut()
        {
            Fresh.Run(() =>
            {
                GameHost host = Open(0, -1, 0);
                host.Command("click Close");
                Assert.Equal(14, Puzzle.Instance.TimeLimit);
                Assert.Contains("0:14", host.TextsShown());

                // A line started and left: at each goblin strike (every 7 s) it is undone.
                List<IntVector2> a = Line(0);
                Drag(host, a.Take(4));
                Assert.Equal(0, Node(a[2]).LineIds[0]);
                EngineLoop.Run(6.5f);
                Assert.Null(Node(a[2]).TileInputs[0]);

                Play.Until(() => host.OpenPopups().Contains("RoadblockLosePopup"), 10f);
                Assert.Contains("0:00", host.TextsShown());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void AGoblinStrikeThatCostsMoreTimeThanIsLeftLosesTheLevel()
        {
            Fresh.Run(() =>
            {
                // As a roadblock of eleven lines: 77 s, a strike every 7 s. The first strike undoes the line begun; each
                // later one, with no line begun, costs a tenth of the 77 s, 7 s, and the sixth comes with 6 s left.
                GameHost host = Open(0, -1, 0);
                host.Command("click Close");
                Puzzle.Instance.TimeLimit = 77;
                Drag(host, Line(0).Take(2));

                Play.Until(() => host.OpenPopups().Contains("RoadblockLosePopup"), 50f);
                Assert.Contains("0:00", host.TextsShown());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion

        #region J23 Win, score, stars

        [Fact]
        public void AllLinesHomeWithTooLittleFillIsNotAWin()
        {
            Fresh.Run(() =>
            {
                // Two of the three lines go the short way home (start and home are neighbours): 5 of 19 tiles filled.
                GameHost host = Play.Boot();
                Played(5);
                Load(0, 1, 0);
                Drag(host, new[] { Line(0)[0], Line(0).Last() });
                Drag(host, Line(1));
                Drag(host, new[] { Line(2)[0], Line(2).Last() });

                Assert.Equal(3, Puzzle.Instance.CompletedPoints);
                Assert.Contains("GAME_NotEnoughFill", host.TextsShown());
                EngineLoop.Run(3f);
                Assert.False(Puzzle.Instance.GameFinished);
                Assert.True(Puzzle.Instance.PuzzleActive);
                Assert.Equal(0, GameStateController.RetrieveUserStarCount(new LevelData(0, 1, 0)));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void StarsAndScoreFollowTheFillAndTheTime()
        {
            Fresh.Run(() =>
            {
                // Won before with three stars and 1000 points; now line A skips two of its cells:
                // 10 of the 12 empty tiles are filled, over 70 % but under 90 %.
                GameHost host = Play.Boot();
                Played(1);
                Load(0, 0, 0);
                List<IntVector2> a = Line(0);
                Drag(host, new[] { a[0], a[1], a[2], a[5], a[6], a[7] });
                Drag(host, Line(1));
                Play.Until(() => host.TextsShown().Contains("WIN_TitleResult"));

                CompletionData data = Object.FindObjectOfType<WinPopupControl>().GetPopup<WinPopup>().CompletionData;
                Assert.Equal(1, data.stars);
                Assert.Equal(10, data.tilesFilled);
                Assert.Equal(12, data.tilesRequired);
                float score = (10f + 2) * (30f / (data.timeTaken + 0f + 1f + 1f)) * 4;
                score *= 200f / 1;
                Assert.Equal(Mathf.Round(score), data.score);
                Assert.True(data.score > 1000f);
                Assert.Equal(data.score, Saved().Scores[0][0][0]);
                Assert.Equal(3, Saved().Stars[0][0][0]);
                Assert.Contains("10/12", host.TextsShown());
                Assert.Empty(EngineLoop.Errors);
            });
        }

        #endregion
    }
}

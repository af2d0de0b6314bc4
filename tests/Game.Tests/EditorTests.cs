/*
 * Exercises the level editor through the game host. Editor.Boot starts it, Editor.Type fills its
 * input fields, and Editor.Do presses tool buttons and clicks grid squares. The tests then read
 * the editor's lines through Editor.Info and single squares through Editor.Square, or read the
 * exported level file back through Editor.Exported. Lines are compared as strings built by
 * Editor.Cells. Two tests copy an export over the shipped first level and use it in a second
 * Fresh.Run, writing the original bytes back in finally.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The level editor (J93), started as `-- editor` starts it and driven by a designer's clicks on its buttons and on
    /// the grid's squares (`drag x,y` on one square is a click on it).
    /// </summary>
    public class EditorTests
    {
        [Fact]
        public void ALevelDrawnAndExportedInTheEditorIsPlayedInTheGame()
        {
            // The shipped first level is read into memory before anything runs, so the finally
            // block can write it back even when an assertion fails.
            string shipped = Path.Combine(System.AppContext.BaseDirectory, "Resources/Levels/level_0_0_0.bytes");
            byte[] original = File.ReadAllBytes(shipped);
            try
            {
                Fresh.Run(() =>
                {
                    GameHost host = Editor.Boot();
                    Editor.Type(host, "Width", "4");
                    Editor.Type(host, "Height", "4");
                    Editor.Do(host, "click InitialiseGrid", "click AddLine", "click AddStartPoint", "drag 0,0", "click AddEndPoint", "drag 0,3",
                        "click AddSolutionPath", "drag 0,1", "drag 0,2", "drag 0,3", "click AddCollectionPoint", "drag 0,1",
                        "click AddLine", "click AddStartPoint", "drag 1,0", "click AddEndPoint", "drag 3,0", "click AddSolutionPath", "drag 2,0", "drag 3,0",
                        "click OpenSavePanel");
                    // Each line's sprite id is typed into the field ending in that line's index.
                    Editor.Type(host, "spriteIdObjects0", "2");
                    Editor.Type(host, "spriteIdObjects1", "5");
                    Assert.StartsWith("clicked", host.Command("click ExportLevel"));

                    PuzzleData level = Editor.Exported();
                    Assert.Equal(new IntVector2(4, 4), level.gridSize);
                    Assert.Equal(new[] { "0,0 0,1 0,2 0,3", "1,0 2,0 3,0" }, level.lineData.Select(Editor.Cells));
                    Assert.Equal(new CollectionItem { id = 0, position = new IntVector2(0, 1) }, Assert.Single(level.collectionItems));
                    Assert.Equal(new List<int> { 2, 5 }, level.spriteIds);
                    Assert.Equal(4, level.moves);
                    Assert.Equal(15, level.time);
                    Assert.Equal("", level.isTutorial);
                    Assert.Empty(EngineLoop.Errors);
                    // The exported file is copied over the shipped first level, so the next run
                    // opens it as puzzle 0,0,0.
                    File.Copy(Directory.GetFiles(Application.persistentDataPath, "level_*.bytes")[0], shipped, true); // shipped as the first puzzle
                });
                Fresh.Run(() =>
                {
                    GameHost host = PuzzleTests.Open(0, 0, 0);
                    // The game now builds the 4 × 4 grid with both lines, and solving them reaches
                    // the win screen.
                    Assert.Equal(new IntVector2(4, 4), Grid.GridSize);
                    Assert.Equal(2, PuzzleTests.Plan().lineData.Count);
                    PuzzleTests.Solve(host);
                    Play.Until(() => host.TextsShown().Contains("WIN_TitleYouWin"));
                    Assert.Empty(EngineLoop.Errors);
                });
            }
            finally
            {
                File.WriteAllBytes(shipped, original);
            }
        }

        [Fact]
        public void AShippedLevelOpensForEditingAndExportsUnchanged()
        {
            Fresh.Run(() =>
            {
                GameHost host = Editor.Boot();
                // Quest 1 and level 2 load the shipped file level_0_1_2, which the export must
                // match in grid size, lines and food.
                Editor.Type(host, "Quest", "1");
                Editor.Type(host, "Level", "2");
                Editor.Do(host, "click LoadLevel", "click OpenSavePanel", "click ExportLevel");
                PuzzleData shipped = FileIO.Deserialize<PuzzleData>(File.ReadAllBytes(Path.Combine(System.AppContext.BaseDirectory, "Resources/Levels/level_0_1_2.bytes")), true);
                PuzzleData exported = Editor.Exported();
                Assert.Equal(shipped.gridSize, exported.gridSize);
                Assert.Equal(shipped.lineData.Select(Editor.Cells), exported.lineData.Select(Editor.Cells));
                Assert.Equal(shipped.collectionItems, exported.collectionItems);

                Editor.Do(host, "click Reset"); // opened again in the same session
                Editor.Type(host, "Quest", "1");
                Editor.Type(host, "Level", "2");
                Editor.Do(host, "click LoadLevel");
                // After Reset, the reload must hold exactly the shipped number of lines, with none
                // left over from the first load.
                Assert.Equal(shipped.lineData.Count, Editor.Info.Lines.Count);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void DeletedAndUnfinishedLinesLeaveAnExportThatLoadsBack()
        {
            string shipped = Path.Combine(System.AppContext.BaseDirectory, "Resources/Levels/level_0_0_0.bytes");
            byte[] original = File.ReadAllBytes(shipped);
            try
            {
                Fresh.Run(() =>
                {
                    // Line 0 deleted, line 1 with its food kept, a new line 0 with a start only.
                    GameHost host = Editor.Boot();
                    Editor.Do(host, "click InitialiseGrid", "click AddLine", "click AddStartPoint", "drag 0,0", "click AddEndPoint", "drag 2,0",
                        "click AddSolutionPath", "drag 1,0", "drag 2,0", "click AddLine", "click AddStartPoint", "drag 0,2", "click AddEndPoint", "drag 3,2",
                        "click AddSolutionPath", "drag 1,2", "drag 2,2", "drag 3,2", "click AddCollectionPoint", "drag 1,2");
                    Editor.Type(host, "GlobalIndex", "0");
                    Editor.Do(host, "click DeleteLine", "click AddLine", "click AddStartPoint", "drag 0,4", "click OpenSavePanel");
                    Editor.Type(host, "spriteIdObjects1", "3");
                    Editor.Do(host, "click ExportLevel");

                    PuzzleData level = Editor.Exported();
                    Assert.Equal(new[] { "0,2 1,2 2,2 3,2" }, level.lineData.Select(Editor.Cells));
                    Assert.Equal(new CollectionItem { id = 0, position = new IntVector2(1, 2) }, Assert.Single(level.collectionItems));
                    Assert.Equal(new List<int> { 3 }, level.spriteIds);
                    Assert.Equal(3, level.moves);
                    Assert.Empty(EngineLoop.Errors);
                    File.Copy(Directory.GetFiles(Application.persistentDataPath, "level_*.bytes")[0], shipped, true);
                });
                Fresh.Run(() =>
                {
                    GameHost host = Editor.Boot();
                    Editor.Do(host, "click LoadLevel");
                    // Loading the file back puts the kept line at key 0, with its food still on
                    // 1,2.
                    Assert.Equal("0,2 1,2 2,2 3,2", Editor.Cells(Editor.Info.Lines[0].ConstructLine()));
                    Assert.Equal(new[] { Editor.Square(1, 2) }, Editor.Info.Lines[0].collectionPoints);
                    Assert.Empty(EngineLoop.Errors);
                });
            }
            finally
            {
                File.WriteAllBytes(shipped, original);
            }
        }

        [Fact]
        public void AGridWiderThanHighPutsEachSquareWhereItsCoordinatesSay()
        {
            Fresh.Run(() =>
            {
                GameHost host = Editor.Boot();
                Editor.Type(host, "Width", "3");
                Editor.Type(host, "Height", "5");
                Editor.Do(host, "click InitialiseGrid", "click AddLine", "click AddStartPoint", "drag 0,1", "click AddEndPoint", "drag 2,4",
                    "click AddSolutionPath", "drag 1,1", "drag 2,1", "drag 2,2", "drag 2,3", "drag 2,4", "click OpenSavePanel", "click ExportLevel");

                PuzzleData level = Editor.Exported();
                Assert.Equal(new IntVector2(3, 5), level.gridSize);
                Assert.Equal(new[] { "0,1 1,1 2,1 2,2 2,3 2,4" }, level.lineData.Select(Editor.Cells));
                // All 15 squares are checked, with i running 0 to 14, x = i % 3 and y = i / 3. For
                // example, i = 7 is square 1,2, named Tile_1-2.
                Assert.All(Enumerable.Range(0, 15).Select(i => new IntVector2(i % 3, i / 3)), cell =>
                {
                    Assert.Equal(cell, Grid.Get(cell).node.GridPosition);
                    Assert.Equal("Tile_" + cell.x + "-" + cell.y, Grid.Get(cell).name);
                });
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void PathsTakeNeighboursOnlyAndPointsFreeSquaresOnly()
        {
            Fresh.Run(() =>
            {
                GameHost host = Editor.Boot();
                // The end point dropped on the start square is refused, so the end stays at 2,0.
                // In the path, 2,2 is not next to the start and 1,1 comes after the end, so only
                // 1,0 and 2,0 join.
                Editor.Do(host, "click InitialiseGrid", "click AddLine", "click AddStartPoint", "drag 0,0", "click AddEndPoint", "drag 2,0",
                    "click AddEndPoint", "drag 0,0", "click AddSolutionPath", "drag 2,2", "drag 1,0", "drag 2,0", "drag 1,1");
                EditorGridInfo.LineInfo line = Editor.Info.Lines[0];
                Assert.Equal(Editor.Square(2, 0), line.endpoint);
                Assert.Equal("0,0 1,0 2,0", Editor.Cells(line.ConstructLine()));

                Editor.Do(host, "click AddLine", "click AddStartPoint", "drag 1,0", "click AddStartPoint", "drag 0,0", "click AddEndPoint", "drag 1,0");
                Assert.Null(Editor.Info.Lines[1].startPoint);
                Assert.Null(Editor.Info.Lines[1].endpoint);
                Assert.Equal(0, Editor.Square(1, 0).lineId);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void LinesSharingAnEndShareTheirSpriteAndTakeNoFood()
        {
            Fresh.Run(() =>
            {
                GameHost host = Editor.Boot();
                // Food on the start square 0,0 is refused, and food on the path square 1,0 is
                // kept.
                Editor.Do(host, "click InitialiseGrid", "click AddLine", "click AddStartPoint", "drag 0,0", "click AddEndPoint", "drag 2,1",
                    "click AddSolutionPath", "drag 1,0", "drag 2,0", "drag 2,1", "click AddCollectionPoint", "drag 0,0",
                    "click AddCollectionPoint", "drag 1,0");
                Assert.Equal(new[] { Editor.Square(1, 0) }, Editor.Info.Lines[0].collectionPoints);

                Editor.Do(host, "click AddLine", "click AddStartPoint", "drag 2,3", "click AddEndPoint", "drag 2,1",
                    "click AddSolutionPath", "drag 2,2", "drag 2,1", "click AddCollectionPoint", "drag 2,2", "click OpenSavePanel");
                Assert.Empty(Editor.Info.Lines[0].collectionPoints);
                Assert.Empty(Editor.Info.Lines[1].collectionPoints);
                Editor.Type(host, "spriteIdObjects0", "4");
                Editor.Type(host, "spriteIdObjects1", "7");
                host.Command("click ExportLevel");

                PuzzleData level = Editor.Exported();
                Assert.Equal(new[] { "0,0 1,0 2,0 2,1", "2,3 2,2 2,1" }, level.lineData.Select(Editor.Cells));
                Assert.Equal(new List<int> { 4, 4 }, level.spriteIds);
                Assert.Empty(level.collectionItems);

                // The same with the first line selected.
                File.Delete(Directory.GetFiles(Application.persistentDataPath, "level_*.bytes")[0]);
                Editor.Do(host, "click CloseSavePanel", "click SwitchID", "drag 0,0", "click OpenSavePanel", "click ExportLevel");
                Assert.Equal(0, Editor.Info.globalIndex);
                Assert.Equal(new List<int> { 4, 4 }, Editor.Exported().spriteIds);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void ABridgeCarriesTwoLinesAndOutlastsClearingOne()
        {
            Fresh.Run(() =>
            {
                GameHost host = Editor.Boot();
                Editor.Do(host, "click InitialiseGrid", "click AddBridgePoint", "drag 1,1", "click AddLine", "click AddStartPoint", "drag 0,1",
                    "click AddEndPoint", "drag 2,1", "click AddSolutionPath", "drag 1,1", "drag 2,1",
                    "click AddLine", "click AddStartPoint", "drag 1,3", "click AddEndPoint", "drag 1,0", "click AddSolutionPath", "drag 1,2",
                    "drag 1,1", "drag 1,0", "click OpenSavePanel", "click ExportLevel");
                Assert.True(Editor.Square(1, 1).isBridge);
                Assert.Equal(new[] { "0,1 1,1 2,1", "1,3 1,2 1,1 1,0" }, Editor.Exported().lineData.Select(Editor.Cells));

                Editor.Do(host, "click CloseSavePanel", "click ClearPath");
                Assert.Empty(Editor.Info.Lines[1].solutionPath);
                Assert.Equal(-99, Editor.Square(1, 2).lineId);
                Assert.True(Editor.Square(1, 1).isBridge);
                Assert.Equal("0,1 1,1 2,1", Editor.Cells(Editor.Info.Lines[0].ConstructLine()));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void SwitchingClearingAndDeletingLinesFreesTheirSquaresAndIds()
        {
            Fresh.Run(() =>
            {
                GameHost host = Editor.Boot();
                Editor.Do(host, "click InitialiseGrid", "click AddLine", "click AddStartPoint", "drag 0,0", "click AddEndPoint", "drag 0,2",
                    "click AddSolutionPath", "drag 0,1", "drag 0,2", "click AddCollectionPoint", "drag 0,1",
                    "click AddLine", "click AddStartPoint", "drag 2,0", "click AddEndPoint", "drag 2,1", "click SwitchID", "drag 0,1");
                Assert.Equal(0, Editor.Info.globalIndex);

                Editor.Do(host, "click ClearPath");
                Assert.Empty(Editor.Info.Lines[0].solutionPath);
                Assert.Empty(Editor.Info.Lines[0].collectionPoints);
                Assert.Equal(-99, Editor.Square(0, 1).lineId);

                Editor.Do(host, "click DeleteLine");
                Assert.Equal(new[] { 1 }, Editor.Info.Lines.Keys);
                Assert.Equal(-99, Editor.Square(0, 0).lineId);
                Assert.False(Editor.Square(0, 2).isEnd);
                Editor.Do(host, "click AddLine");
                Assert.Equal(0, Editor.Info.globalIndex);

                Editor.Do(host, "click Reset", "click InitialiseGrid");
                Assert.Empty(Editor.Info.Lines);
                Assert.Equal(-99, Editor.Square(2, 0).lineId);
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void TheLineIndexTypedIsTheLineDeleted()
        {
            Fresh.Run(() =>
            {
                GameHost host = Editor.Boot();
                Editor.Do(host, "click InitialiseGrid", "click AddLine", "click AddStartPoint", "drag 0,2", "click AddEndPoint", "drag 4,2",
                    "click AddSolutionPath", "drag 1,2", "drag 2,2", "drag 3,2", "drag 4,2",
                    "click AddLine", "click AddStartPoint", "drag 2,0", "click AddEndPoint", "drag 2,4");
                Editor.Type(host, "GlobalIndex", "0");
                Editor.Do(host, "click DeleteLine", "click OpenSavePanel", "click ExportLevel");
                Assert.Equal(new[] { "2,0 2,4" }, Editor.Exported().lineData.Select(Editor.Cells));
                Assert.Empty(EngineLoop.Errors);
            });
        }

        [Fact]
        public void ALoadedLevelsLineIsSwitchedToFromTheGridToolsAndCleared()
        {
            Fresh.Run(() =>
            {
                GameHost host = Editor.Boot();
                PuzzleData shipped = FileIO.Deserialize<PuzzleData>(File.ReadAllBytes(Path.Combine(System.AppContext.BaseDirectory, "Resources/Levels/level_0_0_0.bytes")), true);
                IntVector2 square = shipped.lineData[1][1];
                Editor.Do(host, "click LoadLevel", "click SwitchID", "drag " + square.x + "," + square.y, "click ClearPath", "click OpenSavePanel", "click ExportLevel");
                List<IntVector2> line = shipped.lineData[1];
                Assert.Equal(new[] { Editor.Cells(shipped.lineData[0]), Editor.Cells(new List<IntVector2> { line[0], line[line.Count - 1] }) },
                    Editor.Exported().lineData.Select(Editor.Cells));
                Assert.Empty(EngineLoop.Errors);
            });
        }
    }

    /// <summary>What the editor's tests share: its boot, a designer's typing and the level file exported.</summary>
    public static class Editor
    {
        public static GameHost Boot()
        {
            EngineLoop.ShowLogs = false;
            var host = new GameHost();
            host.Boot(true, 0.1f);
            return host;
        }

        public static void Do(GameHost host, params string[] commands)
        {
            foreach (string command in commands)
            {
                string answer = host.Command(command);
                // Only the host's answer is checked. A drag that the editor then refuses still
                // answers "dragged", so the tests check the outcome themselves. A failure message
                // names the command and the answer.
                Assert.True(answer.StartsWith("clicked") || answer.StartsWith("dragged"), command + ": " + answer);
            }
        }

        /// <summary>The designer types into an input field on screen.</summary>
        public static void Type(GameHost host, string field, string text)
        {
            Assert.Equal("typed " + field, host.Command("type " + field + " " + text));
        }

        /// <summary>
        /// The control is looked up on every read, so each call sees the editor's current lines.
        /// </summary>
        public static EditorGridInfo Info => Object.FindObjectOfType<GridEditorControl>().editorGridInfo;

        public static EditorGridSquare Square(int x, int y) => Grid.Get(x, y).GetComponent<EditorGridSquare>();

        /// <summary>The one level file written, read as the game's GridLoader reads a level.</summary>
        public static PuzzleData Exported()
        {
            // Assert.Single fails on zero or several matching files, so any earlier export must be
            // removed before exporting again.
            string file = Assert.Single(Directory.GetFiles(Application.persistentDataPath, "level_*.bytes"));
            // A GridLoader added to a new GameObject supplies the Deserialise method that reads
            // the bytes.
            return new GameObject().AddComponent<GridLoader>().Deserialise(File.ReadAllBytes(file));
        }

        /// <summary>
        /// Joins each cell as x,y with spaces between, so cells 0,0 and 0,1 give "0,0 0,1".
        /// </summary>
        public static string Cells(List<IntVector2> line) => string.Join(" ", line.Select(c => c.x + "," + c.y));
    }
}

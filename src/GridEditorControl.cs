/*
 * Handles the editor's UI actions: it builds or loads the grid and forwards commands to
 * EditorGridInfo. Most tool buttons only set GridEditorInput.inputIndex, so the next grid click
 * runs in that mode. The modes are 1 start, 2 end, 3 path, 4 collection, 5 bridge, 100 switch line
 * and 0 nothing.
 */
using UnityEngine;

public class GridEditorControl : MonoBehaviour
{
    public GridEditorUI gridEditorUI;
    public EditorGridInfo editorGridInfo;
    public GridEditorInput input;
    public Grid grid;

    public void InitialiseGrid()
    {
        // Width and height come from text fields; empty or non-numeric text makes GetIntValue
        // throw.
        var elements = grid.CreateEditorGrid(GetIntValue(gridEditorUI.widthInput.text), GetIntValue(gridEditorUI.heightInput.text));
        BackgroundBuilder.Instance.BuildBackgroundGrid(elements);
        gridEditorUI.OpenAddPanel();
        editorGridInfo.InitialiseGrid();
    }

    /// <summary>
    /// Loads the Resources asset "Levels/level_{map}_{quest}_{index}", so 1, 2, 3 gives
    /// "Levels/level_1_2_3"; returns false when the asset is absent.
    /// </summary>
    public bool LoadLevel(int map, int quest, int index)
    {
        var assets = Resources.Load(string.Format("Levels/level_{0}_{1}_{2}", map, quest, index)) as TextAsset;

        if (assets == null)
        {
            return false;
        }

        var bytes = assets.bytes;
        PuzzleData data = FileIO.Deserialize<PuzzleData>(bytes, true);
        var elements = grid.CreateEditorGrid(data.gridSize.x, data.gridSize.y);
        
        BackgroundBuilder.Instance.BuildBackgroundGrid(elements);
        gridEditorUI.OpenAddPanel();
        // The cells must get their EditorGridSquare components before BuildExistingGrid looks them
        // up.
        editorGridInfo.InitialiseGrid();
        editorGridInfo.BuildExistingGrid(data);

        return true;
    }


    public void LoadLevel()
    {
        LoadLevel(GetIntValue(gridEditorUI.map.text), GetIntValue(gridEditorUI.quest.text), GetIntValue(gridEditorUI.level.text));
    }

    #region Editor Adders
    public void AddLine()
    {
        editorGridInfo.AddLine();
        gridEditorUI.OpenLineAddPanel();
    }

    public void AddStartPoint()
    {
        ClearSolutionGuide();
        input.inputIndex = 1;
    }

    public void AddEndPoint()
    {
        input.inputIndex = 2;
    }

    public void AddSolutionPath()
    {
        // Seeds possibleSquares from the current line's start so the first path click has
        // candidates.
        editorGridInfo.PossibleSquares();
        input.inputIndex = 3;
    }

    public void AddCollectionPoint()
    {
        ClearSolutionGuide();
        input.inputIndex = 4;
    }

    public void AddBridgePoint()
    {
        input.inputIndex = 5;
    }
    #endregion

    public void Reset()
    {
        // Reloads the active scene, which discards all editor state.
        Application.LoadLevel(Application.loadedLevel);
    }

    public void ClearPath()
    {
        ClearSolutionGuide();
        editorGridInfo.ClearSolutionPath();
    }

    public void SwitchID()
    {
        ClearSolutionGuide();
        input.inputIndex = 100;
    }

    /// <summary>
    /// Unlike the version in EditorGridInfo, there is no fallback for an empty field: empty text
    /// throws.
    /// </summary>
    private int GetIntValue(string field)
    {

        float value = float.Parse(field);
        return (int)value;
    }

    public void UpdateGlobalIndex()
    {
        editorGridInfo.globalIndex = GetIntValue(gridEditorUI.globalIndex.text);
    }

    public void DeleteLine()
    {
        ClearSolutionGuide();
        editorGridInfo.DeleteLine(editorGridInfo.globalIndex);
        gridEditorUI.OpenAddPanel();
    }

    public void ChangeBackgroundColour(Color32 color)
    {
        gridEditorUI.backingSprite.color = color;
    }

    public void ClearSolutionGuide()
    {
        editorGridInfo.SetSolutionHelpers(false);
    }

    public void ToggleActiveLines()
    {
        editorGridInfo.ToggleActiveLines();
    }

    public void SetSaveIndex()
    {
        input.inputIndex = 0;
    }

    public string GetTutorialStatus()
    {
        return gridEditorUI.isTutorial.text;
    }
}

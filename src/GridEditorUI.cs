/*
 * Switches the editor's tool panels. Every Open method except OpenSavePanel closes all panels
 * first, so only one of the setup, grid-tool and line-tool panels shows at a time.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridEditorUI : MonoBehaviour
{
    public GridEditorControl gridEditorControl;
    public GameObject gridInitialiser;
    public InputField widthInput;
    public InputField heightInput;
    public InputField map;
    public InputField quest;
    public InputField level;
    public GameObject gridEditTools;
    public InputField globalIndex;
    public GameObject lineEditTools;
    public Image backingSprite;
    public GameObject savePanel;
    public InputField isTutorial;

    public void OpenAddPanel()
    {
        ClosePanels();
        gridEditTools.SetActive(true);
        gridEditorControl.ClearSolutionGuide();
    }

    /// <summary>
    /// Opens on top of the current panels, switches clicks off and shows sprite-id fields only for
    /// lines that exist.
    /// </summary>
    public void OpenSavePanel()
    {
        savePanel.SetActive(true);
        gridEditorControl.SetSaveIndex();
        gridEditorControl.ToggleActiveLines();
    }

    public void CloseSavePanel()
    {
        savePanel.SetActive(false);
    }

    public void ClosePanels()
    {
        gridInitialiser.SetActive(false);
        gridEditTools.SetActive(false);
        lineEditTools.SetActive(false);
        savePanel.SetActive(false);

    }

    public void OpenLineAddPanel()
    {
        ClosePanels();
        lineEditTools.SetActive(true);
    }
}

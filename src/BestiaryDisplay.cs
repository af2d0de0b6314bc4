/*
 * Fills one page of the bestiary book with an entry: localized title, description and star
 * requirement, plus prefabs loaded from Resources into a left and a right panel. Locked entries
 * get placeholder text, a locked left panel and an empty right one. SetEntry drives the update and
 * makes this page's canvas group take input while the other groups stop. SetDirection and Anim let
 * a page flipper animate the reveal.
 */
using UnityEngine;
using UnityEngine.UI;

public class BestiaryDisplay : MonoBehaviour
{
    private const int _LEFT_PANEL = 0;
    private const int _RIGHT_PANEL = 1;

    [Header("Right Page Text")]
    [SerializeField]
    private Text _title;
    [SerializeField]
    private Text _description;
    [SerializeField]
    private Text _starRequirement;
    [SerializeField]
    private GameObject _starContainer;
    [SerializeField]
    private GameObject _watchAppButton;

    [Header("Page Panels")]
    [SerializeField]
    private Transform[] _panels;

    [Header("Flip Animator")]
    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private Image _image;
    public Animator Anim { get { return _animator; } }

	[Header("Interactability")]
    [SerializeField]
    private CanvasGroup _canvasGroup;
    [SerializeField]
    private CanvasGroup[] _otherGroups;

    private GameObject[] _spawnedPanels;

    private BestiaryEntry _usingEntry;

    /// <summary>
    /// Creates the spawned-panel slots lazily, once, sized to _panels. Both SpawnPanel and
    /// ClearSpawn call it first.
    /// </summary>
    private void InitPanels()
    {
        if (_spawnedPanels != null)
            return;

        _spawnedPanels = new GameObject[_panels.Length];
    }

    public void SetDirection(bool isForward)
    {
        // Forward and backward turns use fill origins 0 and 1, so the page image fills from
        // opposite sides depending on the direction.
        _image.fillOrigin = isForward ? 0 : 1;
    }

    public void SetEntry(BestiaryEntry entry)
    {
        _usingEntry = entry;
        UpdateInfo();
    }

    private void UpdateInfo()
    {
        SetGroupVisible();
        // The star container is shown only for locked entries.
        _starContainer.SetActive(!_usingEntry.IsUnlocked);
        DetermineWatchVisibility();

        if (!_usingEntry.IsUnlocked)
        {
            // Locked entries stop here, so their own name, description and panels are never shown.
            SetLockedText(_usingEntry.starRequirement);
            return;
        }

        _title.text = I2.Loc.ScriptLocalization.Get(_usingEntry.name);
        _description.text = I2.Loc.ScriptLocalization.Get(_usingEntry.description);
        _starRequirement.text = _usingEntry.starRequirement.ToString();

        SpawnPanel(_usingEntry.leftResource, _LEFT_PANEL);
        SpawnPanel(_usingEntry.rightResource, _RIGHT_PANEL);
    }

    private void SetLockedText(int stars)
    {
        _title.text = I2.Loc.ScriptLocalization.Get("BEST_LockedMark");
        _description.text = I2.Loc.ScriptLocalization.Get("BEST_LockedDesc");
        _starRequirement.text = stars.ToString();

        SpawnPanel("Bestiary/Locked", _LEFT_PANEL);
        ClearSpawn(_RIGHT_PANEL);
    }

    private void SpawnPanel(string resource, int panelIndex)
    {
        InitPanels();

        // Both arrays are checked, since _spawnedPanels is sized from _panels when it is first
        // created.
        if (panelIndex < 0 || panelIndex >= _spawnedPanels.Length || panelIndex >= _panels.Length)
        {
            Debug.LogError("Bestiary panel spawn out of range!");
            return;
        }

        // The old prefab is removed before any early return below, so an empty or missing resource
        // leaves the panel blank.
        ClearSpawn(panelIndex);

        if (resource == null)
            return;
        if (resource.Length == 0)
            return;

        GameObject spawnable = Resources.Load<GameObject>(resource);
        if (spawnable == null)
            return;

        _spawnedPanels[panelIndex] = Instantiate(spawnable);
        if (_spawnedPanels[panelIndex] == null)
            return;

        _spawnedPanels[panelIndex].transform.SetParent(_panels[panelIndex], false);
        // The prefab is made the first sibling so it renders behind the panel's existing children.
        _spawnedPanels[panelIndex].transform.SetAsFirstSibling();
    }

    private void ClearSpawn(int panelIndex)
    {
        InitPanels();

        if (_spawnedPanels[panelIndex] != null)
            Destroy(_spawnedPanels[panelIndex]);
    }

    /// <summary>
    /// With the default argument, this page takes clicks and every group in _otherGroups stops
    /// taking them; passing false reverses both.
    /// </summary>
    private void SetGroupVisible(bool shown = true)
    {
        _canvasGroup.interactable = shown;
		_canvasGroup.blocksRaycasts = shown;

        for (int i = 0; i < _otherGroups.Length; i++)
		{
			_otherGroups[i].interactable = !shown;
			_otherGroups[i].blocksRaycasts = !shown;
		}
    }

    private void DetermineWatchVisibility()
    {
        // The watch-app button is hidden for every entry.
        _watchAppButton.SetActive(false);
    }

    public void OpenWatchApp()
    {
        // Uses the entry last given to SetEntry, so SetEntry must have run before the button can
        // work.
        UserInterface.System.PopupMachine.Spawn(new WatchTutorialPopup(_usingEntry), false);
    }
}

/*
 * Drives the look of one category tab in the bestiary book. Selecting it toggles an icon, switches
 * an image's fill between two amounts and sets the animator's "Selected" bool. A separate
 * notification object can be shown on top of the tab. BestiaryBookTabCollection groups several
 * such tabs so that one category can update them all with a single call.
 */
using UnityEngine;
using UnityEngine.UI;

public class BestiaryBookTab : MonoBehaviour
{
    [SerializeField]
    private Image _actingFill;
    [SerializeField]
    private float _unselectedFill = 0.697f;
    [SerializeField]
    private float _selectedFill = 1f;
    [SerializeField]
    private GameObject _selectedIcon;

    [SerializeField]
    private bool _defaultIsSelected;
    [SerializeField]
    private Animator _tabAnimator;

    [SerializeField]
    private GameObject _notification;

    private bool _isSelected;

	/// <summary>
	/// Missing references fall back to components on the same object before the default selection
	/// is applied, so SetSelected has something to drive.
	/// </summary>
	private void Start ()
    {
        if (_actingFill == null)
            _actingFill = GetComponent<Image>();

        if (_tabAnimator == null)
            _tabAnimator = GetComponent<Animator>();

        SetSelected(_defaultIsSelected);
    }

    public void SetSelected(bool selected = true)
    {
        if (_selectedIcon != null)
            _selectedIcon.SetActive(selected);

        if (_actingFill != null)
            _actingFill.fillAmount = selected ? _selectedFill : _unselectedFill;

        if (_tabAnimator != null)
            _tabAnimator.SetBool("Selected", selected);

        _isSelected = selected;
    }

    public bool GetSelected()
    {
        return _isSelected;
    }

    public void SetNotification(bool show)
    {
        if (_notification == null)
            return;

        _notification.SetActive(show);
        // Moving the marker to the last sibling draws it above the tab's other children.
        _notification.transform.SetAsLastSibling();
    }
}

[System.Serializable]
public class BestiaryBookTabCollection
{
    public BestiaryBookTab[] tabs;

    public void SetSelected(bool selected = true)
    {
        // Relies on tabs being assigned in the inspector, because a null array throws here.
        for (int i = 0; i < tabs.Length; i++)
            tabs[i].SetSelected(selected);
    }

    public void SetNotification(bool show)
    {
        for (int i = 0; i < tabs.Length; i++)
            tabs[i].SetNotification(show);
    }
}

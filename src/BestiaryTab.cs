/*
 * One entry tab in the bestiary's tab strip, instantiated from the "BestiaryTab" resource. Spawn
 * sets its index, callback and entry, loads the entry's icon prefab (or a locked icon if the entry
 * is locked) and applies the initial selection. A touch reports the tab's index through the
 * callback. SetNotification shows a marker for unlocked entries newly earned by stars.
 */
using System;
using UnityEngine;

public class BestiaryTab : MonoBehaviour
{
    private const string _TAB_RESOURCE = "BestiaryTab";
    private const string _LOCKED_RESOURCE = "Bestiary/LockedIcon";

    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private Transform _iconContainer;

	[SerializeField]
	private GameObject _notification;

    private int _index;
    private Action<int> _triggerFunction;

    private bool _isSelected;
    private BestiaryEntry _entry;

    /// <summary>
    /// Logs and returns null when the instance is null. Otherwise it writes the private fields
    /// directly on the new instance.
    /// </summary>
    public static BestiaryTab Spawn(Transform newParent, int newIndex, BestiaryEntry entry, Action<int> triggerFunction, bool defaultSelected = false)
    {
        BestiaryTab toSpawn = Resources.Load<BestiaryTab>(_TAB_RESOURCE);
        BestiaryTab spawned = Instantiate<BestiaryTab>(toSpawn);

        if (spawned == null)
        {
            Debug.LogError("Could not spawn bestiary tab!");
            return null;
        }

        spawned.transform.SetParent(newParent, false);

        // The index is what TriggerTouch passes back, so it has to match the tab's position in the
        // owning list.
        spawned._index = newIndex;
        spawned._triggerFunction = triggerFunction;

        spawned._entry = entry;

        // Locked entries show the shared locked icon instead of their own.
        spawned.LoadIcon(entry.IsUnlocked ? entry.iconResource : _LOCKED_RESOURCE);
        spawned.SetSelected(defaultSelected);

        return spawned;
    }

    private void Start()
    {
        if (_animator == null)
            _animator = GetComponent<Animator>();
    }

    private void LoadIcon(string iconResource)
    {
        if (_iconContainer == null)
            return;

        // A missing container or resource leaves the icon area empty without logging anything.
        Transform icon = Resources.Load<Transform>(iconResource);
        if (icon == null)
            return;

        Transform spawnedEntry = Instantiate(icon);
        if (spawnedEntry == null)
            return;

        spawnedEntry.SetParent(_iconContainer, false);
    }

    public void SetSelected(bool selected = true)
    {
        if (_animator != null)
            _animator.SetBool("Selected", selected);

        _isSelected = selected;
    }

    public bool GetSelected()
    {
        return _isSelected;
    }

    public void TriggerTouch()
    {
        if (_triggerFunction == null)
            return;

        // Calls back with this tab's index; BestiaryTabGroup passes its SelectIndex as this
        // callback.
        _triggerFunction(_index);
    }

    public void SetNotification(int got, int seen)
    {
        if (_notification == null)
            return;

        // Locked entries never show a notification, even when their star requirement is in range.
        if (!_entry.IsUnlocked)
        {
            _notification.SetActive(false);
            return;
        }

        // With seen 10 and got 15, a requirement of 12 shows the marker, while 10 or 16 do not.
        if (_entry.starRequirement > seen && _entry.starRequirement <= got)
        {
            _notification.SetActive(true);
            // As the last sibling, the marker draws above the icon.
            _notification.transform.SetAsLastSibling();
        }
        else
        {
            _notification.SetActive(false);
        }
    }
}

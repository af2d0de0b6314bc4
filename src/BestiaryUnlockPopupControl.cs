/*
 * Shows a newly unlocked bestiary entry and closes itself after a delay. BeginPopup reads the
 * entry from its popup, spawns the entry's prefab under the spawn parent and shows its star
 * requirement. Once the opening animation ends, Update counts seconds and closes the popup at 1.5.
 * Escape does nothing here, so the timer closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class BestiaryUnlockPopupControl : AnimatedPopupControl
{
    [SerializeField]
    private Transform _spawnParent;

    [SerializeField]
    private Text _starCount;

    private GameObject _spawned;
    private bool _tickerOn;
    private float _ticker;
    private const float _TICKER_TARGET = 1.5f;

    public override void BeginPopup()
    {
        base.BeginPopup();

        var popup = GetPopup<BestiaryUnlockPopup>();

        if (popup != null)
        {
            SetEntry(popup.GetEntry());
        }

        AchievementTriggers.UnlockQualityDocumentation();
    }

    public override void BeginPostAnimation()
    {
        base.BeginPostAnimation();

        _tickerOn = true;

        AudioPool.Instance.PlayBestiaryUnlockSound();
    }

    public void SetEntry(BestiaryEntry entry)
    {
        SpawnPanel(entry.leftResource);

        if (_starCount != null)
            _starCount.text = entry.starRequirement.ToString();
    }

    private void ClearSpawn()
    {
        if (_spawned != null)
        {
            Destroy(_spawned);
            _spawned = null;
        }
    }

    private void SpawnPanel(string resource)
    {
        if (_spawnParent == null)
        {
            return;
        }

        // The old panel is removed even when the new resource is null, empty or missing, which
        // leaves the parent empty.
        ClearSpawn();

        if (resource == null)
        {
            return;
        }
        if (resource.Length == 0)
        {
            return;
        }

        GameObject prefab = Resources.Load<GameObject>(resource);
        if (prefab == null)
        {
            return;
        }

        _spawned = Instantiate(prefab);
        if (_spawned == null)
        {
            return;
        }

        // Passing false keeps the prefab's local position, rotation and scale under the parent
        // rather than its world values.
        _spawned.transform.SetParent(_spawnParent, false);
    }

    private void Update()
    {
        if (!_tickerOn)
        {
            return;
        }

        // Checked before the increment, so Close runs on the first frame that starts at 1.5 or
        // more; clearing _tickerOn makes it run once.
        if (_ticker >= _TICKER_TARGET)
        {
            _tickerOn = false;
            Close();
        }

        _ticker += Time.deltaTime;
    }

    public override void Escape()
    {
    }
}

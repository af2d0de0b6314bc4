/*
 * Shows the life count and the time until the next life. It fills the labels from LifeTracker at
 * Start and on each LifeUpdatedEvent, and swaps in the unlimited icon while lives are unlimited.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using I2.Loc;

public class LifeDisplay : MonoBehaviour
{
    [SerializeField]
    public Text _lifeLabel;

    [SerializeField]
    public Text _timeLabel;
    private string _LIFE_FULL = "Full!";

    [SerializeField]
    private GameObject _lifeIcon;

    [SerializeField]
    private GameObject _unlimitedIcon;
    private void Start()
    {
        // The localized text replaces the English default before any update uses it.
        _LIFE_FULL = ScriptLocalization.Get("MAP_Full");

        // With no tracker, the labels stay unfilled and the component never subscribes.
        if (LifeTracker.Instance == null)
        {
            return;
        }

        UpdateLife(LifeTracker.Instance.Life, LifeTracker.Instance.GetRemaining());
        LifeTracker.LifeUpdatedEvent += UpdateLife;
    }

    private void OnDestroy()
    {
        LifeTracker.LifeUpdatedEvent -= UpdateLife;
    }

    private void UpdateLife(int newLives, TimeSpan newTime)
    {
        string timeString;
        // Example: 1h 5m 9s shows as 1:05:09, and 4m 7s shows as 04:07.
        if (newTime.Hours > 0)
        {
            timeString = string.Format("{0:0}:{1:00}:{2:00}", newTime.Hours, newTime.Minutes, newTime.Seconds);
        }
        else
        {
            timeString = string.Format("{0:00}:{1:00}", newTime.Minutes, newTime.Seconds);
        }

        // The full text replaces the countdown only at or above MaxLives, and only when lives are
        // not unlimited.
        string useText = newLives >= LifeTracker.MaxLives && LifeTracker.Instance.UnlimitedLives() == false ? _LIFE_FULL : timeString;

        if (_lifeLabel != null)
        {
            _lifeLabel.text = newLives.ToString();
        }
        if (_timeLabel != null)
        {
            _timeLabel.text = useText;
        }
        ShowUnlimited(LifeTracker.Instance.UnlimitedLives());
    }

    /// <summary>
    /// The two icons are set to opposite states, so exactly one shows when both are assigned.
    /// </summary>
    private void ShowUnlimited(bool show = true)
    {
        if (_lifeIcon != null)
        {
            _lifeIcon.SetActive(!show);
        }
        if (_unlimitedIcon != null)
        {
            _unlimitedIcon.SetActive(show);
        }
    }
}

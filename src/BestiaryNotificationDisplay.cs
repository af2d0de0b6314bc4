/*
 * Shows the bestiary notification count. The label gets the number, and the badge object shows
 * only when the count is above zero. It refreshes at Start and on each NotificationUpdate until
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class BestiaryNotificationDisplay : MonoBehaviour
{
    [SerializeField]
    private Text _displayText;
    [SerializeField]
    private GameObject _displayObject;

    private void Start()
    {
        UpdateText(BestiaryMediator.NotificationAmount);
        BestiaryMediator.NotificationUpdate += UpdateText;
    }

    private void OnDestroy()
    {
        // Unsubscribing stops the static event from calling into a destroyed component.
        BestiaryMediator.NotificationUpdate -= UpdateText;
    }

    private void UpdateText(int newAmount)
    {
        if (_displayObject != null)
        {
            _displayObject.SetActive((newAmount > 0));
        }
        if (_displayText != null)
        {
            _displayText.text = newAmount.ToString();
        }
    }
}

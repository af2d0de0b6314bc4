/*
 * Shows the player's acorns, and follows every change of them.
 */
using UnityEngine;
using UnityEngine.UI;
using ParseModule;

/// <summary>
/// Fills the label from WalletController's currency once at Start, then subscribes so each currency
/// change rewrites it, and unsubscribes in OnDestroy.
/// </summary>
public class GoldDisplay : MonoBehaviour
{
    [SerializeField]
    private Text _goldLabel;

    private void Start()
    {
        // Without a local user, the label keeps its serialized text and nothing subscribes.
        if (UserController.LocalUser == null)
        {
            return;
        }

        UpdateGold(WalletController.Currency);
        WalletController.CurrencyUpdatedEvent += UpdateGold;
    }

    private void OnDestroy()
    {
        WalletController.CurrencyUpdatedEvent -= UpdateGold;
    }

    private void UpdateGold(int newCurrency)
    {
        if (_goldLabel != null)
        {
            _goldLabel.text = newCurrency.ToString();
        }
    }
}

/*
 * Fills and animates the purchase success popup from its PurchaseSuccessPopup data. On entry it
 * switches between the purchase and totem objects, sets the name, spawns an icon prefab named
 * after the product id and prepares any totem reward. Totem popups stay invisible for a fixed
 * delay before the base entry animation starts. After entry it plays the success sound and the
 * reward lerp. On close it either ends the totem flow and may offer a rating popup, or offers
 * account connection for ordinary purchases.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UserInterface.System;

public class PurchaseSuccessPopupControl : AnimatedPopupControl
{
    [Header("Dynamic")]
    [SerializeField]
    private Transform _iconSpawnParent;

    [SerializeField]
    private Text _nameText;

    [SerializeField]
    private CanvasGroup _canvasGroup;

    [Header("Toggled")]
    [SerializeField]
    private GameObject[] _useForPurchase;

    [SerializeField]
    private GameObject[] _useForTotem;

    [SerializeField]
    private PurchaseSuccessTotemReward _totemReward;

    /// <summary>
    /// _isTotem lets Close branch without reading the popup again. _packetPrepared lets PlayPacket
    /// run only after Prepare has succeeded.
    /// </summary>
    private bool _isTotem;
    private bool _packetPrepared;
    /// <summary>
    /// Seconds a totem popup stays at zero alpha before its entry animation begins.
    /// </summary>
    private const float _TOTEM_ENTRY_DELAY = 1.5f;

    public override void BeginPopup()
    {
        PurchaseSuccessPopup popup = GetPopup<PurchaseSuccessPopup>();

        if (popup == null)
        {
            // Returning here skips base.BeginPopup, so no entry animation runs.
            Debug.LogError("No popup found for purchase success popup!", this);
            return;
        }

        ShowVersionObjects(popup.IsTotem);
        SetName(popup.ProductName);
        SpawnResource(popup.ProductId, _iconSpawnParent);
        // The reward is prepared before entry so that BeginPostAnimation can play it straight
        // away.
        PrepareTotemPacket();

        if (!popup.IsTotem)
        {
            _isTotem = false;
            base.BeginPopup();
        }
        else
        {
            _isTotem = true;
            // For example, with the 1.5 second delay the popup sits at alpha 0 for 1.5 seconds,
            // becomes visible, and only then starts the base entry.
            StartCoroutine(DelayEntry(() =>
                {
                    base.BeginPopup();
                }));
        }
    }

    public override void BeginPostAnimation()
    {
        base.BeginPostAnimation();
        AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.successPurchase);
        PlayPacket();
    }

    private IEnumerator DelayEntry(System.Action onFinished)
    {
        _canvasGroup.alpha = 0f;
        yield return new WaitForSeconds(_TOTEM_ENTRY_DELAY);
        _canvasGroup.alpha = 1f;

        if (onFinished != null)
        {
            onFinished();
        }
    }

    private void PrepareTotemPacket()
    {
        PurchaseSuccessPopup popup = GetPopup<PurchaseSuccessPopup>();

        if (popup == null || _totemReward == null)
        {
            return;
        }

        // Without a packet, or for a non-totem purchase, the reward object is hidden and
        // _packetPrepared stays false, so PlayPacket does nothing.
        if (!popup.UsePacket || !popup.IsTotem)
        {
            _totemReward.gameObject.SetActive(false);
            return;
        }

        _totemReward.Prepare(popup.TotemPacket);
        _packetPrepared = true;
    }

    private void PlayPacket()
    {
        if (!_packetPrepared)
        {
            return;
        }

        PurchaseSuccessPopup popup = GetPopup<PurchaseSuccessPopup>();

        if (popup == null || _totemReward == null)
        {
            return;
        }

        _totemReward.Lerp(popup.TotemPacket);
    }

    private void ShowVersionObjects(bool isTotem = false)
    {
        // Purchase objects are active exactly when totem objects are not.
        for (int i = 0; i < _useForPurchase.Length; i++)
        {
            GameObject obj = _useForPurchase[i];
            obj.SetActive(!isTotem);
        }

        for (int i = 0; i < _useForTotem.Length; i++)
        {
            GameObject obj = _useForTotem[i];
            obj.SetActive(isTotem);
        }
    }

    private void SetName(string productName)
    {
        _nameText.text = productName;
    }

    private void SpawnResource(string resource, Transform useParent)
    {
        if (useParent == null)
        {
            return;
        }

        // The prefab path is built from the product id; for example, id "abc" loads
        // "StoreSuccess/abc". A missing prefab just means no icon is shown.
        Transform spawnObject = Resources.Load<Transform>(string.Format("StoreSuccess/{0}", resource));

        if (spawnObject == null)
        {
            return;
        }

        Transform spawn = Instantiate(spawnObject);

        if (spawn == null)
        {
            Debug.LogError("Could not spawn success resource!", this);
            return;
        }

        // Passing false keeps the prefab's local layout under the new parent.
        spawn.SetParent(useParent, false);
    }

    public override void Close()
    {
        // The base close runs first, and the follow-up popups are spawned after it.
        base.Close();

        if (_isTotem)
        {
            TotemMachine.CallEnd();

            // An absent ShowRatePopup key reads as 0 and passes this check. The rate popup also
            // needs saved progress to compare at or past LevelData(0, 5, 0, empty).
            if (PlayerPrefs.GetInt("ShowRatePopup") >= 0)
            {
                if (StorageMediator.Progress.CompareTo(new LevelData(0, 5, 0, string.Empty)) >= 0)
                {
                    PopupMachine.Spawn(new RateAppPopup(), false);
                }
            }
        }
        else
        {
            PostPurchaseConnectPopup.SpawnIfUnconnected();
        }
    }
}

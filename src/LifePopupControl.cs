/*
 * Controls the life popup. While lives are below the maximum it shows the refill and ask-friends
 * buttons with a buy message; otherwise it shows a full message. It updates live through
 * LifeTracker's event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SocialModule;
using ParseModule;
using UserInterface;
using UserInterface.System;
using I2.Loc;

public class LifePopupControl : AnimatedPopupControl
{
	private const int _REFILL_COST = 12;

	[SerializeField]
	[Header("Buttons")]
	private GameObject _fillLife;
	[SerializeField]
	private GameObject _askFriends;

	[SerializeField]
	[Header("Text")]
	private Text _innerText;
	[SerializeField]
	private GameObject _counterText;

	private string _buyText;
	private string _fullText;

	private bool IsPurchaseFlow
	{
		get
		{
			// False when the control has no LifePopup.
			LifePopup popup = GetPopup<LifePopup>();
			if (popup == null)
				return false;
			return popup.IsPurchaseFlow;
		}
	}


    public void FillLife()
    {
        // Opens a confirmation popup first; only its callback closes this popup and starts the
        // refill purchase.
        PopupMachine.Spawn(new LifePurchasePopup(() =>
        {
            Close();
            Purchasing.Store.Purchase(ProductList.RefillLives);
        }), true);
    }

	public void AskFriends()
	{
		// Logged-out players get the connect help popup instead of the lives request.
		if (!SocialNetwork.Service.IsLoggedIn)
			PopupMachine.Spawn(new ConnectHelpPopup("CONH_SendLives"),true);
		else
			PopupMachine.Spawn(new RequestLivesPopup(), true);
	}

	private void ShowButtons(bool show)
	{
		_fillLife.SetActive(show);
		_askFriends.SetActive(show);
		_counterText.SetActive(show);
		_innerText.text = show ? _buyText : _fullText;
	}
	
	private void Start () 
	{
		_buyText = ScriptLocalization.Get("BUYL_Msg");
		_fullText = ScriptLocalization.Get("BUYL_Full");
		ShowButtons(LifeTracker.Instance.Life < LifeTracker.MaxLives);
		// Subscribed here and removed in OnDestroy, so the static event stops calling a destroyed
		// control.
		LifeTracker.LifeUpdatedEvent += LifeUpdated;
	}

	private void OnDestroy()
	{
		LifeTracker.LifeUpdatedEvent -= LifeUpdated;
	}

	private void LifeUpdated(int newLife, TimeSpan newTime)
	{
		ShowButtons(newLife < LifeTracker.MaxLives);
	}
}

/*
 * Fills an announcement popup from an Announcement record: its images, a localized title and body,
 * and a bottom button that either opens the announcement's link or just closes. If the record
 * names a reward unit, Init grants that amount at once, as acorns or as a virtual good. Init must
 * be called before the bottom button is used, because HandleBottomButton reads the stored record.
 */
using ParseModule;
using ParseModule.LocalData;
using UnityEngine;
using UnityEngine.UI;
using UserInterface;
using UserInterface.System;
using I2.Loc;

public class AnnouncementPopupControl : AnimatedPopupControl
{
    private Announcement _announcement;

    public Button fullScreenButton;
    public Button imageButton;
    public Text popupText;
    public Text buttonText;
    public Button bottomButton;
    public Text headerText;
    

    public void Init(Announcement data)
    {
        _announcement = data;
        DisplayImage();
        // The label depends on whether a link exists, which is the same check HandleBottomButton
        // uses to decide whether to open a URL.
        buttonText.text = ScriptLocalization.Get(!string.IsNullOrEmpty(_announcement.url)
            ? "ANNOUNCE_GoToLink"
            : "ANNOUNCE_Okay");
        LocalizeText();
        // The reward is granted every time Init runs for an announcement with a unit.
        if (!string.IsNullOrEmpty(_announcement.unit))
        {
            ValidateProduct(_announcement.unit, _announcement.amount);
        }
    }

    private void LocalizeText()
    {
        string title = string.Empty;
        string announcementText = string.Empty;


        // Only the five listed languages pick an entry; any other language, or a language missing
        // from the record's maps, leaves the title and body empty.
        switch (LanguageGlobal.GetCurrentId())
        {
            case (short)LanguageGlobal.eLanguages.AMERICAN:
                _announcement.title.TryGetValue((int)LanguageGlobal.eLanguages.AMERICAN, out title);
                _announcement.textInfo.TryGetValue((int)LanguageGlobal.eLanguages.AMERICAN, out announcementText);
                break;
            case (short)LanguageGlobal.eLanguages.CHINESE_T:
                _announcement.title.TryGetValue((int)LanguageGlobal.eLanguages.CHINESE_T, out title);
                _announcement.textInfo.TryGetValue((int)LanguageGlobal.eLanguages.CHINESE_T, out announcementText);
                break;
            case (short)LanguageGlobal.eLanguages.CHINESE_S:
                _announcement.title.TryGetValue((int)LanguageGlobal.eLanguages.CHINESE_S, out title);
                _announcement.textInfo.TryGetValue((int)LanguageGlobal.eLanguages.CHINESE_S, out announcementText);
                break;
            case (short)LanguageGlobal.eLanguages.JAPANESE:
                _announcement.title.TryGetValue((int)LanguageGlobal.eLanguages.JAPANESE, out title);
                _announcement.textInfo.TryGetValue((int)LanguageGlobal.eLanguages.JAPANESE, out announcementText);
                break;
			case (short)LanguageGlobal.eLanguages.RUSSIAN:
                _announcement.title.TryGetValue((int)LanguageGlobal.eLanguages.RUSSIAN, out title);
                _announcement.textInfo.TryGetValue((int)LanguageGlobal.eLanguages.RUSSIAN, out announcementText);
                break;
			default:
				break;
        }

        headerText.text = title;
        popupText.text = announcementText;
    }

    private void DisplayImage()
    {
        Texture2D popImage = _announcement.popImage;
        Texture2D fullScreen = _announcement.fullScreen;

        // Unity's implicit bool on Object is used here, so a missing or destroyed texture counts
        // as absent and its button is hidden.
        if (fullScreen)
        {
            // The sprite covers the whole texture and has a centred pivot.
            fullScreenButton.image.sprite = Sprite.Create(fullScreen, new Rect(0, 0, fullScreen.width, fullScreen.height),
                new Vector2(0.5f, 0.5f));
        }
        else
        {
            fullScreenButton.gameObject.SetActive(false);
        }

        if (!popImage)

        {
            imageButton.gameObject.SetActive(false);
        }
        else if (popImage)
        {
            imageButton.image.sprite = Sprite.Create(popImage, new Rect(0, 0, popImage.width, popImage.height),
                new Vector2(0.5f, 0.5f));
        }
    }

    public void HandleBottomButton()
    {
        if (!string.IsNullOrEmpty(_announcement.url))
        {
            Application.OpenURL(_announcement.url);
        }
        Close();
    }

    private void ValidateProduct(string unit, int amount)
    {
        // Unknown units grant nothing; for example, unit "hint" with amount 3 adds three hints.
        switch (unit)
        {
            case "acorn":
                // Acorns go straight to the wallet rather than through UpdateVirtualGoods.
                WalletController.Currency += amount;
                break;
            case "life":
                GameStateController.UpdateVirtualGoods(GameStateController.VirtualGoodType.Life, amount, null);
                break;
            case "hint":
                GameStateController.UpdateVirtualGoods(GameStateController.VirtualGoodType.Hint, amount, null);
                break;
            case "spinToken":
                GameStateController.UpdateVirtualGoods(GameStateController.VirtualGoodType.SpinToken, amount, null);
                break;
        }
    }
}

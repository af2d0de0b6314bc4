/*
 * Shows either a list of score rows or a connect prompt. When logged in, Init hides the connect
 * button, shows the main container and spawns one MiniScoreControl per entry. Otherwise, and
 * always in the callback overload, it clears the rows and shows the connect button. Connect opens
 * a connect popup that receives OnFacebookConnect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SocialModule;
using System;
using UserInterface;
using UserInterface.System;

public class MiniScorePanel : MonoBehaviour
{
    [SerializeField]
    private RectTransform _container;

    [SerializeField]
    private GameObject _connectButton;

    [SerializeField]
    private GameObject _mainContainer;

    public Action OnFacebookConnect
    {
        get;
        set;
    }

    private bool _crownLeader;

    public List<MiniScoreControl> Init(List<MiniScoreData> highscores = null, bool crownLeader = false)
    {
        if(SocialNetwork.Service.IsLoggedIn)
        {
            if(_connectButton != null)
            {
                _connectButton.SetActive(false);
            }
            if(_mainContainer != null)
            {
                _mainContainer.SetActive(true);
            }
            _crownLeader = crownLeader;
            // A null list is treated as empty, so the panel is cleared and an empty list is
            // returned.
            return Spawn(highscores ?? new List<MiniScoreData>());
        }

        SpawnConnect();
        // Logged-out callers get null, not an empty list.
        return null;

    }

    public void Init(Action onSignedIn)
    {
        OnFacebookConnect = onSignedIn;

        SpawnConnect();
    }

    public List<MiniScoreControl> Spawn(List<MiniScoreData> data)
    {
        // Old rows are removed first. Destroy takes effect at the end of the frame, so they stay
        // children until then.
        Clear();

        List<MiniScoreControl> controls = new List<MiniScoreControl>();

        MiniScoreControl prefab = Resources.Load<MiniScoreControl>("MiniScore");

        for (int i = 0; i < data.Count; i++)
        {
            controls.Add(SpawnScore(data[i], prefab));
        }

        return controls;
    }

    public void Clear()
    {
        for (int i = _container.childCount - 1; i >= 0; i--)
        {
            GameObject child = _container.GetChild(i).gameObject;
            Destroy(child);
        }
    }

    private MiniScoreControl SpawnScore(MiniScoreData data, MiniScoreControl prefab)
    {
        MiniScoreControl control = Instantiate<MiniScoreControl>(prefab);

        if(control == null)
        {
            Debug.LogError("Could not spawn score prefab!");
            return control;
        }

        Transform controlTransform = control.transform;

        controlTransform.SetParent(_container, false);

        // Each row gets the panel's crown flag, so only a row at position 1 shows a crown when the
        // flag is set.
        control.SetData(data, _crownLeader);

        return control;
    }

    private void SpawnConnect()
    {
        Clear();

        if(_connectButton != null)
        {
            _connectButton.SetActive(true);
        }
        if(_mainContainer != null)
        {
            _mainContainer.SetActive(false);
        }
    }

    public void Connect()
    {
        PopupMachine.Spawn(new FacebookConnectPopup(OnFacebookConnect));
    }
}

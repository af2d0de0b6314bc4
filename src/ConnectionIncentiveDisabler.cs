/*
 * Each frame, shows the incentive canvas group only when the sign-up bonus is 0 and the user is
 * logged out. Otherwise it hides the group through zero alpha, no interaction and no raycasts.
 */
using UnityEngine;
using ParseModule;
using UserInterface;
using I2.Loc;

public class ConnectionIncentiveDisabler : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup _incentiveGroup;

    private bool _current;
    private bool _init;

    private void Update()
    {
        bool toState = SocialController.Social.FacebookSignUpBonus == 0;
        if (SocialModule.SocialNetwork.Service.IsLoggedIn)
        {
            toState = false;
        }

        // _init makes the first frame apply the state even when it equals the default false of
        // _current.
        if (!_init || toState != _current)
        {
            _current = toState;
            _incentiveGroup.alpha = toState ? 1f : 0f;
            _incentiveGroup.interactable = toState;
            _incentiveGroup.blocksRaycasts = toState;
            _init = true;
        }
    }
}

/*
 * Each frame, keeps the target active only while logged in, or only while logged out when
 * _disableWhenUnconnected is false.
 */
using UnityEngine;
using ParseModule;
using SocialModule;

public class ConnectionStatusDisabler : MonoBehaviour
{
    [SerializeField]
    private bool _disableWhenUnconnected;
    [SerializeField]
    private GameObject _target;

    private void Start()
    {
        if (_target == null)
        {
            _target = gameObject;
        }
    }

    private void Update()
    {
        // Example: with the flag true and the user logged out, an active target gives true XOR
        // false, so it is switched off.
        if ((_target.activeSelf == _disableWhenUnconnected) ^ SocialNetwork.Service.IsLoggedIn)
        {
            _target.SetActive(!_target.activeSelf);
        }
    }
}

/*
 * Runs a screen fade with a leaf animator. StartFade stores the callback, picks a random localized
 * tip once per instance, and starts a coroutine. The coroutine sets the animator's In flag, waits
 * one second, clears IsActive and runs the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using UserInterface.System;
using I2.Loc;

public class LeafFade : FadeBase
{
    [SerializeField]
    private Animator _leafAnimator;

    [SerializeField]
    private Text _tipText;
    private const string _TIP_PREFIX = "LTIP_";
    private const int _TIP_MIN = 0;
    private const int _TIP_MAX = 17;

    private Action _callback;
    private bool _isFadeOut;
    private bool _tipSet;

    public override void StartFade(bool isFadeToBlack, Action callback, float time)
    {       
        _isFadeOut = isFadeToBlack;
        IsActive = true;       
        _callback = callback;

        ProcessTip();

        StartCoroutine(ProcessFade(isFadeToBlack));
    }

    private IEnumerator ProcessFade(bool isFadeToBlack)
    {
        // The animator flag is set one frame after StartFade returns.
        yield return null;

        _leafAnimator.SetBool("In", isFadeToBlack);
        yield return new WaitForSeconds(1f);
        IsActive = false;
        if (_callback != null)
        {
            _callback();
        }
        // Only a fade away from black destroys the object; a fade to black leaves it in place.
        if (!_isFadeOut)
        {
            Destroy(gameObject);
        }
    }

    private void ProcessTip()
    {
        if (_tipText == null || _tipSet)
        {
            return;
        }
        _tipSet = true;

        // Random.Range with int bounds excludes the maximum, so the keys run from LTIP_0 to
        // LTIP_16.
        int which = UnityEngine.Random.Range(_TIP_MIN, _TIP_MAX);
        string tip = string.Format("{0}{1}", _TIP_PREFIX, which);
        _tipText.text = ScriptLocalization.Get(tip);
    }
}

/*
 * Plays an open or close animation on a popup control before running follow-up logic. BeginPopup
 * runs the base opening and then starts a coroutine. The coroutine plays sounds, toggles the
 * optional background fade, fires the Animator's "Open" or "Close" trigger, and polls layer 0
 * until the matching state is current. Only then does it clear IsAnimating and call
 * BeginPostAnimation or ClosePostAnimation. The base Close, which ends the owning popup, runs only
 * from ClosePostAnimation, after the closing animation has settled.
 */
using System;
using System.Collections;
using UnityEngine;
using UserInterface.System;

public class AnimatedPopupControl : PopupControl
{
  //~~~~~~~~~~~~~~~~~~~~~~~~
  #region Statics

  private const string OPEN_ANIM = "PopupOnscreen";
  private const string CLOSE_ANIM = "PopupOutscreen";

  #endregion

  //~~~~~~~~~~~~~~~~~~~~~~~~
  #region Variables

  [SerializeField] private Animator _animationController;
  [SerializeField] private LerpImageColor _backgroundFade;

  #endregion

  //~~~~~~~~~~~~~~~~~~~~~~~~
  #region Properties

  protected bool IsAnimating { get; private set; }

  #endregion
  //~~~~~~~~~~~~~~~~~~~~~~~~
  #region Methods

  //~~~~~~~~~~~~~~~~~~~~
  #region Opening

  public override void BeginPopup()
  {
    base.BeginPopup();

    // Start Animation freeze.
    StartCoroutine(AnimationDelay(true, BeginPostAnimation));
  }

  public virtual void BeginPostAnimation()
  {
  }

  #endregion

  //~~~~~~~~~~~~~~~~~~~~
  #region Closing

  public override void Close()
  {
    // A close request made during either animation is dropped rather than queued, so a close
    // issued while the popup is still opening has to be repeated.
    if (IsAnimating)
    {
      return;
    }

    StartCoroutine(AnimationDelay(false, ClosePostAnimation));
  }

  public virtual void ClosePostAnimation()
  {
    // Ending the popup only here keeps the UI on screen until the close state is reached.
    base.Close();
  }

  #endregion

  //~~~~~~~~~~~~~~~~~~~~
  #region Overlay

  public void RemoveOverlay(bool isRemove = true)
  {
    _backgroundFade.gameObject.SetActive(!isRemove);
  }

  #endregion
  #endregion

  //~~~~~~~~~~~~~~~~~~~~~~~~
  #region Coroutines

  private IEnumerator AnimationDelay(bool open, Action callback)
  {
    bool closedStateReached = false;

    IsAnimating = true;

    yield return null;

    if (open)
    {
      AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.panelWooshOff);
      if (_backgroundFade != null)
      {
        _backgroundFade.SetStatus(true);
      }
    }
    else
    {
      AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.buttonTapClose);
      AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.panelWooshOff);
      if (_backgroundFade != null)
      {
        _backgroundFade.SetStatus(false);
      }
    }
    yield return null;

    _animationController.SetTrigger(open ? "Open" : "Close");

    yield return null;

    // Polls once per frame and skips frames while layer 0 is mid-transition, so the state name it
    // reads is a settled one. If the Animator never reaches the named state, the loop never ends
    // and IsAnimating stays true, which blocks Close.
    while (!closedStateReached)
    {
      if (!_animationController.IsInTransition(0))
      {
        AnimatorStateInfo animState = _animationController.GetCurrentAnimatorStateInfo(0);
        closedStateReached = animState.IsName(open ? OPEN_ANIM : CLOSE_ANIM);
      }

      yield return new WaitForEndOfFrame();
    }

    IsAnimating = false;

    if (callback != null)
    {
      callback();
    }
  }

  #endregion
}

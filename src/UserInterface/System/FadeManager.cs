using System;
using System.Collections.Generic;
using UnityEngine;

namespace UserInterface.System
{
  public static class FadeManager
  {
    //~~~~~~~~~~~~~~~~~~~~~~~~
    #region Variables

    // Constants
    private const float _DEFAULT_FADE_TIME = .5f;

    // Cache
    private static FadeBase _fadePrefab;
    private static readonly Dictionary<UiDepth, FadeBase> _activeFades = new Dictionary<UiDepth, FadeBase>();

    #endregion

    //~~~~~~~~~~~~~~~~~~~~~~~~
    #region Properties

    /// <summary>
    /// Our currently used fade prefab.
    /// </summary>
    private static FadeBase FadePrefab
    {
      get
      {
        if (_fadePrefab == null)
        {
          FindOverlay();
        }

        return _fadePrefab;
      }
    }

    #endregion

    //~~~~~~~~~~~~~~~~~~~~~~~~
    #region Methods

    //~~~~~~~~~~~~~~~~~~~~
    #region Init

    /// <summary>
    /// Locates our fade prefab.
    /// </summary>
    private static void FindOverlay()
    {
      if (_fadePrefab == null)
      {
        _fadePrefab = Resources.Load<FadeBase>("FadeOverlay");
      }

      if (_fadePrefab == null)
      {
        Debug.LogError("Could not load fade overlay resource!");
      }
    }

    /// <summary>
    /// Sets our fade prefab to the default.
    /// </summary>
    public static void UseFadePrefab()
    {
      _fadePrefab = Resources.Load<FadeBase>("FadeOverlay");
    }

    /// <summary>
    /// Sets our fade prefab to use the load version.
    /// </summary>
    public static void UseLoadPrefab()
    {
      _fadePrefab = Resources.Load<FadeBase>("LeafFade");
    }

    #endregion

    /// <summary>
    /// Starts a fade either to or from black.
    /// </summary>
    /// <param name="isFadeToBlack"></param>
    /// <param name="depth"></param>
    /// <param name="callback"></param>
    /// <param name="time"></param>
    /// <returns></returns>
    public static bool StartFade(bool isFadeToBlack, UiDepth depth = UiDepth.Foreground, Action callback = null,
                                 float time = _DEFAULT_FADE_TIME)
    {
      FadeBase fadePanel = GetFade(depth, true);

      if (fadePanel == null)
      {
        Debug.LogError("NO FADE SPAWNED");
        return false;
      }

      fadePanel.StartFade(isFadeToBlack, callback, time);

      return true;
    }


    /// <summary>
    /// Retrieves a fade component on a new or existing UI.
    /// </summary>
    /// <param name="depth"></param>
    /// <param name="createIfNotExist"></param>
    /// <returns></returns>
    private static FadeBase GetFade(UiDepth depth, bool createIfNotExist = false)
    {
      if (_activeFades.ContainsKey(depth))
      {
        if (_activeFades[depth] == null)
        {
          _activeFades.Remove(depth);
        }
        else
        {
          return _activeFades[depth];
        }
      }

      if (!createIfNotExist)
      {
        return null;
      }

      // This code should only run if we have to spawn a new fade panel.
      FadeBase displayPanel = SpawnFade(depth);
      _activeFades.Add(depth, displayPanel);

      return displayPanel;
    }

    /// <summary>
    /// Spawn a new object.
    /// </summary>
    /// <param name="depth"></param>
    /// <returns></returns>
    private static FadeBase SpawnFade(UiDepth depth)
    {
      FadeBase displayPanel = MainCanvas.Add(FadePrefab, depth, "FadeOverlay");

      if (displayPanel == null)
      {
        throw new NullReferenceException("No fade component on fade resource! " +
                                         "Make sure the FadeOverlay resource has a Fade component!");
      }

      return displayPanel;
    }
    #endregion

    #region Accessors
    /// <summary>
    /// Checks to see if any fades are currently active.
    /// </summary>
    public static bool IsFadeActive
    {
      get
      {
        foreach (KeyValuePair<UiDepth, FadeBase> fade in _activeFades)
        {
          if (fade.Value.IsActive)
          {
            return true;
          }
        }

        return false;
      }
    }

    /// <summary>
    /// Checks to see if any fade currently exists.
    /// </summary>
    public static bool IsFaded
    {
      get
      {
        bool fadeExists = false;

        foreach (KeyValuePair<UiDepth, FadeBase> fade in _activeFades)
        {
          if (fade.Value != null)
          {
            fadeExists = true;
          }
        }

        return fadeExists;
      }
    }
    #endregion
  }
}

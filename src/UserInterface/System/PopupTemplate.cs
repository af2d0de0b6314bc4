/*
 * Defines a popup as a plain object that spawns a UI prefab on the main canvas, plus a
 * MonoBehaviour control that lives on that UI. Begin spawns the resource named by UiToLoad at
 * Depth, links the control back through Base, and calls BeginPopup. Closing flows from the
 * control: Close calls Base.End, which destroys the spawned object and then invokes the close
 * notifier, if one is set. Destroy and Escape both route through the control, so a popup whose
 * prefab has no PopupControl is not closed by them.
 */
using System;
using UnityEngine;

namespace UserInterface.System
{
  public abstract class Popup
  {
    // Cache
    private Action<Popup> _closeNotify;

    //~~~~~~~~~~~~~~~~~~~~~~~~
    #region Properties

    // Abstract
    /// <summary>
    /// Code to determine which resource to spawn when we spawn a ui.
    /// </summary>
    protected abstract string UiToLoad { get; }

    protected GameObject SpawnedUi { get; set; }
    protected PopupControl SpawnedControl { get; set; }

    #endregion

    //~~~~~~~~~~~~~~~~~~~~~~~~
    #region Methods

    //~~~~~~~~~~~~~~~~~~~~
    #region Init

    public void SetCloseNotify(Action<Popup> newNotify)
    {
      // Holds a single notifier, and a later call replaces the earlier one.
      _closeNotify = newNotify;
    }

    #endregion

    //~~~~~~~~~~~~~~~~~~~~
    #region Activation

    protected virtual UiDepth Depth
    {
      get { return UiDepth.Popup; }
    }

    /// <summary>
    /// Puts the UI on the canvas
    /// </summary>
    public virtual void Begin()
    {
      SpawnUi(UiToLoad);
    }

    /// <summary>
    /// Will destroy our spawned UI
    /// </summary>
    public virtual void End()
    {
      DestroyUi();

      if (_closeNotify != null)
      {
        // The notifier runs after the UI's destruction has been requested.
        _closeNotify(this);
      }
    }


    protected T GetControl<T>() where T : PopupControl
    {
      return SpawnedControl as T;
    }

    /// <summary>
    /// Puts our UI on the canvas.
    /// </summary>
    /// <param name="resourceName">Resource name to spawn.</param>
    protected virtual void SpawnUi(string resourceName)
    {
      SpawnedUi = MainCanvas.AddGameObject(resourceName, Depth);
      // If the prefab has no PopupControl, nothing is linked and the spawned UI stays until End is
      // called directly.
      SpawnedControl = SpawnedUi.GetComponent<PopupControl>();

      if (SpawnedControl == null)
      {
        return;
      }

      SpawnedControl.Base = this;
      SpawnedControl.BeginPopup();
    }

    /// <summary>
    /// Destroys our spawned UI.
    /// </summary>
    private void DestroyUi()
    {
      if (SpawnedUi != null)
      {
        GameObject.Destroy(SpawnedUi);
      }
    }


    #endregion

    //~~~~~~~~~~~~~~~~~~~~
    #region Uncategorized


    public virtual void Escape()
    {
      if (SpawnedControl == null)
      {
        return;
      }

      SpawnedControl.Escape();
    }


    public void Destroy()
    {
      // Asks the control to close instead of destroying the UI directly, so a subclass such as the
      // animated control can play its closing first.
      PopupControl pop = GetControl<PopupControl>();

      if (pop != null)
      {
        pop.Close();
      }
    }

    #endregion
    #endregion
  }

  public class PopupControl : MonoBehaviour
  {
    //~~~~~~~~~~~~~~~~~~~~~~~~
    #region Variables

    private Popup _base;

    #endregion

    //~~~~~~~~~~~~~~~~~~~~~~~~
    #region Properties

    public Popup Base
    {
      get { return _base; }
      set
      {
        // Base is write-once: after the first assignment, later ones, including null, are ignored,
        // so a control stays bound to its first popup.
        if (_base != null)
        {
          return;
        }

        _base = value;
      }
    }

    #endregion

    //~~~~~~~~~~~~~~~~~~~~~~~~
    #region Methods

    //~~~~~~~~~~~~~~~~~~~~
    #region Get State

    public T GetPopup<T>()
      where T : Popup
    {
      return Base as T;
    }

    #endregion

    //~~~~~~~~~~~~~~~~~~~~
    #region Open

    public virtual void BeginPopup()
    {
    }

    #endregion

    //~~~~~~~~~~~~~~~~~~~~
    #region Close

    public virtual void Close()
    {
      if (Base == null)
      {
        // A control without a popup has nothing to end, so Close does nothing.
        return;
      }

      Base.End();
    }

    public virtual void Escape()
    {
      // By default escaping simply closes; subclasses may override this.
      Close();
    }

    #endregion
    #endregion
  }
}

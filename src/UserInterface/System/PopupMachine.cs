using System;
using System.Collections.Generic;

namespace UserInterface.System
{
  public static class PopupMachine
  {
    //~~~~~~~~~~~~~~~~~~~~~~~~
    #region Variables

    #region Caches

    private static readonly Queue<Popup> _popupBuffer = new Queue<Popup>();
    private static readonly Queue<Popup> _concurrentBuffer = new Queue<Popup>();
    private static readonly List<Popup> _activePopups = new List<Popup>();

    #endregion

    #endregion

    //~~~~~~~~~~~~~~~~~~~~~~~~
    #region Properties

    private static Queue<Popup> PopupBuffer
    {
      get { return _popupBuffer; }
    }

    private static Queue<Popup> ConcurrentBuffer
    {
      get { return _concurrentBuffer; }
    }

    private static List<Popup> ActivePopups
    {
      get { return _activePopups; }
    }

    #endregion

    //~~~~~~~~~~~~~~~~~~~~~~~~
    #region Methods

    public static bool Escape()
    {
      CleanActivePopups();

      if (!IsPopupActive)
      {
        return false;
      }

      for (int ind = ActivePopups.Count - 1; ind >= 0; ind--)
      {
        if (ActivePopups[ind] == null)
        {
          continue;
        }

        ActivePopups[ind].Escape();

        return true;
      }

      return false;
    }

    /// <summary>
    /// Removes null entries from our active popup list.
    /// </summary>
    private static void CleanActivePopups()
    {
      ActivePopups.RemoveAll(ind => { return ind == null; });
    }

    #region Buffer Management

    /// <summary>
    /// Goes through both the regular and concurrent buffers and spawns popups that are needed.
    /// </summary>
    public static void ProcessBuffer()
    {
      // Remove null entries.
      CleanActivePopups();

      // First go through all of the concurrent popups and spawn them.
      while (ConcurrentBuffer.Count > 0)
      {
        Popup newConcurrentPopup = ConcurrentBuffer.Dequeue();

        if (newConcurrentPopup == null)
        {
          continue;
        }

        ActivatePopup(newConcurrentPopup);
      }

      if (ActivePopups.Count > 0)
      {
        return;
      }

      while (PopupBuffer.Count > 0)
      {
        Popup newPopup = PopupBuffer.Dequeue();

        if (newPopup == null)
        {
          continue;
        }

        ActivatePopup(newPopup);
        break;
      }
    }

    /// <summary>
    /// Disable the given popup.
    /// </summary>
    /// <param name="popup">Popup to deactivate.</param>
    private static void DeactivatePopup(Popup popup)
    {
      ActivePopups.Remove(popup);

      ProcessBuffer();
    }

    /// <summary>
    /// Puts our popup on end and notifies 
    /// </summary>
    /// <param name="popup"></param>
    private static void ActivatePopup(Popup popup)
    {
      popup.SetCloseNotify(DeactivatePopup);
      ActivePopups.Add(popup);
      popup.Begin();
    }

    #endregion

    /// <summary>
    /// Adds a new popup to our buffer queue.
    /// </summary>
    /// <param name="newPopup"></param>
    /// <param name="concurrent"></param>
    public static void Spawn(Popup newPopup, bool concurrent = false)
    {
      if (concurrent)
      {
        ConcurrentBuffer.Enqueue(newPopup);
      }
      else
      {
        PopupBuffer.Enqueue(newPopup);
      }

      ProcessBuffer();
    }

    /// <summary>
    /// Flag for if we currently have popups active.
    /// </summary>
    public static bool IsPopupActive
    {
      get { return ActivePopups.Count > 0; }
    }

    /// <summary>
    /// Checks to see if a certain type of popup is active.
    /// </summary>
    /// <param name="checkType"></param>
    /// <returns></returns>
    public static bool IsSpecificActive(Type checkType)
    {
      for (int ind = 0; ind < ActivePopups.Count; ind++)
      {
        if (ActivePopups[ind].GetType() == checkType)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Returns a specific active component if it is found.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static T GetActiveOfType<T>() where T : Popup
    {
      for (int ind = 0; ind < ActivePopups.Count; ind++)
      {
        if (ActivePopups[ind].GetType() == typeof(T))
        {
          return ActivePopups[ind] as T;
        }
      }

      return null;
    }

    /// <summary>
    /// Destroys all of our popups currently on us.
    /// </summary>
    public static void ClearAll()
    {
      for (int ind = _activePopups.Count - 1; ind >= 0; ind--)
      {
        if (_activePopups[ind] == null)
        {
          continue;
        }

        _activePopups[ind].Destroy();
      }
    }

    #endregion
  }
}

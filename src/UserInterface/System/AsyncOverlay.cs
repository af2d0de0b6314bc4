using UnityEngine;
using UnityEngine.UI;

namespace UserInterface.System
{
  /// <summary>
  /// A "working..." overlay with a spinner, put over everything while the game waits for work
  /// that must end before the player goes on. Popups asked for meanwhile wait until it is closed,
  /// and the back key does not close it.
  /// </summary>
  public class AsyncOverlay : Popup
  {
    private readonly string _message;

    //~~~~~~~~~~~~~~~~~~~~~~~~
    #region Properties

    protected override string UiToLoad
    {
      get { return "AsyncOverlay"; }
    }

    protected override UiDepth Depth
    {
      get { return UiDepth.Foreground; }
    }

    #endregion

    //~~~~~~~~~~~~~~~~~~~~~~~~
    #region Methods

    private AsyncOverlay(string message)
    {
      _message = message;
    }

    /// <summary>
    /// Puts up an overlay at once, over any popup already open.
    /// </summary>
    /// <param name="message">Text shown under the spinner; may be empty.</param>
    public static AsyncOverlay Open(string message)
    {
      AsyncOverlay overlay = new AsyncOverlay(message);
      PopupMachine.Spawn(overlay, true);
      return overlay;
    }

    public override void Begin()
    {
      base.Begin();

      Text label = SpawnedUi.GetComponentInChildren<Text>();
      if (label != null)
      {
        label.text = _message;
      }
    }

    /// <summary>
    /// Takes the overlay down when the work is done.
    /// </summary>
    public void Close()
    {
      End();
    }

    public override void Escape()
    {
    }

    #endregion
  }
}

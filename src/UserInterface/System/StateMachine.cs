using System;
using System.Collections.Generic;
using UnityEngine;

namespace UserInterface.System
{
  public static class StateMachine
  {
    //~~~~~~~~~~~~~~~~~~~~~~~~
    #region Statics

    public delegate void StateHandler(IState state);

    public static event StateHandler OnStateEnding;
    public static event StateHandler OnStateChanged;

    #endregion

    //~~~~~~~~~~~~~~~~~~~~~~~~
    #region Variables

    private static IState _state;
    private static readonly Queue<ChangeData> _stateBuffer = new Queue<ChangeData>();

    #endregion

    //~~~~~~~~~~~~~~~~~~~~~~~~
    #region Properties

    private static Queue<ChangeData> StateBuffer
    {
      get { return _stateBuffer; }
    }

    private static ChangeData CurrentChange { get; set; }

    public static IState State
    {
      get { return _state; }
      set { NewState(value); }
    }

    #endregion

    //~~~~~~~~~~~~~~~~~~~~~~~~
    #region Methods

    //~~~~~~~~~~~~~~~~~~~~
    #region State Changing

    /// <summary>
    /// Adds our new change data to the change buffer.
    /// </summary>
    /// <param name="newChangeData"></param>
    private static void AddStateChange(ChangeData newChangeData)
    {
      StateBuffer.Enqueue(newChangeData);

      CheckQueue();
    }

    /// <summary>
    /// Adds our new state to the change buffer.
    /// </summary>
    /// <param name="state"></param>
    /// <param name="callback"></param>
    private static void AddStateChange(IState state, Action callback, ChangeType type)
    {
      AddStateChange(new ChangeData(state, callback, type));
    }

    /// <summary>
    /// Ends our current, valid state.
    /// </summary>
    private static void EndCurrentState()
    {
      if (_state == null)
      {
        return;
      }

      if (OnStateEnding != null)
      {
        OnStateEnding(_state);
      }

      _state.EndState();
    }

    public static void Escape()
    {
      if (FadeManager.IsFadeActive)
      {
        return;
      }

      State.Escape();
    }

    #endregion

    //~~~~~~~~~~~~~~~~~~~~
    #region Changing Methods

    public static void NewState(IState newState, Action callback = null)
    {
      AddStateChange(newState, callback, ChangeType.Instant);
    }

    public static void LoadNewState(IState newState)
    {
      AddStateChange(newState, null, ChangeType.Load);
    }

    public static void FadeNewState(IState newState)
    {
      AddStateChange(newState, null, ChangeType.Fade);
    }

    #endregion

    //~~~~~~~~~~~~~~~~~~~~
    #region State Switching

    /// <summary>
    /// Checks for states in the buffer if no state is currently switching.
    /// </summary>
    private static void CheckQueue()
    {
      // Check to see if we can run a new state change...
      if (CurrentChange != null || StateBuffer.Count <= 0)
      {
        return;
      }

      // Pull our new state out of the queue.
      CurrentChange = StateBuffer.Dequeue();

      // Switch our new state.
      ProcessChange();
    }

    /// <summary>
    /// Processes our current change.
    /// </summary>
    private static void ProcessChange()
    {
      if (CurrentChange == null)
      {
        Debug.LogError("Attempted to process state change when no current change is available!");
        return;
      }

      // Process State Change
      switch (CurrentChange.type)
      {
        case ChangeType.Load:
          ProcessFadeChange(false);
          break;

        case ChangeType.Fade:
          ProcessFadeChange();
          break;

        case ChangeType.Instant:
          ProcessInstantChange();
          break;

        default:
          Debug.LogError("State change does not have a valid type!");
          break;
      }
    }

    /// <summary>
    /// Changes our scene instantly.
    /// </summary>
    private static void ProcessInstantChange()
    {
      EndCurrentState();

      _state = CurrentChange.state;

      if (_state.SceneToLoad != null)
      {
        SceneLoader.ChangeScene(_state.SceneToLoad, StateChangePostSwitch);
      }
      else
      {
        StateChangePostSwitch();
      }
    }

    /// <summary>
    /// Changes our scene while playing a fade animation.
    /// </summary>
    private static void ProcessFadeChange(bool onlyFade = true)
    {
      if (!FadeManager.IsFaded)
      {
        if (onlyFade)
        {
          FadeManager.UseFadePrefab();
        }
        else
        {
          FadeManager.UseLoadPrefab();
        }

        // Make the screen go black.
        Action fadeCallback = ProcessInstantChange;
        FadeManager.StartFade(true, UiDepth.Foreground, fadeCallback);
      }
      else
      {
        ProcessInstantChange();
      }
    }

    /// <summary>
    /// Will always run when switched, even when we are in the middle of another switch.
    /// </summary>
    private static void StateChangePostSwitch()
    {
      if (Log.Validate(Log.Type.Game, Log.Verbosity.Info))
      {
        Debug.Log("Memory pre-unload: " + string.Format("{0:N0}", GC.GetTotalMemory(false)));
      }
      Resources.UnloadUnusedAssets();
      GC.Collect();
      if (Log.Validate(Log.Type.Game, Log.Verbosity.Info))
      {
        Debug.Log("Memory post-unload: " + string.Format("{0:N0}", GC.GetTotalMemory(true)));
      }

      _state.BeginState();

      if (OnStateChanged != null)
      {
        OnStateChanged(_state);
      }

      if (CurrentChange.callback != null)
      {
        CurrentChange.callback();
      }

      CurrentChange = null;

      // If we were running a fade, end it.
      if (FadeManager.IsFaded && StateBuffer.Count <= 0)
      {
        // Make the screen go back to normal.
        Action fadeCallback = CheckQueue;
        FadeManager.StartFade(false, UiDepth.Foreground, fadeCallback);
      }
      else
      {
        CheckQueue();
      }
    }

    #endregion
    #endregion

    //~~~~~~~~~~~~~~~~~~~~~~~~
    #region Classes

    /// <summary>
    /// Contains all the data that needs to be passed
    /// through our state change process.
    /// </summary>
    private class ChangeData
    {
      public readonly IState state;
      public readonly Action callback;
      public readonly ChangeType type;

      public ChangeData(IState newState, Action newCallback, ChangeType newType)
      {
        state = newState;
        callback = newCallback;
        type = newType;
      }
    }

    /// <summary>
    /// Denotes what kind of change we are going to attempt.
    /// </summary>
    private enum ChangeType
    {
      Instant,
      Fade,
      Load
    }

    #endregion
  }
}

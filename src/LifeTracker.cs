/*
 * Keeps the player's lives, held in the local user's GameState. A life is taken when a puzzle
 * starts and given back when it is won; one more comes back every refill period until the lives are
 * full, counted from the time the refill started, so the time away is caught up on the next run.
 * While bought unlimited lives last, none is taken. Listeners hear of every change of the lives
 * or of the seconds left. The tracker counts the lives itself and writes its count into the save
 * data; what others write there (a load, the server's copy, a repair) it takes in at its next frame.
 */
using System;
using ParseModule;
using UnityEngine;

public class LifeTracker : MonoBehaviour
{
    #region Statics

    /// <summary>
    /// Minutes for one life to come back.
    /// </summary>
    private const int _REFILL_MINUTES = 30;

    public delegate void LifeUpdated(int newLives, TimeSpan newTime);

    /// <summary>
    /// Raised when the lives or the time to the next change of them change.
    /// </summary>
    public static event LifeUpdated LifeUpdatedEvent;

    public static LifeTracker Instance { get; private set; }

    /// <summary>
    /// The most lives the player can hold.
    /// </summary>
    public static int MaxLives
    {
        get { return State.MaxLives; }
    }

    private static TimeSpan RefillTime
    {
        get { return TimeSpan.FromMinutes(_REFILL_MINUTES); }
    }

    private static ParseModule.LocalData.GameState State
    {
        get { return UserController.LocalUser.GameState; }
    }

    #endregion

    #region Variables

    /// <summary>
    /// The lives and the whole seconds left that listeners last heard of.
    /// </summary>
    private int _shownLives = -1;
    private int _shownSeconds = -1;

    /// <summary>
    /// The lives as the tracker counts them: the save data's at its last frame, then moved by its own
    /// changes. A caller that adds lives to the save data and then tells the tracker of them
    /// (GameStateController's Life goods) so gets them once. -1 before the first frame with a user.
    /// </summary>
    private int _counted = -1;

    #endregion

    #region Properties

    public int Life
    {
        get { return State.Lives; }
    }

    public bool LivesFull
    {
        get { return Life >= MaxLives; }
    }

    private int Counted
    {
        get { return _counted < 0 ? Life : _counted; }
    }

    #endregion

    #region Unity

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void Update()
    {
        if (UserController.LocalUser == null)
        {
            return;
        }

        if (RestoreLives(State))
        {
            UserController.Save();
        }
        _counted = Life;

        int seconds = (int)Math.Ceiling(GetRemaining().TotalSeconds);
        if (Life != _shownLives || seconds != _shownSeconds)
        {
            Notify();
        }
    }

    #endregion

    #region Lives

    public void AddLife(int amount)
    {
        SetLives(Counted + amount);
    }

    public void TakeLife(int amount)
    {
        if (UnlimitedLives())
        {
            return;
        }
        SetLives(Counted - amount);
    }

    public void RefillLives()
    {
        SetLives(MaxLives);
    }

    /// <summary>
    /// Are lives unlimited at the moment?
    /// </summary>
    public bool UnlimitedLives()
    {
        return DateTime.UtcNow < State.UnlimitedLivesTimeOut;
    }

    /// <summary>
    /// The time left of unlimited lives, else the time to the next life; zero when the lives are full.
    /// </summary>
    public TimeSpan GetRemaining()
    {
        DateTime now = DateTime.UtcNow;

        if (UnlimitedLives())
        {
            return State.UnlimitedLivesTimeOut - now;
        }
        if (LivesFull)
        {
            return TimeSpan.Zero;
        }

        TimeSpan remaining = State.LifeRefillStart + RefillTime - now;
        return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
    }

    /// <summary>
    /// Makes lives unlimited for the given time, added to what is left of an earlier time-out.
    /// </summary>
    public static void SetUnlimitedTimeOut(TimeSpan duration)
    {
        ParseModule.LocalData.GameState state = State;
        DateTime now = DateTime.UtcNow;

        state.UnlimitedLivesTimeOut = (state.UnlimitedLivesTimeOut > now ? state.UnlimitedLivesTimeOut : now) + duration;
        state.Changes++;

        UserController.Save();
        if (Instance != null)
        {
            Instance.Notify();
        }
    }

    /// <summary>
    /// Gives back the lives due since the given time, when the lives were last counted (the
    /// server copy's save time), and runs the refill on from there.
    /// </summary>
    public static void CalculateLifeRestore(DateTime lastModified)
    {
        ParseModule.LocalData.GameState state = State;
        if (state.Lives >= state.MaxLives)
        {
            return;
        }

        state.LifeRefillStart = lastModified;
        RestoreLives(state);
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Sets the lives within 0 and the maximum, starts the refill when they drop from full, saves
    /// and tells the listeners.
    /// </summary>
    private void SetLives(int lives)
    {
        ParseModule.LocalData.GameState state = State;

        if (Counted >= state.MaxLives)
        {
            state.LifeRefillStart = DateTime.UtcNow;
        }
        state.Lives = Mathf.Clamp(lives, 0, state.MaxLives);
        _counted = state.Lives;
        state.Changes++;

        UserController.Save();
        Notify();
    }

    /// <summary>
    /// Adds a life for each whole refill period since the refill started, up to the maximum.
    /// </summary>
    /// <returns>Whether any life came back.</returns>
    private static bool RestoreLives(ParseModule.LocalData.GameState state)
    {
        if (state.Lives >= state.MaxLives)
        {
            return false;
        }

        long periods = (DateTime.UtcNow - state.LifeRefillStart).Ticks / RefillTime.Ticks;
        if (periods <= 0)
        {
            return false;
        }

        state.Lives = (int)Math.Min(state.Lives + periods, state.MaxLives);
        state.LifeRefillStart += TimeSpan.FromTicks(RefillTime.Ticks * periods);
        state.Changes++;
        return true;
    }

    private void Notify()
    {
        TimeSpan remaining = GetRemaining();
        _shownLives = Life;
        _shownSeconds = (int)Math.Ceiling(remaining.TotalSeconds);

        if (LifeUpdatedEvent != null)
        {
            LifeUpdatedEvent(_shownLives, remaining);
        }
    }

    #endregion
}

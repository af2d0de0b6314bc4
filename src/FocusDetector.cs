/*
 * Persists across scene loads and saves user data when the app is paused. On resume after more
 * than an hour away, it reloads the user and restarts at the splash state. Pause and resume are
 * also broadcast through OnFocusChanged as false and true.
 */
using System;
using UnityEngine;
using UserInterface.System;
using ParseModule;

public class FocusDetector : MonoBehaviour
{
    public static event FocusChange OnFocusChanged;

    /// <summary>
    /// UTC time of the last pause. It is null until a pause happens and is cleared once a reload is
    /// triggered.
    /// </summary>
    private DateTime? _focusLost;
    
    public delegate void FocusChange(bool isFocused);

    void Awake()
    {
        DontDestroyOnLoad(this);
    }

	public void OnApplicationPause(bool pause)
	{
		if(Log.Validate(Log.Type.Server, Log.Verbosity.Info))
			Debug.Log("OnApplicationPause() - Paused: "+ pause);

		if (pause) 
		{
			FocusLost();
		} 
		else 
		{
			FocusGained();
		}
	}

    private void FocusLost()
    {
        if (OnFocusChanged != null)
            OnFocusChanged(false);

        _focusLost = DateTime.UtcNow;
        Save();
    }

    private void FocusGained()
    {
        if (OnFocusChanged != null)
            OnFocusChanged(true);

        Load();
    }

    private void Save()
    {
        UserController.Save(null, true, false);
    }

    private void Load()
    {
        // A reload needs a recorded pause and a signed-up, logged-in user linked to Facebook or a
        // game service. For example, resuming 90 minutes after pausing passes the 60-minute check.
        if (_focusLost.HasValue && UserController.IsUserSignedUp() && UserController.IsUserLoggedIn() && (UserController.IsLinkedWithFacebook() || UserController.IsLinkedWithGameService()))
        {
            var maxInterval = TimeSpan.FromMinutes( 60 );
            TimeSpan? timePassed = _focusLost.HasValue ? (DateTime.UtcNow - _focusLost.Value) : (TimeSpan?)null;
            if (timePassed != null && timePassed > maxInterval)
            {
                UserController.Load(true, () =>
                {
                    PopupMachine.ClearAll();
                    StateMachine.LoadNewState(new SplashState());
                });
                _focusLost = null;
            }
        }
    }
}

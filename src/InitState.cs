using UnityEngine;
using UserInterface;

/// <summary>
/// Initial game state to be loaded when the game starts.
/// </summary>
public class InitState : MonoBehaviour, UserInterface.System.IState
{
    #region Orchestration
    /// <summary>
    /// Called just after Awake, do the basics of setting up the Controller
    /// </summary>
    private void Start()
    {
        DontDestroyOnLoad(this.gameObject);
        UserInterface.System.StateMachine.State = this;
    }

    /// <summary>
    /// Called just after Start, do anything else init related that needs to happen
    /// </summary>
    public void BeginState()
    {
        FirstPlayAnalytics.Init();
        UserInterface.System.StateMachine.FadeNewState(new FirstLoadState());
    }

    /// <summary>
    /// Destroy ourselves when our state ends, the InitState is only to set everything up
    /// </summary>
    public void EndState()
    {
        Destroy(this.gameObject);
    }
    #endregion

    public string SceneToLoad { get { return null; } }

    /// <summary>
    /// Unecassary for this state.
    /// </summary>
    public void Escape()
    {
    }
}

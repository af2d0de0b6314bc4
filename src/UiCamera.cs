using UnityEngine;

/// <summary>
/// Reference holder for main camera
/// </summary>
public class UiCamera : MonoBehaviour 
{
    #region Properties

    /// <summary>
    /// Gets the camera object
    /// </summary>
    public static Camera Camera
    {
        get;
        private set;
    }

    #endregion


    #region Unity Functions

    /// <summary>
    /// Unity Awake, gets reference to camera
    /// </summary>
    private void Awake()
    {
        Camera = GetComponent<Camera>();
    }

    #endregion
}

/*
 * Sets the perspective camera's height and z to suit the screen's aspect ratio. It does this at
 * start and whenever the screen size changes, and raises OnScreenChanged for listeners.
 */
using UnityEngine;

// fit map to screen
public class FitMapToScreen : MonoBehaviour {
    private const float _MINIMUM_PORTRAIT_ASPECT_RATIO = 0.75f;
    private const float _MINIMUM_CAMERA_ASPECT = 0.63f;

    private const float _WIDTH_BORDER = 0f;
    private const float _HEIGHT_BORDER = 0f;

    Vector3 initialCameraPosition;

    private float ScreenAspect {
        get { return (float)Screen.width / (float)Screen.height; }
    }

    private float CameraAspect {
        get {
            return Screen.width * GetComponent<Camera>().rect.width /
                   Screen.height * GetComponent<Camera>().rect.height;
        }
    }

    public static System.Action OnScreenChanged;

    private void Start() {
        initialCameraPosition = transform.position;
        GetComponent<Camera>().rect = new Rect(0, 0, 1, 1);
        FitMap();
    }

    private void OnDestroy() {
        // Clearing the static event drops every listener when this camera is destroyed.
        OnScreenChanged = null;
    }

    Vector2 ScreenSize() {
           return new Vector2(Screen.width, Screen.height);
    }

    Vector2 _previousScreenSize;

    private void Update() {
        // _previousScreenSize starts at zero, so the first Update refits once more and fires the
        // event.
        if (_previousScreenSize != ScreenSize()) {
            FitMap();
            if (OnScreenChanged != null) {
                OnScreenChanged();
            }
            _previousScreenSize = ScreenSize();
        }
    }

    private void FitMap() {
        ZoomCamera(ScreenAspect);
    }

    /// <summary>
    /// zoom camera according to the supplied aspect ratio
    /// </summary>
    private void ZoomCamera(float aspectRatio) {
        // Mathf.Lerp clamps t, so aspects up to 0.75 keep the initial height and wider screens
        // lower the camera. An aspect of 1.5 gives t 0.5 and half the initial height.
        float t = _MINIMUM_PORTRAIT_ASPECT_RATIO / aspectRatio;
        float currentY = transform.position.y;
        float destY = Mathf.Lerp(0, initialCameraPosition.y, t);
        // Shifting z by the change in DetermineCamZ keeps fixed the spot where the lower edge of
        // the view meets the plane y = 0.
        float delZ = DetermineCamZ(currentY) - DetermineCamZ(destY);
        Vector3 dest = transform.position;

        dest.y = destY;
        dest.z -= delZ;

        transform.position = dest;
    }

    /// <summary>
    /// figures out the proper z so the left and right boundaries are at the edges
    /// </summary>
    private float DetermineCamZ(float y) {
        // This is the angle from straight down to the view's lower edge. Its tangent times the
        // height gives the horizontal distance to where that edge meets y = 0.
        float edgeAngle = (90 - transform.localEulerAngles.x - GetComponent<Camera>().fieldOfView / 2);

        return Mathf.Tan(-edgeAngle * Mathf.Deg2Rad) * y;
    }

}

/*
 * Shows a scroll-up or scroll-down shortcut once the main camera has panned more than 50 units
 * along z from where it started. Both shortcuts are hidden while the camera is within that range.
 * The check repeats every half second after Start records the camera's starting z. QuickScroll
 * hands recentering to WorldMapTiler.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CenterMapToPosition : MonoBehaviour {

    const float DistanceTillIndicator = 50f;

    float initialCamZ;

    int teleportArrow;
    Transform cam;

    [SerializeField] private GameObject _quickScrollUp;
    [SerializeField] private GameObject _quickScrollDown;

    public bool ShowScrollUp {
        get { return _quickScrollUp.activeSelf; }
        set { _quickScrollUp.SetActive(value); }
    }

    public bool ShowScrollDown {
        get { return _quickScrollDown.activeSelf; }
        set { _quickScrollDown.SetActive(value); }
    }

    public void QuickScroll() {
        WorldMapTiler.Instance.CenterMapOnPosition();
    }

    IEnumerator Start() {
        // The starting z is read at the end of the first frame, not on load.
        yield return new WaitForEndOfFrame();
        cam = Camera.main.transform;
        initialCamZ = cam.position.z;
        InvokeRepeating("CheckForNavArrows", 0.5f, 0.5f);
    }

    /// <summary>
    /// teleportArrow remembers the shown state (0 none, 1 down, -1 up) so buttons are toggled only
    /// on change. A camera 60 units ahead shows scroll down; exactly ±50 matches no branch and
    /// leaves the buttons as they were.
    /// </summary>
    void CheckForNavArrows() {
        float dist = cam.position.z - initialCamZ;
        if (Mathf.Abs(dist) < DistanceTillIndicator) {
            if (teleportArrow != 0) {
                teleportArrow = 0;
                ShowScrollUp = false;
                ShowScrollDown = false;
            }
        }
        else if (dist > DistanceTillIndicator) {
            if (teleportArrow != 1) {
                teleportArrow = 1;
                ShowScrollDown = true;
                ShowScrollUp = false;
            }
        }
        else if (dist  < -DistanceTillIndicator) {
            if (teleportArrow != -1) {
                teleportArrow = -1;
                ShowScrollUp = true;
                ShowScrollDown = false;
            }
        }
    }

    IEnumerator Fade(Image button, float from, float to) {
        float startTime = Time.time;
        float p = 0;
        while (p < 1) {
            // Mathf.Lerp clamps p, so the final frame sets the alpha exactly to the target.
            p = (Time.time - startTime) / 0.5f;
            float alpha = Mathf.Lerp(from, to, p);
            Color color = button.color;
            color.a = alpha;
            button.color = color;
            yield return null;
        }
    }

}

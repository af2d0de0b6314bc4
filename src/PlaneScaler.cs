/*
 * Scales a background plane to the camera's full orthographic height at a fixed 16:9 width, and
 * rescales it one frame after each resolution change. Centering moves the plane sideways, clamped
 * so the plane still covers the screen width. With orthographicSize 5 the plane is 10 by about
 * 17.78. On a 4:3 screen the visible width is about 13.33, so the offset is limited to about
 * ±2.22.
 */
using UnityEngine;
using UserInterface.System;
using System.Collections;

public class PlaneScaler : MonoBehaviour {

	private const float aspectRatio = 16f/9f;
	public Texture2D backgroundImage;
	public float centering = 0.5f;

    private IEnumerator Start() {
        yield return null; // This is to wait for the resolution manager to update the resolution.
		SetPlane();
        ResolutionDetector.ResolutionChanged += OnResolutionChanged;
    }

    void OnDestroy() {
        ResolutionDetector.ResolutionChanged -= OnResolutionChanged;
    }

	private void OnResolutionChanged(IntVector2 newRes, bool isPortrait) {
		StartCoroutine(SetPlaneDelay());
	}

	private IEnumerator SetPlaneDelay() {
		yield return null;
		SetPlane();
	}

	private void SetPlane() {
		float plane_h = Camera.main.orthographicSize * 2;
		float plane_w = plane_h * aspectRatio;

		transform.localScale = new Vector3(plane_w, plane_h, 0.1f);
		GetComponent<Renderer>().material.mainTexture = backgroundImage;

		float screen_w = plane_h * ScreenRatio();
		// A centering of 0.5 gives 0, and a centering of 0 gives about 8.89 before the clamp
		// brings it back to 2.22.
		float possible_center = -plane_w * centering + plane_w / 2;
		float available_width = (plane_w - screen_w) / 2;
		possible_center = Mathf.Clamp(possible_center, -available_width, available_width);

        transform.localPosition = new Vector3(possible_center, 0, 0);

        // Sizing the plane clears the puzzle's isSizingBackground flag.
        Puzzle.Instance.isSizingBackground = false;
	}

	private float ScreenRatio() {
		return (float)Screen.width / (float)Screen.height;
	}
}

/*
 * Spreads a group's markers into a line on a short tap, then gathers them back. A press released
 * within 0.3 seconds, while no expansion is running, moves the markers out over 0.4 seconds, holds
 * them for 2 seconds and returns them. Home positions are captured on the first tap and reused
 * afterwards, so markers should be added before then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MarkerGroup : MonoBehaviour {
    List<Transform> markers = new List<Transform>();
    const float TapDuration = 0.3f;
    float _onTouchDown;
    bool expanding;
    const float ExpandTime = 0.4f;
    const float ChillTime = 2.0f;
    const float ExpandedZDist = 0.6f;
    public static AnimationCurve _expandMotion;

    public static AnimationCurve ExpandMotion {
        get {
            // Keys run from (0,0) to (9,81), but only (0,0) and (1,1) bound the 0–1 range that
            // ExpandIcons samples.
            if (_expandMotion == null) {
                const int samples = 10; 
                Keyframe[] frames = new Keyframe[samples];
                for (int i = 0; i < samples; i++) {
                    frames[i] = new Keyframe(i, i*i);
                }
                _expandMotion = new AnimationCurve(frames);
            }
            return _expandMotion;
        }
    }

    List<Vector3> _cachedPos;

    void Start() {
        // The collider is what lets OnMouseDown and OnMouseUp fire.
        GetComponent<Collider>().enabled = true;
    }

    public void AddMarkers(Transform marker) {
        markers.Add(marker);
    }

    void OnMouseDown() {
        _onTouchDown = Time.time;
    }

    void OnMouseUp() {
        if (Time.time - _onTouchDown < TapDuration && !expanding) {
            if (_cachedPos == null)
                CacheMarkerPositions();
            Debug.Log("Expanding icons");
            StartCoroutine(ExpandIcons());
        }
    }

    void CacheMarkerPositions() {
        _cachedPos = new List<Vector3>();
        for (int i = 0; i < markers.Count; i++) {
            _cachedPos.Add(markers[i].position);
        }
    }

    IEnumerator ExpandIcons() {
        expanding = true;
        float startTime = Time.time;
        float t = 0;
        

        Vector3[] destinations = new Vector3[markers.Count];
        for (int i = 0; i < destinations.Length; i++) {
            Vector3 dest = transform.position;
            // Marker i is placed (i + 1) × 0.6 along z from the group, so the third marker ends up
            // 1.8 ahead.
            dest.z += (i + 1) * ExpandedZDist;
            destinations[i] = dest;
        }

        while (t < 1) {
            t = (Time.time - startTime) / ExpandTime;
            float p = ExpandMotion.Evaluate(t);
            for (int i = 0; i < markers.Count; i++) {
                markers[i].position = Vector3.Lerp(_cachedPos[i], destinations[i], p);
            }   
            yield return null;
        }

        yield return new WaitForSeconds(ChillTime);
        startTime = Time.time;

        // Runs t from 1 back to 0 along the same curve, so the collapse mirrors the expansion.
        while (t > 0) {
            t = 1 - (Time.time - startTime) / ExpandTime;
            float p = ExpandMotion.Evaluate(t);
            for (int i = 0; i < markers.Count; i++) {
                markers[i].position = Vector3.Lerp(_cachedPos[i], destinations[i], p);
            }
            yield return null;
        }

        expanding = false;
    }
}

/*
 * Jitters a camera transform's local position around a stored rest point while a shake is on, with
 * the jitter strength ramped up and later down by coroutines. StartShake records the rest point,
 * starts a ramp from zero toward the requested amount and switches shaking on. Each frame, Update
 * then places the camera at the rest point plus a random offset inside a sphere of radius
 * shakeAmount. EndShake ramps the strength from its current value to zero, then puts the camera
 * back at the rest point and switches shaking off. OverridePosition replaces the rest point, and
 * OnEnable resets it from the transform.
 */
using UnityEngine;
using System.Collections;

public class CameraShake : MonoBehaviour
{
    public Transform camTransform;

    public AnimationCurve rampCurve;

    public AnimationCurve decreaseCurve;

    /// <summary>
    /// Gates the per-frame jitter in Update; only StartShake sets it and only the end of
    /// EndShakeCycle clears it.
    /// </summary>
    private bool shake = false;
    public Vector3 originalPos;
    public float shakeAmount = 0.015f;
    
    public void StartShake(float time, float amount)
    {
        originalPos = camTransform.localPosition;
        StartCoroutine(StartShakeCycle(time, amount));
        shake = true;
    }

    public void EndShake(float time)
    {
        StartCoroutine(EndShakeCycle(time));
    }

    void Awake()
    {
        if (camTransform == null)
        {
            camTransform = GetComponent(typeof(Transform)) as Transform;
        }
    }

    public void OverridePosition(Vector3 pos)
    {
        originalPos = pos;
    }

    void OnEnable()
    {
        originalPos = camTransform.localPosition;
    }

    void Update()
    {
        if (shake)
            camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;
    }

    public IEnumerator StartShakeCycle(float time, float amount)
    {
        // The index reaches 1 after about time seconds; for example, time 2 gives a rate of 0.5
        // per second.
        float degradeRate = 1 / time;
        float index = 0;

        index = 0;
        float startShake = amount;
        while (index < 1)
        {
            index += degradeRate * Time.deltaTime;

            if (rampCurve != null)
                shakeAmount = Mathf.Lerp(0, startShake, rampCurve.Evaluate(index));
            else
                shakeAmount = Mathf.Lerp(0, startShake, index);

            yield return null;
        }
    }

    public IEnumerator EndShakeCycle(float time)
    {
        float degradeRate = 1 / time;
        float index = 0;

        index = 0;
        // Starting from the current strength lets an end called mid-ramp fade down from whatever
        // level the ramp reached.
        float start = shakeAmount;
        while (index < 1)
        {
            index += degradeRate * Time.deltaTime;

            if (decreaseCurve != null)
                shakeAmount = Mathf.Lerp(start, 0, decreaseCurve.Evaluate(index));
            else
                shakeAmount = Mathf.Lerp(start, 0, index);

            yield return null;
        }

        // Without this reset the camera would stay at its last random offset once shaking stops.
        camTransform.localPosition = originalPos;
        shake = false;
    }
}

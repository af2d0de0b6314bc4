/*
 * Wobbles a cloud around its starting local position, easing toward random points within 0.2 units
 * on x and y.
 */
using System;
using UnityEngine;

public class CloudJiggle : MonoBehaviour {

    Vector3 initialPos;
    Vector3 targetPos;
    Vector3 lastPos;

    float startTime;
    float moveTime;
    public AnimationCurve curve;

    float speed = 20.0f;
    float radius = 0.2f;

	// Use this for initialization
	void Start () {
        initialPos = transform.localPosition;
        targetPos = initialPos;
        lastPos = initialPos;
    }
	
	// Update is called once per frame
	void Update () {
        // A new target is drawn once the cloud is within 0.05 of the current one.
        if (Vector3.Distance(transform.localPosition, targetPos) < 0.05f) {
            var random = (Vector3)UnityEngine.Random.insideUnitCircle * radius;
            targetPos = random + initialPos;
            // Travel time is 20 seconds per unit of distance, so a 0.1 hop takes 2 seconds before
            // curve easing.
            moveTime = speed * Vector3.Distance(targetPos, transform.localPosition);
            startTime = Time.time;

            lastPos = transform.localPosition;
        }
        else {
            float t = (Time.time - startTime) / moveTime;
            t = curve.Evaluate(t);
            transform.localPosition = Vector3.Slerp(lastPos, targetPos, t);
        }
	}
}

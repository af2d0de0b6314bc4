/*
 * Moves a spawned animal, or otherObject, along a Bezier spline in runs separated by random
 * pauses, crossfading its Run and Idle clips. timeOut acts as the state: above 0 it counts down a
 * pause, exactly 0 starts a run, and -1 marks a run in progress. In timed mode each breakDown
 * entry is a run length in seconds and the animal circles the spline. In precise mode the entries
 * are ascending spline positions, and each run covers one section between them.
 */
using UnityEngine;

//Use For Animal character animating along the splines
public class AnimateAlongSpline : MonoBehaviour {
    public AnimalBuilder builder;
    public BezierSpline movement; 
    public float speed = 1;
    public bool pingPong;
    public Transform mover;

    public float[] breakDown;
    public float stopTimeMin = 2;
    public float stopTimeMax = 4;

    public GameObject otherObject;

    SkinnedMeshRenderer  mesh;
    Animation anim;
    Vector3 lastPosition;

    float progression;
    float variableTime;
    float constantTime;
    public float timeOut;

    int index;
    public Cubemap _cubeMap;
    public bool useTimedStops;

    public AnimationCurve AdditiveMotion;

	// Use this for initialization
	void Start () {
        lastPosition = mover.position;
        // Without a curve, or with the empty one the inspector leaves, the speed multiplier is a flat 1.
        if (AdditiveMotion == null || AdditiveMotion.length == 0) {
            AdditiveMotion = new AnimationCurve(
                                new Keyframe(0, 1f),
                                new Keyframe(1, 1f));
        }
        GameObject g;
        if (builder != null) {
            g = builder.SpawnAnimal();
        }
        else
            g = otherObject;
		mesh = g.GetComponentInChildren<SkinnedMeshRenderer>();
	     
        if (_cubeMap != null) {
            mesh.material.SetTexture("_ToonShade", _cubeMap);
            mesh.material.color = new Color(0.62f, 0.62f, 0.62f, 1.0f);
        }

        anim = g.GetComponent<Animation>();
	}

    bool OnScreen() {
        if (mesh == null) return true;
        return mesh.isVisible;
    }
	// Update is called once per frame
	void Update () {
        // Nothing moves or counts down while the animal is off screen. If no mesh was found, the
        // animal counts as visible.
        if (!OnScreen()) return;

        if (timeOut > 0) {
            timeOut = Mathf.Max(timeOut - Time.deltaTime, 0);
            return;
        }

        if (useTimedStops)
            UpdateTimed();
        else {
            UpdatePrecise();
        }


	}

    void UpdateTimed() {
        if (timeOut == 0) {
            timeOut = -1;
            anim.CrossFade("Run");
            constantTime = 0;
        }

        if (constantTime < breakDown[index]) {
            float deltaC = Time.deltaTime * speed * AdditiveMotion.Evaluate(constantTime);
            constantTime += Time.deltaTime;
            // Dividing by the spline's speed keeps the world-space pace steady, and the modulo
            // wraps past the end. variableTime is never reset here, so each run resumes where the
            // last one stopped.
            variableTime += deltaC / movement.GetVelocity(variableTime + deltaC).magnitude;
            variableTime %= 1;

            mover.position = GetPosAtTime(variableTime);
            RotateTowardDirection();
           
        }
        else {
            timeOut = UnityEngine.Random.Range(stopTimeMin, stopTimeMax);
            index = (index + 1) % breakDown.Length;
            anim.CrossFade("Idle");
        }
    }

    void UpdatePrecise() {
        if (timeOut == 0) {
            timeOut = -1;
            anim.CrossFade("Run");
            variableTime = 0;
            constantTime = 0;
        }

        if (progression < 1.0f) {
            constantTime += Time.deltaTime;
            // progression reaches 1 once the accumulated time equals the section length divided by
            // speed. For example, a section of 0.4 at speed 0.1 takes 4 seconds of curve-scaled
            // time.
            progression = variableTime * speed / BreakDownAmount();
            variableTime += Time.deltaTime * AdditiveMotion.Evaluate(constantTime);
            mover.position = GetPosAtTime(GetSplineProgression(progression));
            RotateTowardDirection();
        }
        else {
            timeOut = UnityEngine.Random.Range(stopTimeMin, stopTimeMax);

            progression = 0;
            index = (index + 1) % breakDown.Length;

            anim.CrossFade("Idle");
        }
    }

    Vector3 GetPosAtTime(float time) {
        return movement.GetPoint(time);
    }

    /// <summary>
    /// Maps 0–1 progress into the current section. With breakDown {0.3, 0.7, 1} and index 1, a
    /// progress of 0.5 gives 0.5 × 0.4 + 0.3 = 0.5.
    /// </summary>
    float GetSplineProgression(float t) {
        t = Mathf.Min(t, 1);

        if (index == 0)
            return t * BreakDownAmount();
        else
            return t * BreakDownAmount() + breakDown[index - 1];
    } 

    /// <summary>
    /// The first entry is the first section's length; every later section is the gap from the
    /// previous entry.
    /// </summary>
    float BreakDownAmount() {
        if (index == 0) return breakDown[index];
        return breakDown[index] - breakDown[index - 1];
    }

    void RotateTowardDirection() {
        Vector3 direction = mover.position - lastPosition;
        if (direction.magnitude == 0) return;

        var from = mover.rotation;
        var to = Quaternion.Slerp(from, Quaternion.LookRotation(direction),
             Time.deltaTime * 10);
        mover.rotation = to;
        lastPosition = mover.position;
    }
}

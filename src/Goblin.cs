/*
 * Runs the map goblin. While visible, it idles for a random time, then plays a weighted random
 * point or dance action with a laugh. It goes back to idle once the animator heads to the Idle
 * state. Fall() interrupts this with a fall trigger and a short forward hop, then runs along the
 * spline that GoblinPath stored. The idle loop starts only after initialised is set, and the run
 * needs GoblinPath.path to be assigned.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class Goblin : MonoBehaviour {

    const float JeerRate = 8.0f;
    const float JeerRateVariance = 1.5f;

    public Animator animator;
    public SkinnedMeshRenderer smr;
    float idleTime;
    /// <summary>
    /// Holds the animator integer parameter and value that start one action, plus its selection
    /// weight. After NormaliseAnimFrequencies, the weights of all actions sum to 1.
    /// </summary>
    struct Anim {
        public string parameter;
        public int value;
        public float frequecy;

        public Anim(string parameter, int value, float freq = 1) {
            this.frequecy = freq;
            this.parameter = parameter;
            this.value = value;
        }

        public void UpdateFrequency(float freq) {
            frequecy = freq;
        }
    }

    List<Anim> actions = new List<Anim>() {
        new Anim("point", 1),
        new Anim("dance", 1),
        new Anim("point", 2),
        new Anim("dance", 2)
    };
    Anim playingAction;

    #region Fall
    public AnimationCurve fallForwardMotion;
    public AnimationCurve fallVertdMotion;
    #endregion

    bool isIdling = true;

    Vector3 _lastPos;

    public static Goblin Instance;
    public bool initialised;

    void Start() {
        NormaliseAnimFrequencies();
        SetTimer();
    }

    /// <summary>
    /// Divides each weight by the total so ChooseRandomAction can treat the weights as bands of
    /// 0–1. With four default weights of 1, each becomes 0.25. Anim is a struct, so each element is
    /// copied out, changed and written back.
    /// </summary>
    void NormaliseAnimFrequencies() {
        float total = 0;
        for (int i = 0; i < actions.Count; i++) {
            total += actions[i].frequecy;
        }
        for (int i = 0; i < actions.Count; i++) {
            Anim a = actions[i];
            a.frequecy /= total;
            actions[i] = a;
        }
    }

    void Update() {
        if (!initialised) return;

        // Returning while off screen also pauses the idle countdown.
        if (!smr.isVisible) return;

        if (idleTime > 0) { // going to idle
            idleTime -= Time.deltaTime;
        }
        else {
            if (isIdling) { // coming out of idle
                playingAction = ChooseRandomAction();
                animator.SetInteger(playingAction.parameter, playingAction.value);
                if (smr.isVisible)
                    AudioPool.Instance.PlayGoblinLaughSound();
                isIdling = false;
            }
            else { // exiting animation
                // The action's parameter stays set until the animator's transition target is Idle.
                // Only then is it cleared to 0 and a new idle time of 6.5–9.5 seconds drawn.
                if (animator.GetNextAnimatorStateInfo(0).IsName("Idle")) {
                    animator.SetInteger(playingAction.parameter, 0);
                   
                    isIdling = true;
                    SetTimer();
                }
            }
        }
    }


    #region SnapToMap

    public void Fall() {
        animator.SetTrigger("fall");
        AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.goblinMapExplosion);
        AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.logExplode);
        AudioPool.Instance.PlayGoblinPainSound();
        animator.SetBool("idle", false);
        StartCoroutine(LerpForward());
        StartCoroutine(WaitThenAction(() => {
            StartCoroutine(RunToNextMap());
        }, 3.5f));
    }

    IEnumerator LerpForward() {
        yield return new WaitForSeconds(0.15f);
        // The starting height scales the vertical curve. A curve value of 1 keeps that height and
        // 0 puts the goblin at y = 0, so from y = 3 a value of 0.5 gives 1.5.
        float vertDist = transform.position.y;
        float startTime = Time.time;
        Vector3 initialPos = transform.position;
        Vector3 targetPos = transform.position + transform.forward * 2.0f;

        float t = 0;
        while (t < 1) {
            float JourneyLength = 0.8f;
            t = (Time.time - startTime) / JourneyLength;
            float fwdT = fallForwardMotion.Evaluate(t);
            Vector3 pos = Vector3.Lerp(initialPos, targetPos, fwdT);
            pos.y = fallVertdMotion.Evaluate(t);
            pos.y *= vertDist;
            transform.position = pos;

            yield return null;
        }
    }

    IEnumerator RunToNextMap() {
        Quaternion startRot = transform.rotation;
        BezierSpline mapSpline = GoblinPath.path;
        float t = 0;
        int goblinSoundTrack = 0;
        while (t < 1) {
            // Dividing by the spline's speed near t makes the goblin cover roughly 0.15 world
            // units per second, however the control points are spaced.
            t += Time.deltaTime / mapSpline.GetVelocity(t + Time.deltaTime).magnitude * 0.15f;
            // Lerping from the current position by t eases the goblin onto the curve and lands it
            // exactly on the spline point as t reaches 1.
            transform.position = Vector3.Lerp(transform.position, mapSpline.GetPoint(t), t);
            RotateTowardDirection();
            if (GoblinRunningPainSounds(t, goblinSoundTrack))
                goblinSoundTrack++;
            yield return null;
        }
        transform.rotation = startRot;
        animator.SetBool("idle", true);
    }

    /// <summary>
    /// Plays one pain sound as t passes 0.2, 0.5 and 0.75. The caller advances track on true, so
    /// each threshold fires once.
    /// </summary>
    bool GoblinRunningPainSounds(float t, int track) {
        if ((t > .20f && track == 0) || (t > 0.5f && track == 1) || (t > 0.75f && track == 2)) {
            AudioPool.Instance.PlayGoblinPainSound();
            return true;
        }

        return false;
    }

    IEnumerator WaitThenAction(Action action, float time) {
        yield return new WaitForSeconds(time);
        action();
    }

    #endregion

    #region ChooseRandom
    void SetTimer() {
        idleTime = UnityEngine.Random.Range(JeerRate - JeerRateVariance, JeerRate + JeerRateVariance);
    }

    /// <summary>
    /// Walks the cumulative bands. With four weights of 0.25, a draw of 0.6 skips 0–0.25 and
    /// 0.25–0.5 and picks point with value 2. A draw that falls in no band, such as exactly 1,
    /// returns the first action.
    /// </summary>
    Anim ChooseRandomAction() {
        float rand = UnityEngine.Random.Range(0.0f, 1.0f);

        float current = 0;
        for (int i = 0; i < actions.Count; i++) {
            if (rand >= current && rand < actions[i].frequecy + current) {
                return actions[i];
            }
            current += actions[i].frequecy;
        }

        if (actions.Count > 0)
            return actions[0];

        Debug.LogError("No Defined Animations on goblin");
        return default(Anim);
    }

    #endregion

    private void RotateTowardDirection() {
        // Direction is measured from the last recorded position. Frames without movement keep that
        // position, so facing only turns while the goblin moves.
        Vector3 direction = transform.position - _lastPos;
        if (direction.magnitude == 0) return;

        var from = transform.rotation;
        var to = Quaternion.Slerp(from, Quaternion.LookRotation(direction),
             Time.deltaTime * 7);
        transform.rotation = to;
        _lastPos = transform.position;
    }
}

/*
 * Runs the goblin countdown that punishes slow play. Init splits the total time into equal
 * intervals, for example 60 seconds over 4 points gives 15 seconds each, and starts InitGoblin.
 * InitGoblin creates the goblin, spear and particle objects. StartGoblinTimer must wait until that
 * coroutine has assigned _goblinAnimation and the particle fields. Each countdown drains the game
 * state's goblin bar from 1 to 0 and plays an attack near the end. When the bar runs out it issues
 * a roadblock penalty and starts the next countdown, so the countdowns repeat until gameFinished
 * is set or the coroutine is stopped.
 */
using UnityEngine;
using System.Collections;
using UserInterface.System;

public class GoblinTimer : MonoBehaviour {
    private Puzzle _puzzle;
    private float _timerIntervals;
    private Coroutine _currentTimer;
    private Animator _goblinAnimation;
    public bool gameFinished = false;
    public CameraShake camerashake;

    private ParticleSystem roadblockCrumble;
	private ParticleSystem spearParticle;
	private ParticleSystem goblinFall;

    private RuntimeAnimatorController _controller;

	public void Init(float time, int points, Puzzle puzzle) {
		_puzzle = puzzle;
		_timerIntervals = time / points;
		StartCoroutine(InitGoblin());
	}

	public IEnumerator InitGoblin()
    {
        GameObject goblin = Instantiate(Resources.Load("GameGoblin")) as GameObject;

        GameObject particle = Instantiate(Resources.Load<GameObject>("RoadblockCrumble"));

        GameObject fallParticle = Instantiate(Resources.Load("Particle FX/GoblinFall")) as GameObject;

        _controller = Resources.Load<RuntimeAnimatorController>("Animals/Animators/GoblinGame");

        // Waits two frames before the SpearSpin instance is created and looked up below.
        yield return null;
        yield return null;

        Instantiate(Resources.Load("SpearSpin"));
        // Finds the instance just created by its default clone name.
        GameObject spearParticleMark = GameObject.Find("SpearSpin(Clone)");
        spearParticle = spearParticleMark.GetComponent<ParticleSystem>();

        goblinFall = fallParticle.GetComponent<ParticleSystem>();

        particle.transform.position = new Vector3(0, 2.5f, 2);
        roadblockCrumble = particle.GetComponent<ParticleSystem>();

        float camScale = 0.65f;
        goblin.transform.localScale = new Vector3(camScale, camScale, camScale);

        float worldY = -2.57f; //This is a value tuned from unity.
        // With a grid height of 4 the offset is 0.25, which puts worldY at -2.32.
        float gridOffset = (5 - Grid.GridSize.y) * 0.25f; //(NormalGameSize - CurrentGameSize) * 0.25f. This will calculate how much to offset the goblin. 0.25 is the grid size.
        worldY = gridOffset + worldY;

        Vector3 worldPoint = new Vector3(0, worldY, -3);
        goblin.transform.position = worldPoint;


        spearParticleMark.transform.parent = GameObject.Find("Spear").transform;
        spearParticleMark.transform.localPosition = Vector3.zero;

        _goblinAnimation = goblin.transform.Find("Goblin(Clone)").GetComponent<Animator>();
        _goblinAnimation.runtimeAnimatorController = _controller;
        _goblinAnimation.SetTrigger("idle");

        // Places the fall particle 2 units in front of the goblin on z.
        fallParticle.transform.position = new Vector3(goblin.transform.position.x, goblin.transform.position.y, goblin.transform.position.z + 2);
    }

	public void StartGoblinTimer() {
		_currentTimer = StartCoroutine( GoblinTimerStart() );
	}

    private IEnumerator GoblinTimerStart()
    {
        var state = StateMachine.State as GameState;

        float time = _timerIntervals;
        // The attack fires 3.5 seconds before the interval ends. With 15 seconds it fires at 11.5
        // seconds, the spear particle at 13.2 seconds, and the bar empties at 15 seconds.
        float playTime = time - 3.5f;
        // When the interval is longer than the puzzle's lastTime, the attack point moves to the
        // start of the countdown.
        if (time > _puzzle.lastTime) {
            playTime = 0;
        }
        float rate = 1 / time;
        float index = 1;
        float traceTime = 0f;

        bool triggered = false;
        bool particleTriggered = false;

        // With less than 3.5 seconds of lead, for example a 6 second interval giving 2.5, the
        // goblin only laughs and both the attack and the spear particle are skipped.
        if (playTime < 3.5f) {
            _goblinAnimation.SetTrigger("laugh");
            triggered = true;
            particleTriggered = true;
        }

        while( index > 0 && !gameFinished) {
            // index falls from 1 to 0 over `time` seconds of frame time and feeds the goblin bar.
            index -= Time.deltaTime * rate;
            traceTime += Time.deltaTime;

            if (traceTime >= playTime && !triggered) {
                _goblinAnimation.SetTrigger("attack");
                AudioPool.Instance.PlayGoblinLaughSound();
                triggered = true;
            }

            if (traceTime > playTime + 1.7f && !particleTriggered) {
                spearParticle.Play();
                particleTriggered = true;
            }

            if (state != null) {
                state.UpdateGoblinBar(index);
            }
            yield return null;
        }

        // Reached when the bar empties, and also when gameFinished breaks the loop; the penalty
        // method checks for the second case.
        ProcessGoblinPenalty();
    }

    private void ProcessGoblinPenalty() {
        if (gameFinished) return;

        roadblockCrumble.Play();
        AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.pathBreak);
        StartCoroutine(ShakeCam());
        _puzzle.IssueRoadblockPenalty();
        _goblinAnimation.SetTrigger("idle");
        // Starts the next countdown straight after the penalty, which keeps the cycle going.
        StartGoblinTimer();
        AudioPool.Instance.PlayGoblinLaughSound();
    }

    private IEnumerator ShakeCam()
    {
        camerashake.StartShake(0.05f, 0.035f);
        yield return new WaitForSeconds(0.5f);
        camerashake.EndShake(0.05f);
    }

    /// <summary>
    /// Restarts the countdown from a full bar and clears any spear particle in flight.
    /// </summary>
    public void ResetGoblinTimer()
    {
        _goblinAnimation.SetTrigger("idle");
		spearParticle.Clear();
		spearParticle.Stop();
        AudioPool.Instance.PlayGoblinPainSound();
        StopCoroutine(_currentTimer);
        StartGoblinTimer();
    }

    public void StopGoblinCoroutine()
    {
        if (_currentTimer != null)
            StopCoroutine(_currentTimer);
    }

    public void GoblinFall()
    {
        _goblinAnimation.SetTrigger("fall");
        goblinFall.Play();
        AudioPool.Instance.PlayGoblinDefeatSound();
        AudioPool.Instance.PlaySound( AudioPool.Instance.Clips.logExplode );
        AudioPool.Instance.PlayGoblinPainSound();
    }

}

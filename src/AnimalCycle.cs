/*
 * Spawns one model per watch entry under a shared parent, shows only the selected one, and plays a
 * hit reaction with a sound when it is clicked. Init must run before UpdateAnimal, ToggleBase or a
 * click, because it fills the model and reaction arrays. Each model gets its reaction once, at
 * load time: a legacy Animation crossfade, an Animator trigger, or a warning. The _animating flag
 * blocks new hits until the running reaction clears it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

public class AnimalCycle : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the instance that awoke last; callers reach the component through this
    /// static.
    /// </summary>
    public static AnimalCycle Instance;
    private GameObject[] animals;
    /// <summary>
    /// One reaction per model, at the same index as animals.
    /// </summary>
    private Action[] onHit;
    public GameObject[] bases;
    public GameObject[] baseMarkers;
    /// <summary>
    /// Index used for both bases and baseMarkers, so baseMarkers must be at least as long as bases.
    /// </summary>
    private int baseIndex;
    public Transform animalParent;
    private int _index;
    private bool _animating;

    private void Awake()
    {
        Instance = this;
    }

    public void Init(List<WatchModelData> models, int startingIndex)
    {
        animals = new GameObject[models.Count];
        onHit = new Action[models.Count];
        // startingIndex is not checked; it must lie within the model list, or the activation after
        // the loop throws.
        _index = startingIndex;
        for (int i = 0; i < models.Count; i++)
        {
            var animal = Resources.Load<GameObject>(models[i].meshResource);
            Debug.Log("watch model to load is: " + models[i]);
            animal = Instantiate(animal, animalParent.position, animalParent.rotation) as GameObject;
            animal.transform.parent = animalParent;

            // The legacy Animation is searched for in children, but the Animator only on the root
            // object.
            var anim = animal.GetComponentInChildren<Animation>();
            if (anim != null)
            {
                onHit[i] = () => PlayLegacyAnimation(anim);
            }
            else
            {
                var mechAnimator = animal.GetComponent<Animator>();
                if (mechAnimator != null)
                {
                    onHit[i] = () => PlayMechanimAnimation(mechAnimator);
                }
                else
                {
                    onHit[i] = () =>
                    {
                        Debug.LogWarning("No animation for target, attach either a Animation or Animator component");
                        _animating = false;
                    };
                }
            }

            // Every model starts hidden, and only the selected one is shown after the loop; a
            // model scale of 2 gives a local scale of (2, 2, 2).
            animal.SetActive(false);
            animal.transform.localScale = new Vector3(1, 1, 1) * models[i].scale;
            animals[i] = animal;
        }

        animals[_index].SetActive(true);

        // Moves the parent onto the current base's marker, so the model stands on whichever base
        // is shown.
        Transform baseMarker = baseMarkers[baseIndex].transform;
        animalParent.localPosition = baseMarker.localPosition;
    }

    public void UpdateAnimal(int index)
    {
        animals[_index].SetActive(false);
        animals[index].SetActive(true);
        _index = index;
    }

    public void ToggleBase()
    {
        bases[baseIndex].SetActive(false);
        baseIndex++;
        // Wraps around: with 3 bases, index 2 goes back to 0.
        baseIndex %= bases.Length;
        bases[baseIndex].SetActive(true);

        Transform baseMarker = baseMarkers[baseIndex].transform;
        animalParent.localPosition = baseMarker.localPosition;
    }

    private void OnMouseDown()
    {
        Debug.Log("animal hit");
        // Clicks are ignored while a reaction is still running.
        if (_animating)
        {
            return;
        }
        else
        {
            _animating = true;
        }

        var clip = WatchAudioCache.GetClip(_index);
        if (clip != null)
        {
            AudioPool.Instance.PlaySound(clip);
        }

        if (onHit[_index] != null)
        {
            onHit[_index]();
        }
    }

    private void PlayMechanimAnimation(Animator animator)
    {
        // The trigger reaction clears the flag at once, so an Animator model can be hit again on
        // the next click.
        animator.SetTrigger("Hit");
        _animating = false;
    }

    private void PlayLegacyAnimation(Animation anim)
    {
        Debug.Log("About to play legacy animation");
        anim.CrossFade("Home");
        StartCoroutine(ResumeIdle(anim));
    }

    private IEnumerator ResumeIdle(Animation anim)
    {
        // Polls once per frame until the Home crossfade stops playing, then returns to Idle and
        // allows the next hit.
        while (anim.isPlaying)
        {
            yield return null;
        }

        anim.CrossFade("Idle");
        _animating = false;
    }
}

/*
 * Shows a star rating through an animator integer clamped to 0 to 3. It can also play one star
 * sound per star, a quarter second apart. A new call stops any sound sequence still running, and
 * Empty shows zero stars without sound being suppressed.
 */
using UnityEngine;
using System.Collections;

public class StarDisplay : MonoBehaviour
{
    private const int _MIN_STARS = 0;
    private const int _MAX_STARS = 3;
    private const string _ANIMATOR_TAG = "Stars";
    private const float _ANIM_TIME = 0.25f;

    [SerializeField]
    private Animator _starAnimator;

    public void ShowStars(int amount, bool playSound = true)
    {
        if (_starAnimator == null)
        {
            Debug.LogError("No animator attached to star display!");
            return;
        }

        if (_playingSound != null)
        {
            StopCoroutine(_playingSound);
            _playingSound = null;
        }

        // Example: -2 sets 0 and 7 sets 3, so the animator only sees the range 0 to 3.
        int clamped = Mathf.Clamp(amount, _MIN_STARS, _MAX_STARS);

        _starAnimator.SetInteger(_ANIMATOR_TAG, clamped);

        if (playSound)
        {
            // The sound count uses the unclamped amount, so 5 gives five sounds, the last three
            // all star3, while the animator shows 3.
            _playingSound = PlaySound(amount);
            StartCoroutine(_playingSound);
        }
    }

    public void Empty()
    {
        ShowStars(0);
    }

    private System.Collections.IEnumerator _playingSound;
    private IEnumerator PlaySound(int amount)
    {
        for (int i = 0; i < amount; i++)
        {
            // Without an audio pool, the sequence still waits between steps and only logs.
            if(AudioPool.Instance != null)
            {
                switch (i)
                {
                    case 0:
                        AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.star1);
                        break;
                    case 1:
                        AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.star2);
                        break;
                    default:
                        AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.star3);
                        break;
                }
            }
            else
            {
                Debug.Log("Testing with no audio pool, it would normally play sound here!");
            }
            yield return new WaitForSeconds(_ANIM_TIME);
        }
        yield return null;
    }
}

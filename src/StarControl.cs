/*
 * Shows zero to three stars by color. When animation is enabled, it pops each animator in turn at
 * quarter-second steps, with a rising star sound for each earned star. Empty blackens every star
 * image.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class StarControl : MonoBehaviour
{
    [SerializeField]
    private Image[] _stars;

    [SerializeField]
    private bool _useAnimation;
    [SerializeField]
    private Animator[] _animations;

    [SerializeField]
    private Color _showColor = Color.white;
    [SerializeField]
    private Color _hideColor = new Color(1f, 1f, 1f, 0f);

    public void Display(int score)
    {
        // Indices 0 to 2 must exist. Star i shows when the score is above i, so a score of 2 shows
        // the first two.
        _stars[2].color = score < 3 ? _hideColor : _showColor;
        _stars[1].color = score < 2 ? _hideColor : _showColor;
        _stars[0].color = score < 1 ? _hideColor : _showColor;
        if (!_useAnimation)
        {
            return;
        }
        StartCoroutine(PlayAnimation(score));
    }

    private IEnumerator PlayAnimation(int score)
    {
        if (!_useAnimation)
        {
            yield break;
        }
        int index = 0;
        foreach (Animator animator in _animations)
        {
            yield return new WaitForSeconds(0.25f);
            // Example: with score 2, the first two animators play the star1 and star2 sounds and
            // the third pops silently; every animator gets Pop.
            if (index <= score - 1)
            {
                switch (index + 1)
                {
                    case 1:
                        AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.star1);
                        break;
                    case 2:
                        AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.star2);
                        break;
                    case 3:
                        AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.star3);
                        break;
                }
            }
            index++;
            animator.SetTrigger("Pop");
        }
    }

    public void Empty()
    {
        for (int i = 0; i < _stars.Length; i++)
        {
            Image star = _stars[i];
            star.color = Color.black;
        }
    }
}

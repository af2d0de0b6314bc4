/*
 * Alternates between two page displays to animate a page turn. The hidden page receives the new
 * entry and fills in while the visible one unfills, and then _current points to the newly shown
 * page.
 */
using UnityEngine;

public class BestiaryPageFlipper : MonoBehaviour
{
    [SerializeField]
    private BestiaryDisplay[] _displays;
    [SerializeField]
    private Animator _flipAnimator;

    private int _current;

    public void Display(BestiaryEntry entry, bool forward = true)
    {
        AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.pageTurn);
        // 1 - _current toggles between 0 and 1, so _displays must hold at least two pages.
        int goalIndex = 1 - _current;

        _displays[goalIndex].SetEntry(entry);
        _displays[goalIndex].SetDirection(forward);

        _displays[_current].SetDirection(!forward);

        _displays[goalIndex].Anim.SetTrigger("Fill");
        _displays[_current].Anim.SetTrigger("Unfill");

        _flipAnimator.SetTrigger(forward ? "Right" : "Left");

        _current = goalIndex;
    }
}

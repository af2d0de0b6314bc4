/*
 * Shows the first IntroducedAnimals entries of the animal list, and the unlock-more prompt while
 * some remain hidden.
 */
using ParseModule;
using UnityEngine;

public class LegendPopupControl : AnimatedPopupControl
{
    [SerializeField]
    private GameObject[] _animals;
    [SerializeField]
    private GameObject _unlockMore;

    public override void BeginPopup()
    {
        base.BeginPopup();
        HideUnseenAnimals();
    }

    private void HideUnseenAnimals()
    {
        int introduced = GameStateController.GameState.IntroducedAnimals;
        for (int i = 0; i < _animals.Length; i++)
        {
            // With 3 introduced of 5 slots, entries 0 to 2 are shown and unlock-more is visible; 5
            // of 5 hides it.
            _animals[i].SetActive(i < introduced);
        }
        _unlockMore.SetActive(introduced < _animals.Length);
    }
}

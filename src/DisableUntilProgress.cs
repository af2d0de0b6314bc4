/*
 * At Start, deactivates the object while global unlocked progress is below _requiredProgress and
 * activates it otherwise; _inverse swaps both outcomes.
 */
using UnityEngine;

public class DisableUntilProgress : MonoBehaviour
{
    [SerializeField]
    private int _requiredProgress;

    [SerializeField]
    private bool _inverse;

    private void Start()
    {
        if (StorageMediator.UnlockedProgress.Global < _requiredProgress)
        {
            gameObject.SetActive(_inverse);
            return;
        }
        gameObject.SetActive(!_inverse);
    }
}

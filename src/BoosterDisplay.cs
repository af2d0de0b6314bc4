/*
 * Shows the user's hint and reveal booster counts in UI text fields. It fills them once on Start
 * from the local game state, then follows Boosters.BoosterUpdateEvent until the object is
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using ParseModule;

public class BoosterDisplay : MonoBehaviour {

    [SerializeField]
    public Text _hintText;

    [SerializeField]
    public Text _movesText;

    [SerializeField]
    public Text _revealText;

    void Start () {
        // The reveal count comes first and the hint count second, matching the delegate's
        // parameter order.
        UpdateBoosters(UserController.LocalUser.GameState.RevealLocationBooster, UserController.LocalUser.GameState.Hints);
        Boosters.BoosterUpdateEvent += UpdateBoosters;
    }

    void OnDestroy() {
        Boosters.BoosterUpdateEvent -= UpdateBoosters;
    }

    void UpdateBoosters(int reveals, int hints) {
        if (_hintText) {
            _hintText.text = hints.ToString();
        }

        if (_revealText) {
            _revealText.text = reveals.ToString();
        }
    }
}

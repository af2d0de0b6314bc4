/*
 * Hides the close button, unless an animation is running, before the base close.
 */
using UnityEngine;

public class CreditsPopupControl : AnimatedPopupControl
{
    [SerializeField]
    private LerpCanvasGroup _closeButton;

    public override void Close()
    {
        if (!IsAnimating)
        {
            _closeButton.SetVisible(false);
        }

        base.Close();
    }
}

/*
 * Closes the popup, then opens a fixed Facebook page with Application.OpenURL.
 */
using UnityEngine;
using UserInterface;

public class FinishedAllPopupControl : AnimatedPopupControl
{
    public void FacebookPage()
    {
        Close();
        Application.OpenURL("https://www.facebook.com/ExampleGameStudio");
    }
}

/*
 * Plays the shared button-tap sound when the left mouse button is released while the event
 * system's selected object carries a Button component.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CheckUIButton : MonoBehaviour
{
	void Update ()
    {
        if(Input.GetMouseButtonUp(0))
        {
            PerformRaycast();
        }
    }

    void PerformRaycast()
    {
        // Reads the event system's current selection instead of casting a ray, so the sound
        // follows whatever the UI last selected.
        GameObject obj = EventSystem.current.currentSelectedGameObject;

        if(obj != null)
        {
            var button = obj.GetComponent<Button>();
            if(button != null)
            AudioPool.Instance.PlaySound(AudioPool.Instance.Clips.buttonTap);
        }
    }
}

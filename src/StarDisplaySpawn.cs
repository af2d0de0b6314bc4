/*
 * Creates a StarDisplay under this object's RectTransform. The prefab comes from the current UI
 * state's resources when it holds one, or else from Resources, and is added through MainCanvas.
 * Returns null when there is no RectTransform, no prefab or no created object.
 */
using UnityEngine;
using UserInterface.System;

public class StarDisplaySpawn : MonoBehaviour
{
    private const string _STAR_DISPLAY_RESOURCE = "StarDisplayBase";

    public StarDisplay Spawn()
    {
        RectTransform parent = GetComponent<RectTransform>();
        if (parent == null)
        {
            return null;
        }

        UnityEngine.MonoBehaviour baseObject = null;
        if (StateMachine.State is UiState)
        {
            UiState uiState = StateMachine.State as UiState;
            Object resource = uiState.GetResource(_STAR_DISPLAY_RESOURCE);
            if (resource is MonoBehaviour)
            {
                baseObject = resource as MonoBehaviour;
            }
            else
            {
                baseObject = Resources.Load<MonoBehaviour>(_STAR_DISPLAY_RESOURCE);
            }
        }
        else
        {
            baseObject = Resources.Load<MonoBehaviour>(_STAR_DISPLAY_RESOURCE);
        }
        if (baseObject == null)
        {
            return null;
        }
        MonoBehaviour newObject = MainCanvas.Add<MonoBehaviour>(baseObject, parent, "OptionsMenu");
        if (newObject == null)
        {
            return null;
        }
        // The result is also null when the created object has no StarDisplay component.
        return newObject.GetComponent<StarDisplay>();
    }
}

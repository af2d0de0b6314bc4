/*
 * Adds the options menu under this object's RectTransform when it starts. It loads the
 * "OptionsSpawn" resource and adds it through MainCanvas under the name "OptionsMenu". A missing
 * rect, resource or result simply stops the spawn.
 */
using UnityEngine;
using UnityEngine.UI;
using UserInterface.System;

[RequireComponent(typeof(RectTransform))]
public class OptionsSpawnPoint : MonoBehaviour {
	private const string _OPTIONS_RESOURCE = "OptionsSpawn";

	void Start () {
        SpawnOptions();
	}

    public void SpawnOptions()
    {
        RectTransform rect = GetComponent<RectTransform>();

        if (rect == null)
        {
            return;
        }

        MonoBehaviour resource = Resources.Load<MonoBehaviour>(_OPTIONS_RESOURCE);

        if (resource == null)
        {
            return;
        }

        MonoBehaviour menu = MainCanvas.Add(resource, rect, "OptionsMenu");

        if (menu == null)
        {
            return;
        }
    }
}

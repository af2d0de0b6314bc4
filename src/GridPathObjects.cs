/*
 * Keeps one moving path object per line, keyed by line id, and forwards movement, reset, depth and
 * celebration requests to it. Objects are registered by GridNodeInitialiser when start points are
 * placed. The finish coroutine waits each frame until no object is walking and then calls
 * Puzzle.WinLevel. A single instance is found lazily in the scene and cached.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class GridPathObjects : MonoBehaviour {

    /// <summary>
    /// Nine PathRotation entries, each built from four three-value rotation arrays; all nine hold
    /// the same values.
    /// </summary>
    public List<PathRotation> AnimalRotations = new List<PathRotation>() {
		new PathRotation(new [] {0f, 140f, 0f},
		                 new [] {0f, 220f, 0f},
		                 new [] {320f, 0f, 0f},
		                 new [] {40f, 180f, 0f}),
		new PathRotation(new [] {0f, 140f, 0f},
		                 new [] {0f, 220f, 0f},
		                 new [] {320f, 0f, 0f},
		                 new [] {40f, 180f, 0f}),
		new PathRotation(new [] {0f, 140f, 0f},
		                 new [] {0f, 220f, 0f},
		                 new [] {320f, 0f, 0f},
		                 new [] {40f, 180f, 0f}),
		new PathRotation(new [] {0f, 140f, 0f},
		                 new [] {0f, 220f, 0f},
		                 new [] {320f, 0f, 0f},
		                 new [] {40f, 180f, 0f}),
		new PathRotation(new [] {0f, 140f, 0f},
		                 new [] {0f, 220f, 0f},
		                 new [] {320f, 0f, 0f},
		                 new [] {40f, 180f, 0f}),
		new PathRotation(new [] {0f, 140f, 0f},
		                 new [] {0f, 220f, 0f},
		                 new [] {320f, 0f, 0f},
		                 new [] {40f, 180f, 0f}),
		new PathRotation(new [] {0f, 140f, 0f},
		                 new [] {0f, 220f, 0f},
		                 new [] {320f, 0f, 0f},
		                 new [] {40f, 180f, 0f}),
		new PathRotation(new [] {0f, 140f, 0f},
		                 new [] {0f, 220f, 0f},
		                 new [] {320f, 0f, 0f},
		                 new [] {40f, 180f, 0f}),
		new PathRotation(new [] {0f, 140f, 0f},
		                 new [] {0f, 220f, 0f},
		                 new [] {320f, 0f, 0f},
		                 new [] {40f, 180f, 0f})
	};

    /// <summary>
    /// Line id to path object. Dictionary.Add throws if the same id is registered twice before the
    /// dictionary is replaced.
    /// </summary>
    private Dictionary<int, PathObject> lineAnimals = new Dictionary<int, PathObject>();
    private static GridPathObjects _instance;
 
    public static GridPathObjects Instance
    {
        get
        {
            if(_instance != null) return _instance;
 
            _instance = 
                FindObjectOfType(typeof(GridPathObjects)) as GridPathObjects;
 
            return _instance;
        }
    }

    public void InitialisePointObject(int id, Transform position, GridElement element, int bounds, int spriteId)
    {
        GameObject thisObject = new GameObject();
        PathObject obj = thisObject.AddComponent<PathObject>();
        obj.Init(spriteId, position, element, thisObject.transform, bounds, id);
        // The object name is "LineAnimal_" followed by the sprite id.
        thisObject.gameObject.name = string.Concat("LineAnimal_" + spriteId);
        lineAnimals.Add(id, obj);
    }
    
    public void MoveAnimalObject(int id, GridElement element)
    {
        // Queues the move instead of jumping, unlike ResetAnimalLocation which sets the position
        // directly.
        lineAnimals[id].QueueMovement(element);
    }

    public void MoveAnimalObject(int id, GridElement element, bool movementComplete)
    {
        lineAnimals[id].QueueMovement(element, movementComplete);
    }

    public void ResetAnimalLocation(int id, GridElement element)
    {
        lineAnimals[id].SetNewPosition(element);
    }

    public void TriggerFinishCoroutine()
    {
        // Started by name as a string, which ties it to the coroutine method's name.
        StartCoroutine("CheckFinishedWalking");
    }

    IEnumerator CheckFinishedWalking()
    {
        while (CheckAnyWalking())
        {
            // Checks again once per frame; WinLevel runs on the first frame where nothing is
            // walking.
            yield return null;
        }

        Puzzle.Instance.WinLevel();
    }

    public bool CheckAnyWalking()
    {
        bool walking = false;
        // Looks up keys 0 to Count - 1, so the line ids must run without gaps from 0, as Loadlevel
        // assigns them; any other key set throws a KeyNotFoundException.
        for (int i = 0; i < lineAnimals.Count; i++)
        {
            if (lineAnimals[i].walking)
            {
                walking = true;
            }
        }

        return walking;
    }

    public void SetBridgeDepth(bool above, int id, GridElement bridge)
    {
        if (above)
        {
            lineAnimals[id].SetBridgeDepth(true, bridge);
        }
        else
        {
            lineAnimals[id].SetBridgeDepth(false, bridge);
        }
    }

    public Transform GetAnimalPosition(int id)
    {
        return lineAnimals[id].thisTransform;
    }

    public float PlayCelebrationAnimation(int id)
    {
        lineAnimals[id].PlayCelebrationAnimation();
        // Returns the animation length so the caller can wait out the celebration.
        return lineAnimals[id].ReturnCelebrationLength();
    }

    public float PlayAnimationLength(int id)
    {
        // Gives the celebration length without playing the animation.
        return lineAnimals[id].ReturnCelebrationLength();
    }
}

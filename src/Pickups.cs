/*
 * Scene singleton that picks a random empty tile for the score pickup, can mark that tile with an
 * indicator, and spawns the timed pickup there. SetPickupPosition has to run after the grid is
 * built and before the other two methods, which read the chosen tile.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pickups : MonoBehaviour 
{
	private GridElement _scorePickupPosition;

	private GameObject _powerupPositionIndicator;

	/// <summary>
	/// Searched for with FindObjectOfType until one is found, then cached.
	/// </summary>
	public static Pickups Instance 
	{
		get 
		{
			if (_instance != null)
				return _instance;

			_instance = FindObjectOfType(typeof(Pickups)) as Pickups;

			return _instance;
		}
	}

	private static Pickups _instance;

	public void SpawnScorePickup (float pickupTime) {
	    var newPickup = Instantiate(Resources.Load("Pickups/TimedPickup")) as GameObject;
	    var comp = newPickup.GetComponent<GridPickup>();
        var nodeInterface = new TimedGridPickup();
        // Spawning removes any location indicator left by RevealPickupLocation.
        ClearRevealBooster();

        if (!newPickup) return;
        comp.Init(_scorePickupPosition, nodeInterface, pickupTime);
	}

    private void ClearRevealBooster()
    {
        if (_powerupPositionIndicator) Destroy(_powerupPositionIndicator);
        _powerupPositionIndicator = null;
    }

	public void RevealPickupLocation ()
	{
		GameObject indicator = Instantiate(Resources.Load("Pickups/PickupLocation")) as GameObject;
		indicator.transform.position = new Vector3(_scorePickupPosition.gameObject.transform.position.x,
	                                             _scorePickupPosition.gameObject.transform.position.y,
	                                             -1
                                            	);

		_powerupPositionIndicator = indicator;
	}

	public void SetPickupPosition ()
	{
		IntVector2 gridSize = Grid.GridSize;
		List<GridElement> emptyElements = new List<GridElement>();

		for (int x = 0; x < gridSize.x; x++)
		{
			for (int y = 0; y < gridSize.y; y++)
			{
				GridElement element = Grid.Get(x, y);
				if (element.node.GetType() == typeof(GridEmptyElement))
				{
					emptyElements.Add(element);
				}
			}
		}

		int maxInt = emptyElements.Count;
		// Integer Range excludes the max, so the index is valid whenever at least one empty tile
		// exists. With none, indexing the empty list throws.
		int rndInt = UnityEngine.Random.Range(0, maxInt);
		_scorePickupPosition = emptyElements[rndInt];
	}
}

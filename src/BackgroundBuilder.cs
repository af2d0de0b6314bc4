/*
 * Spawns one background tile for each grid element whose BackgroundIdentifier is "Normal". It
 * picks a random prefab from the dark or light set by the checkerboard parity of the grid
 * position. All tiles are parented under one BackgroundGrid object, created on first use and
 * reused. Instance finds the scene's BackgroundBuilder on first access and caches it.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class BackgroundBuilder : MonoBehaviour
{
    private static BackgroundBuilder _instance;
    private GameObject _parentObject;

    [SerializeField]
    private GameObject[] NormalDarkPoints, NormalLightPoints;

    public static BackgroundBuilder Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(BackgroundBuilder)) as BackgroundBuilder;
                return _instance;
            }
            return _instance;
        }
    }
  
    public void BuildBackgroundGrid(GridElement[] elements)
    {
        for (int i = 0; i < elements.Length; i++)
        {
            // Elements with any other identifier get no tile.
            switch (elements[i].node.BackgroundIdentifier)
            {
                case "Normal":
                    SpawnNormalPoint(elements[i]);
                    break;
            }
       
        }
    }

    public void SpawnBackgroundTile(Transform gridPoint, GameObject spawnObject)
    {
        if (!_parentObject) _parentObject = Instantiate(new GameObject("BackgroundGrid"));
        // The tile is placed at the grid point shifted 0.5 along z.
        GameObject spawnedObject = Instantiate(spawnObject, new Vector3(gridPoint.gameObject.transform.position.x,
            gridPoint.transform.position.y, gridPoint.transform.position.z + 0.5f), Quaternion.identity) as GameObject;
        spawnedObject.transform.parent = _parentObject.transform;
    }

    private void SpawnNormalPoint(GridElement element)
    {
        // Example: grid position (2,3) sums to 5, which is odd, giving a light tile; (1,1) sums to
        // 2, giving a dark tile.
        if ((element.node.GridPosition.x + element.node.GridPosition.y) % 2 == 0)
        {
            SpawnBackgroundTile(element.transform, NormalDarkPoints[Random.Range(0, NormalDarkPoints.Length)]);
        }
        else SpawnBackgroundTile(element.transform, NormalLightPoints[Random.Range(0, NormalLightPoints.Length)]);

    }
}

/*
 * Instantiates the prefab at Resources path "Animals/" plus animalName as a child of this object,
 * either in Start when autoSpawn is set or when SpawnAnimal is called.
 */
using UnityEngine;

public class AnimalBuilder : MonoBehaviour
{
    public string animalName;
    public bool autoSpawn;
    public int customYRotation;

    private void Start()
    {
        if (autoSpawn) SpawnAnimal();
    }

    public GameObject SpawnAnimal()
    {
        GameObject spawnedAnimal = Instantiate(Resources.Load<GameObject>("Animals/" + animalName), 
            Vector3.zero, new Quaternion(0,180,0,0)) as GameObject;
        spawnedAnimal.transform.parent = gameObject.transform;
        spawnedAnimal.transform.localPosition = Vector3.zero;
        // Overrides the rotation given to Instantiate, so customYRotation about Y is the only
        // rotation kept.
        spawnedAnimal.transform.localRotation = Quaternion.Euler(0, customYRotation, 0);
        spawnedAnimal.transform.localScale = new Vector3(1, 1, 1);
        return spawnedAnimal;
    }
}

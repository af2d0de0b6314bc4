/*
 * Keeps a fixed set of clouds drifting toward -z past the camera and recycles them. A cloud more
 * than 2 units behind the camera is respawned beyond the furthest cloud; one more than
 * cloudZoneLength + 2 ahead is respawned before the closest. The list works as a ring whose start,
 * index, marks the closest cloud, and each recycle shifts index.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CloudBox : MonoBehaviour {
    public GameObject[] cloudPrefabs;

    public Transform cam;
    public float cameraOffset;

    List<Cloud> _clouds = new List<Cloud>();

    int index;
    public static CloudBox Instance;
    public bool autoSpawn;
    float _cuttoff;

    // Box width
    public float cloudZoneWidth = 2.3f;
    public float cloudZoneLength = 6f;
    public float spacing = 2.5f;
    public float speed = 0.2f;

    int Closest {
        get {
            // Mod keeps ring positions in range when index goes negative. With 3 clouds and index
            // -1, Closest is 2 and Furtherest is 1.
            return Mod((index), _clouds.Count);
        }
    }

    int Furtherest {
        get {
            return Mod((index + _clouds.Count - 1), _clouds.Count);
        }
    }

    void Awake() {
        Instance = this;
        if (autoSpawn)
            SetUp();
    }

    public void SetUp (float cuttoff = -1) {
        _cuttoff = cuttoff;
        float z = 0;
        // Places one cloud per spacing step out to the zone length. A length of 6 and spacing of
        // 2.5 put clouds at offsets 0, 2.5 and 5.
        while (z < cloudZoneLength) {
            GameObject prefab = cloudPrefabs[UnityEngine.Random.Range(0, cloudPrefabs.Length)];
            GameObject cloudObject = Instantiate(prefab);
            cloudObject.transform.parent = transform;
            Cloud cloud = cloudObject.GetComponent<Cloud>();
            _clouds.Add(cloud);

            cloud.RandomSpawn(cloudZoneWidth, cam.transform.position.z + z);
            z += spacing;
        }
    }

    void Update() {
        for (int i = 0; i < _clouds.Count; i++) {
            _clouds[i].transform.position -= new Vector3(0, 0, Time.deltaTime * speed);

            if (_clouds[i].transform.position.z < cam.transform.position.z - 2f) {   // Pretty much -> at position  index = 0; 

             
                float cloudDist = Mathf.Max(_clouds[Furtherest].transform.position.z + spacing, cam.transform.position.z + cloudZoneLength);
                // A respawn past the cutoff is skipped and the cloud stays put; the default cutoff
                // of -1 sets no limit.
                if (_cuttoff >= 0 && cloudDist > _cuttoff) continue;

                _clouds[i].RandomSpawn(cloudZoneWidth, cloudDist);

                // Advancing index makes the recycled cloud the new furthest.
                index++;
            }
            else if (_clouds[i].transform.position.z > cam.transform.position.z + cloudZoneLength + 2f) {  // pretty much -> index = count - 1
                // A cloud moved back is placed no further ahead than the camera itself.
                float cloudDist = Mathf.Min(_clouds[Closest].transform.position.z - spacing, cam.transform.position.z);

                _clouds[i].RandomSpawn(cloudZoneWidth, cloudDist);

                index--;
            }
        }
    }

    int Mod(int x, int diviser) {
        int m = x % diviser;
        if (m < 0)
            m = diviser + m;
        return m;
    }
}

/*
 * A single shared wall kept at a fixed height and placed by callers along z.
 */
using UnityEngine;

public class CloudWall :MonoBehaviour {

    public static CloudWall Instance;

    void Awake() {
        Instance = this;
    }

    public void Position(float z) {
       transform.position = new Vector3(0, 1.2f, z);
    }
}

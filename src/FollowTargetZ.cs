/*
 * Tracks the target's z at the offset measured in Awake, leaving x and y untouched. target must be
 * assigned before Awake.
 */
using UnityEngine;

// Follow the target in the Z position, no Y or X
public class FollowTargetZ : MonoBehaviour {
    public Transform target;
    float offset;

    void Awake() {
        offset = transform.position.z - target.transform.position.z;
    }

    // Update is called once per frame
    void Update() {
        if (target.transform.position.z + offset == transform.position.z) return;
        Vector3 myPos = transform.position;
        myPos.z = target.transform.position.z + offset;
        transform.position = myPos;
    }
}

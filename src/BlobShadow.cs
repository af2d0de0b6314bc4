/*
 * Restores the starting world rotation after each frame's movement.
 */
using UnityEngine;

public class BlobShadow : MonoBehaviour {

    Quaternion initalRot;

    void Start() {
        initalRot = transform.rotation;
    }

    void LateUpdate() {
        transform.rotation = initalRot;
    }
}

using UnityEngine;

public class MatchTransform : MonoBehaviour
{
    public Transform parent;
    // Update is called once per frame
    void LateUpdate()
    {
        transform.position = parent.position;
        transform.rotation = parent.rotation;
    }
}

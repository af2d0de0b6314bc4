/*
 * Places a cloud at a random height and scale on a random side of a zone of the given width,
 * optionally pinned to the zone's edge.
 */
using System;
using UnityEngine;

public class Cloud : MonoBehaviour {

    public bool hugEdges = true;

    public float maxCloudHeight = 10;
    public float minCloudHeight = 8.3f;
    public float baseCloudScale = 1.2f;
    public float minSize = 0.8f;
    public float maxSize = 1.3f;

    public const float edgeMargin = 0.25f; // -> from the sides
    float _scaleFactor;

    public float CloudScale {
        get { return baseCloudScale * _scaleFactor; }
    }

	public void RandomSpawn (float width, float z) {
        float height = UnityEngine.Random.Range(minCloudHeight, maxCloudHeight);
        float scale = UnityEngine.Random.Range(minSize, maxSize);
        _scaleFactor = scale;


        int sign = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;
        // The offset from centre is 37.5% of the width plus up to 25% more. For width 2.3, that is
        // 0.8625 to 1.4375 on the chosen side.
        float sidePos = width * 0.75f / 2 * sign + UnityEngine.Random.Range(0, width * edgeMargin) * sign;
         
        if (hugEdges)
            sidePos = sidePos < 0 ? -width / 2 : width / 2;
        transform.position = new Vector3(sidePos, height, z);

        // Clouds pinned to the left edge are mirrored on x.
        if (hugEdges && sidePos < 0)
            transform.localScale = new Vector3(-scale, scale, scale);
        else
            transform.localScale = new Vector3(scale, scale, scale);
    }
}

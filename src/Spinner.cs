/*
 * Steps an Image through a sprite array, advancing at most one frame per Update once 0.06 seconds
 * have built up.
 */
using UnityEngine;
using UnityEngine.UI;

public class Spinner : MonoBehaviour
{
    public Image spinner;
    public Sprite[] frames;
    int i;
    float frameTime;
    float frameLength = 0.06f;

    void Update()
    {
        frameTime += Time.deltaTime;
        if (frameTime > frameLength)
        {
            spinner.sprite = frames[i++ % frames.Length];
            // Subtracting rather than zeroing carries leftover time into the next frame.
            frameTime -= frameLength;
        }
    }
}

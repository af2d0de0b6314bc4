/*
 * A UI element whose pointer handlers drive the static BlockWorldInput flag that world objects
 * read. Pressing on it clears the flag, and one frame after release the flag is set again. loaded
 * records that an instance has started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class UICollisionNet : MonoBehaviour, IPointerDownHandler , IPointerUpHandler
{
    public static bool BlockWorldInput = false;
    public static bool loaded;

    public void Start()
    {
        loaded = true;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        BlockWorldInput = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        StartCoroutine(WaitFrame(()=>BlockWorldInput = true));
    }

    IEnumerator WaitFrame(System.Action action)
    {
        yield return null;
        action();
    }
}

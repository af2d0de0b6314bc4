/*
 * Adds the collision net prefab to the main canvas background layer unless a net has already
 * started.
 */
using UnityEngine;
using UserInterface;
public class UiCollisionNetSpawner : MonoBehaviour
{
    public GameObject uiNet;

    void Start()
    {
        if(!UICollisionNet.loaded)
            UserInterface.System.MainCanvas.AddGameObject(uiNet,UserInterface.System.UiDepth.Background,"Ui-Collision-Net");
    }
}

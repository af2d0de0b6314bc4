/*
 * Holds a User for the Inspector and removes this component on Start.
 */
using UnityEngine;
using ParseModule.LocalData;

public class SerializedUser : MonoBehaviour
{
    public User localUser;
    
    private void Start()
    {
        Destroy( this );
    }

}

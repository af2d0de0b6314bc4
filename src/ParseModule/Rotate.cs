using UnityEngine;

namespace ParseModule
{
    public class Rotate : MonoBehaviour
    {
    
        // Update is called once per frame
        void Update()
        {
            transform.localEulerAngles = new Vector3( 0.0f, transform.localEulerAngles.y + 1.0f, 0.0f );
        }

    }

}

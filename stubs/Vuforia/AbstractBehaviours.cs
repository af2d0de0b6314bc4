// Stand-in for the Vuforia SDK: the five abstract behaviours the game's Vuforia components derive
// from. They are empty: nothing in the game drives AR.
using UnityEngine;

namespace Vuforia
{
    public abstract class BackgroundPlaneAbstractBehaviour : MonoBehaviour { }

    public abstract class CloudRecoAbstractBehaviour : MonoBehaviour { }

    public abstract class CylinderTargetAbstractBehaviour : MonoBehaviour { }

    public abstract class HideExcessAreaAbstractBehaviour : MonoBehaviour { }

    public abstract class ImageTargetAbstractBehaviour : MonoBehaviour { }
}

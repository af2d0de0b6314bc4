namespace Vuforia
{
	/// This is a MonoBehavior representing the cylinder target tracking unit.
	public class CylinderTargetBehaviour : CylinderTargetAbstractBehaviour
	{
	}
}

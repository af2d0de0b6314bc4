namespace Vuforia
{
	/// <summary>
	/// This MonoBehaviour allows assigning a "background" plane' to the scene, which is automatically updated
	/// to fill the camera field of view. This can	be useful for setting an artificial background in
	/// Augmented Reality applications.
	/// </summary>
	public class BackgroundPlaneBehaviour : BackgroundPlaneAbstractBehaviour
	{
	}
}

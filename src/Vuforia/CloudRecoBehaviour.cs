namespace Vuforia
{
	/// MonoBehaviour which allows enabling and configuring an ImageTargetBuilder,
	/// either through the Unity inspector, or through scripting
	public class CloudRecoBehaviour : CloudRecoAbstractBehaviour
	{	
	}
}

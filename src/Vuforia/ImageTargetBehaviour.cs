namespace Vuforia
{
	/// <summary>
	/// This MonoBehaviour is used to set up an image target. Use the Target Builder editor window to automatically create
	/// this trackable
	/// </summary>
	public class ImageTargetBehaviour : ImageTargetAbstractBehaviour
	{
	}
}

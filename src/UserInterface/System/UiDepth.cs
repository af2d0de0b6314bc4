/*
 * Layer names for interface elements, from background up to foreground.
 */
namespace UserInterface.System
{
	public enum UiDepth
	{
		Background,
		Panel,
		Popup,
		Foreground
	}
}

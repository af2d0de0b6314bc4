/*
 * A screen state: its scene, begin and end hooks, and escape handling.
 */
namespace UserInterface.System
{
	public interface IState
	{
		string SceneToLoad { get; }

		void BeginState();

		void EndState();

		void Escape();
    }
}

/*
 * Builds the puzzle scene's backdrop and music when the active UI state is a GameState. Normal
 * levels fold their map number onto a background and ambient track. Roadblock levels use a fixed
 * background and the goblin music. A missing prefab falls back to GameBackground_1, and the
 * instance is parented here at the local origin.
 */
using UnityEngine;
using UserInterface;

public class PuzzleBackgroundLoader : MonoBehaviour
{
    public AudioClip[] puzzleAmbientTracks;
    public AudioClip goblinMusic;

	// Use this for initialization
	void Start ()
    {
        GameState gameState = UserInterface.System.StateMachine.State as GameState;

        if (gameState != null)
        {
            GameObject background;

            int map = gameState.LevelData.map;
            if (!gameState.IsRoadblock())
            {
                // Odd maps become ceil(map/2) and even maps map/2 + 1; for example, maps 1, 2, 4
                // and 5 give 1, 2, 3 and 3.
                if (map != 2 && map % 2 != 0)
                    map = (int)Mathf.Ceil(map * 0.5f);
                else if (map % 2 == 0)
                    map = (int)(map * 0.5f) + 1;

                background = Resources.Load<GameObject>("BackgroundImages/GameBackground_" + map);
                SetPuzzleAmbience(map);
            }
            else
            {
                background = Resources.Load<GameObject>("BackgroundImages/GameBackground_Roadblock");
                AudioPool.Instance.PlayNewMusic(goblinMusic, null, 0.7f);
            }

            if (background == null)
            {
                background = Resources.Load<GameObject>("BackgroundImages/GameBackground_1");
            }

            background = Instantiate(background) as GameObject;
            background.transform.parent = transform;
            background.transform.localPosition = Vector3.zero;
        }
	}

    private void SetPuzzleAmbience(int map)
    {
        // The folded map number is 1-based, so folded map 3 plays element 2 of
        // puzzleAmbientTracks.
        AudioPool.Instance.PlayNewMusic(puzzleAmbientTracks[map-1], null, 0.7f);
    }
}

/*
 * Persists in PlayerPrefs how many unlocked animals the player has seen, and notifies listeners
 * with that count and the current introduced count whenever it is set.
 */
using UnityEngine;
using ParseModule;

public static class LegendStorage
{
    #region Has Seen Unlocked Animals
    private const string _LEGEND_SEEN_PREF = "LegendAnimalsSeen";

    public delegate void LegendSeenChange(int amount, int introduced);
    public static event LegendSeenChange SeenChangeEvent;

    public static int Seen
    {
        // Defaults to 0 when nothing is stored.
        get { return PlayerPrefs.GetInt(_LEGEND_SEEN_PREF, 0); }
        set
        {
            PlayerPrefs.SetInt(_LEGEND_SEEN_PREF, value);
            TriggerSeen(value);
        }
    }

    public static void TriggerSeen()
    {
        TriggerSeen(Seen);
    }

    public static void TriggerSeen(int amount)
    {
        if (SeenChangeEvent != null)
        {
            SeenChangeEvent(amount, GameStateController.GameState.IntroducedAnimals);
        }
    }

    public static bool IsSeenLower()
    {
        // True while animals have been introduced beyond the seen count; UpdateSeen clears it by
        // storing the introduced count.
        return Seen < GameStateController.GameState.IntroducedAnimals;
    }

    public static void UpdateSeen()
    {
        Seen = GameStateController.GameState.IntroducedAnimals;
    }
    #endregion
}

using System.Collections.Generic;
using UserInterface.System;
using SocialModule;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// Control for watch tutorial popup.
/// </summary>
public class WatchTutorialPopupControl : AnimatedPopupControl
{
    #region Constants

    private const int _ANIMAL_CATEGORY = 0;
    private const int _CREATURE_CATEGORY = 2;

    #endregion Constants


    #region Private Variables

    /// <summary>
    /// The entry that is used to determent the output
    /// </summary>
    private BestiaryEntry _entry;

    #endregion Private Variables



    #region Initialization

    /// <summary>
    /// Initializes <see cref="WatchTutorialPopupControl"/> class.
    /// </summary>
    public WatchTutorialPopupControl() { }

    /// <summary>
    /// Begins the popup
    /// </summary>
    public override void BeginPopup()
    {
        base.BeginPopup();
        _entry = GetPopup<WatchTutorialPopup>().Entry;
    }

    #endregion Initialization



    #region Button Controls

    /// <summary>
    /// Moves the game to the watch system with the entry that called this tutorial as the opener
    /// </summary>
    public void OpenWatch()
    {
        Close();

        BestiaryEntry[] animalEntries = BestiaryData.GetEntriesInCategory(_ANIMAL_CATEGORY);
        BestiaryEntry[] creatureEntries = BestiaryData.GetEntriesInCategory(_CREATURE_CATEGORY);
        int startAt = 0;
        List<WatchModelData> qualifyingModels = new List<WatchModelData>();
        // First loop just goes through the animal category
        for (int i = 0; i < animalEntries.Length; i++)
        {
            if (animalEntries[i].IsUnlocked)
            {
                qualifyingModels.Add(animalEntries[i].modelData);
                if (animalEntries[i].name == _entry.name)
                {
                    startAt = (qualifyingModels.Count - 1);
                }
            }
        }
        // Next goes through the creatures
        for (int i = 0; i < creatureEntries.Length; i++)
        {
            if (creatureEntries[i].IsUnlocked && creatureEntries[i].modelData != null)
            {
                qualifyingModels.Add(creatureEntries[i].modelData);
                if (creatureEntries[i].name == _entry.name)
                {
                    startAt = (qualifyingModels.Count - 1);
                }
            }
        }

        StateMachine.LoadNewState(new WatchState(qualifyingModels, startAt));
    }


    #endregion Button Controls
}

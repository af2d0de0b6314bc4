/*
 * Holds a fixed table of bestiary categories and their entries and answers lookups by category and
 * entry index. Each accessor checks its indices, logs an error and returns a fallback (a default
 * entry, an empty string, -1 or null) instead of throwing. Unlock counts walk every entry and ask
 * it whether the player's total stars meet its requirement, reading that total again on each
 * check. Entries hold string keys, Resources paths, a star threshold and an optional display
 * model.
 */
using UnityEngine;

public static class BestiaryData
{
    /// <summary>
    /// The category indices, in the order of the categories below: the animals, the forests,
    /// the special creatures and the sketches.
    /// </summary>
    public enum CreatureType
    {
        /// <summary>
        /// Each value is the index of its category in _categories, so it can be cast to int for the
        /// category parameters below.
        /// </summary>
        Creature = 0,
        Forest = 1,
        Special = 2,
        Sketch = 3
    }

    public static BestiaryEntry GetEntry(int category, int entry)
    {
        // On a bad index the result is a default BestiaryEntry: null strings, null modelData and
        // starRequirement 0.
        if (category < 0 || category >= GetCategoryCount()) { Debug.LogError("Bestiary category index out of range!"); return new BestiaryEntry(); }
        // Checked after the category, because GetEntryCount needs a valid category index.
        if (entry < 0 || entry >= GetEntryCount(category)) { Debug.LogError("Bestiary entry index out of range!"); return new BestiaryEntry(); }
        // Returns a copy, because BestiaryEntry is a struct; its modelData reference still points
        // at the table's object.
        return _categories[category].entries[entry];
    }

    public static string GetCategoryName(int category)
    {
        // Logs and returns an empty string for an index outside the table.
        if (category < 0 || category >= GetCategoryCount()) { Debug.LogError("Bestiary category index out of range!"); return string.Empty; }
        return _categories[category].name;
    }

    public static int GetCategoryCount()
    {
        return _categories.Length;
    }

    public static int GetEntryCount(int category)
    {
        // The -1 after the logged error makes count-driven loops, such as the one in
        // GetUnlockedInCategory, run zero times.
        if (category < 0 || category >= GetCategoryCount()) { Debug.LogError("Bestiary category index out of range!"); return -1; }
        return _categories[category].entries.Length;
    }

    public static int GetUnlockedCount()
    {
        int unlocked = 0;
        // Example: with 100 total stars, the animals needing 5 to 90 (seven of them) and the Elder
        // Tree at 100 are unlocked, so the sum is 8; with no local user it is all 25.
        for (int i = 0; i < GetCategoryCount(); i++)
        {
            unlocked += GetUnlockedInCategory(i);
        }
        return unlocked;
    }

    public static int GetUnlockedInCategory(int category)
    {
        int unlocked = 0;
        // GetEntryCount is re-evaluated on each pass and GetEntry re-checks both indices every
        // time.
        for (int i = 0; i < GetEntryCount(category); i++)
        {
            // Each IsUnlocked read fetches the star total again.
            if (GetEntry(category, i).IsUnlocked) unlocked++;
        }
        return unlocked;
    }

    public static BestiaryEntry[] GetEntriesInCategory(int category)
    {
        // Returns null on a bad category, unlike GetEntryCount's -1, so callers must check before
        // reading Length.
        if (category < 0 || category >= GetCategoryCount()) { Debug.LogError("Bestiary category index out of range!"); return null; }
        // Returns the table's own array rather than a copy, so writing into it changes what every
        // later lookup returns.
        return _categories[category].entries;
    }

    /// <summary>
    /// Categories are indexed in the order of CreatureType, and entries in listed order; within
    /// each category the star requirement rises with the index.
    /// </summary>
    private static readonly BestiaryCategory[] _categories = new[]
    {
        #region Animals
        new BestiaryCategory
        {
            name = "BEST_Animals",
            entries = new[]
            {
                new BestiaryEntry
                {
                    // Animal entries have left and right resources and a model at scale 1, except
                    // the Mole at 0.8; the model paths use the same Animals/ folder AnimalBuilder
                    // loads from.
                    name = "B_A_Rabbit",
                    description = "B_A_RabbitDesc",
                    leftResource = "Bestiary/Animals/RabbitLeft",
                    rightResource = "Bestiary/Animals/RabbitRight",
                    iconResource = "Bestiary/Animals/RabbitIcon",
                    modelData = new WatchModelData("Animals/Rabbit", 1),
                    starRequirement = 5
                },
                new BestiaryEntry
                {
                    name = "B_A_Wolf",
                    description = "B_A_WolfDesc",
                    leftResource = "Bestiary/Animals/WolfLeft",
                    rightResource = "Bestiary/Animals/WolfRight",
                    iconResource = "Bestiary/Animals/WolfIcon",
                    modelData = new WatchModelData("Animals/Wolf", 1),
                    starRequirement = 10
                },
                new BestiaryEntry
                {
                    name = "B_A_Fox",
                    description = "B_A_FoxDesc",
                    leftResource = "Bestiary/Animals/FoxLeft",
                    rightResource = "Bestiary/Animals/FoxRight",
                    iconResource = "Bestiary/Animals/FoxIcon",
                    modelData = new WatchModelData("Animals/Fox", 1),
                    starRequirement = 30
                },
                new BestiaryEntry
                {
                    name = "B_A_Bee",
                    description = "B_A_BeeDesc",
                    leftResource = "Bestiary/Animals/BeeLeft",
                    rightResource = "Bestiary/Animals/BeeRight",
                    iconResource = "Bestiary/Animals/BeeIcon",
                    modelData = new WatchModelData("Animals/Bee", 1),
                    starRequirement = 45
                },
                new BestiaryEntry
                {
                    name = "B_A_Bear",
                    description = "B_A_BearDesc",
                    leftResource = "Bestiary/Animals/BearLeft",
                    rightResource = "Bestiary/Animals/BearRight",
                    iconResource = "Bestiary/Animals/BearIcon",
                    modelData = new WatchModelData("Animals/Bear", 1),
                    starRequirement = 60
                },
                new BestiaryEntry
                {
                    name = "B_A_Squirrel",
                    description = "B_A_SquirrelDesc",
                    leftResource = "Bestiary/Animals/SquirrelLeft",
                    rightResource = "Bestiary/Animals/SquirrelRight",
                    iconResource = "Bestiary/Animals/SquirrelIcon",
                    modelData = new WatchModelData("Animals/Squirrel", 1),
                    starRequirement = 75
                },
                new BestiaryEntry
                {
                    name = "B_A_Mole",
                    description = "B_A_MoleDesc",
                    leftResource = "Bestiary/Animals/MoleLeft",
                    rightResource = "Bestiary/Animals/MoleRight",
                    iconResource = "Bestiary/Animals/MoleIcon",
                    modelData = new WatchModelData("Animals/Mole", 0.8f),
                    starRequirement = 90
                },
                new BestiaryEntry
                {
                    name = "B_A_Frog",
                    description = "B_A_FrogDesc",
                    leftResource = "Bestiary/Animals/FrogLeft",
                    rightResource = "Bestiary/Animals/FrogRight",
                    iconResource = "Bestiary/Animals/FrogIcon",
                    modelData = new WatchModelData("Animals/Frog", 1),
                    starRequirement = 110
                },
                new BestiaryEntry
                {
                    name = "B_A_Owl",
                    description = "B_A_OwlDesc",
                    leftResource = "Bestiary/Animals/OwlLeft",
                    rightResource = "Bestiary/Animals/OwlRight",
                    iconResource = "Bestiary/Animals/OwlIcon",
                    modelData = new WatchModelData("Animals/Owl", 1),
                    starRequirement = 140
                },
            }
        },
        #endregion
        #region Forests
        new BestiaryCategory
        {
            name = "BEST_Forests",
            entries = new[]
            {
                new BestiaryEntry
                {
                    // Forest entries have an empty rightResource and no modelData, so it stays
                    // null; their requirements step by 200 from 200 to 1600.
                    name = "B_F0",
                    description = "B_F0Desc",
                    leftResource = "Bestiary/Forests/Forest0",
                    rightResource = string.Empty,
                    iconResource = "Bestiary/Forests/Forest0Icon",
                    starRequirement = 200
                },
                new BestiaryEntry
                {
                    name = "B_F1",
                    description = "B_F1Desc",
                    leftResource = "Bestiary/Forests/Forest1",
                    rightResource = string.Empty,
                    iconResource = "Bestiary/Forests/Forest1Icon",
                    starRequirement = 400
                },
                new BestiaryEntry
                {
                    name = "B_F2",
                    description = "B_F2Desc",
                    leftResource = "Bestiary/Forests/Forest2",
                    rightResource = string.Empty,
                    iconResource = "Bestiary/Forests/Forest2Icon",
                    starRequirement = 600
                },
                new BestiaryEntry
                {
                    name = "B_F3",
                    description = "B_F3Desc",
                    leftResource = "Bestiary/Forests/Forest3",
                    rightResource = string.Empty,
                    iconResource = "Bestiary/Forests/Forest3Icon",
                    starRequirement = 800
                },
                new BestiaryEntry
                {
                    name = "B_F4",
                    description = "B_F4Desc",
                    leftResource = "Bestiary/Forests/Forest4",
                    rightResource = string.Empty,
                    iconResource = "Bestiary/Forests/Forest4Icon",
                    starRequirement = 1000
                },
                new BestiaryEntry
                {
                    name = "B_F5",
                    description = "B_F5Desc",
                    leftResource = "Bestiary/Forests/Forest5",
                    rightResource = string.Empty,
                    iconResource = "Bestiary/Forests/Forest5Icon",
                    starRequirement = 1200
                },
                new BestiaryEntry
                {
                    name = "B_F6",
                    description = "B_F6Desc",
                    leftResource = "Bestiary/Forests/Forest6",
                    rightResource = string.Empty,
                    iconResource = "Bestiary/Forests/Forest6Icon",
                    starRequirement = 1400
                },
                new BestiaryEntry
                {
                    name = "B_F7",
                    description = "B_F7Desc",
                    leftResource = "Bestiary/Forests/Forest7",
                    rightResource = string.Empty,
                    iconResource = "Bestiary/Forests/Forest7Icon",
                    starRequirement = 1600
                },
            }
        },
        #endregion
        #region Creatures
        new BestiaryCategory
        {
            name = "BEST_Creatures",
            entries = new[]
            {
                new BestiaryEntry
                {
                    // Only the Goblin among these has a model, at scale 0.1; the Elder Tree's 100
                    // is below the Frog's 110 and the Owl's 140, so it can unlock before them.
                    name = "B_C_ElderTree",
                    description = "B_C_ElderTreeDesc",
                    leftResource = "Bestiary/Creatures/ElderTree",
                    rightResource = string.Empty,
                    iconResource = "Bestiary/Creatures/ElderTreeIcon",
                    starRequirement = 100,
                },
                new BestiaryEntry
                {
                    name = "B_C_Goblin",
                    description = "B_C_GoblinDesc",
                    leftResource = "Bestiary/Creatures/Goblin",
                    rightResource = string.Empty,
                    iconResource = "Bestiary/Creatures/GoblinIcon",
                    modelData = new WatchModelData("Models/Goblin", 0.1f),
                    starRequirement = 600
                },
                new BestiaryEntry
                {
                    name = "B_C_Totem",
                    description = "B_C_TotemDesc",
                    leftResource = "Bestiary/Creatures/Totem",
                    rightResource = string.Empty,
                    iconResource = "Bestiary/Creatures/TotemIcon",
                    starRequirement = 1200
                },
            }
        },
        #endregion
        #region Sketches
        new BestiaryCategory
        {
            name = "BEST_Sketches",
            entries = new[]
            {
                new BestiaryEntry
                {
                    // Sketch requirements step by 200 from 2000 to 2800, above every other entry
                    // in the table.
                    name = "B_S0",
                    description = "B_S0Desc",
                    leftResource = "Bestiary/Sketches/Sketch0",
                    rightResource = string.Empty,
                    iconResource = "Bestiary/Sketches/Sketch0Icon",
                    starRequirement = 2000
                },
                new BestiaryEntry
                {
                    name = "B_S1",
                    description = "B_S1Desc",
                    leftResource = "Bestiary/Sketches/Sketch1",
                    rightResource = string.Empty,
                    iconResource = "Bestiary/Sketches/Sketch1Icon",
                    starRequirement = 2200
                },
                new BestiaryEntry
                {
                    name = "B_S2",
                    description = "B_S2Desc",
                    leftResource = "Bestiary/Sketches/Sketch2",
                    rightResource = string.Empty,
                    iconResource = "Bestiary/Sketches/Sketch2Icon",
                    starRequirement = 2400
                },
                new BestiaryEntry
                {
                    name = "B_S3",
                    description = "B_S3Desc",
                    leftResource = "Bestiary/Sketches/Sketch3",
                    rightResource = string.Empty,
                    iconResource = "Bestiary/Sketches/Sketch3Icon",
                    starRequirement = 2600
                },
                new BestiaryEntry
                {
                    name = "B_S4",
                    description = "B_S4Desc",
                    leftResource = "Bestiary/Sketches/Sketch4",
                    rightResource = string.Empty,
                    iconResource = "Bestiary/Sketches/Sketch4Icon",
                    starRequirement = 2800
                },
            }
        },
        #endregion
    };
}

/// <summary>
/// A value type, so each lookup returns a copy; a default instance has null strings, null modelData
/// and starRequirement 0.
/// </summary>
public struct BestiaryEntry
{
    public string name;
    public string description;
    public string leftResource;
    public string rightResource;
    public string iconResource;
    /// <summary>
    /// Compared with the user's total stars; a negative value makes IsInvalid true.
    /// </summary>
    public int starRequirement;
    /// <summary>
    /// Null for entries that set no model.
    /// </summary>
    public WatchModelData modelData;

    public bool IsUnlocked
    {
        get
        {
            // With no local user every entry counts as unlocked, so GetUnlockedCount then returns
            // all 25.
            if (ParseModule.UserController.LocalUser == null) return true;
            // Example: with 95 stars the Mole (90) is unlocked and the Frog (110) is not.
            return ParseModule.GameStateController.RetrieveUserTotalStarCount() >= starRequirement;
        }
    }

    public bool IsInvalid
    {
        get
        {
            // No entry in the table sets a negative requirement.
            return starRequirement < 0;
        }
    }
}

/// <summary>
/// A class, so every copy of an entry shares one model object; it holds a Resources path to the
/// mesh and a uniform scale.
/// </summary>
public class WatchModelData
{
    public string meshResource;
    public float scale;

    public WatchModelData(string mesh, float scale)
    {
        meshResource = mesh;
        this.scale = scale;
    }
}

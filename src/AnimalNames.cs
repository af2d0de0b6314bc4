/*
 * Maps an animal id from 0 to 8 to its text through ScriptLocalization.Get, one key per id.
 */
using UnityEngine;
using I2.Loc;

public static class AnimalNames
{
	public static string GetAnimalName(int id)
	{
        // Stays empty for any id outside 0 to 8, so callers get an empty string rather than an
        // error.
        string animal = string.Empty;
	    switch (id)
	    {
	        case 0: animal = ScriptLocalization.Get("ANIMAL_Rabbit"); break;
	        case 1: animal = ScriptLocalization.Get("ANIMAL_Wolf"); break;
	        case 2: animal = ScriptLocalization.Get("ANIMAL_Fox"); break;
	        case 3: animal = ScriptLocalization.Get("ANIMAL_Bear"); break;
	        case 4: animal = ScriptLocalization.Get("ANIMAL_Bee"); break;
	        case 5: animal = ScriptLocalization.Get("ANIMAL_Mole"); break;
	        case 6: animal = ScriptLocalization.Get("ANIMAL_Squirrel"); break;
	        case 7: animal = ScriptLocalization.Get("ANIMAL_Frog"); break;
	        case 8: animal = ScriptLocalization.Get("ANIMAL_Owl"); break;
        }
	    return animal;
    }
}

/*
 * Animated popup control for the food tutorial with a serialized array of row objects.
 */
using UnityEngine;
using UnityEngine.UI;
using UserInterface.System;

public class TutorialFoodPopupControl : AnimatedPopupControl
{
	[SerializeField]
	private GameObject[] _animalRows;
}

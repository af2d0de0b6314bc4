/*
 * Animated popup control for the roadblock tutorial that adds nothing to its base.
 */
using UnityEngine;
using UnityEngine.UI;
using UserInterface.System;

public class TutorialRoadblockPopupControl : AnimatedPopupControl
{
}

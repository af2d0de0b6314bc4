/*
 * Empty control that relies entirely on AnimatedPopupControl.
 */
using UnityEngine;
using UserInterface;

public class FacebookSuccessPopupControl : AnimatedPopupControl
{
}
